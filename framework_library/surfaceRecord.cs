/*
 * Turns one surface item into field and value pairs and renders them as HTML. ReadValues fetches
 * the item's single pivot row through xData.GetSurfaceQueryItemData and pairs each active field
 * definition, in sequence order, with that row's text. ReadFields flattens the pairs into a
 * name-to-text dictionary, and RenderTables groups them into encoded HTML tables through
 * AppendTable.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using framework_business;

namespace framework_library
{
    /// <summary>One record's values as the grid shows them, for the report, the mail and the session hand-offs.</summary>
    internal static class surfaceRecord
    {
        /// <summary>The surface's active fields in form order, each with the record's text for it.</summary>
        internal static List<KeyValuePair<oSurfaceField, string>> ReadValues(int surfaceId, int itemId)
        {
            List<KeyValuePair<oSurfaceField, string>> values = new List<KeyValuePair<oSurfaceField, string>>();
            DataTable data = xData.GetSurfaceQueryItemData(surfaceId, itemId);
            // No row means the item is deleted, missing or on another surface, and the result is
            // empty.
            if (data.Rows.Count == 0)
            {
                return values;
            }
            DataRow row = data.Rows[0];
            // The criteria bind surfaceId = surfaceId AND isActive = '1', and the rows come back
            // ordered by sequence.
            foreach (oSurfaceField field in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,isActive", surfaceId + ",1", "sequence", "pal_", false))
            {
                if (data.Columns.Contains(field.surfaceFieldName))
                {
                    // A field is paired only when the pivot produced a column under its name;
                    // pivot values are already text, and blank numeric fields read "0".
                    values.Add(new KeyValuePair<oSurfaceField, string>(field, row[field.surfaceFieldName].ToString()));
                }
            }
            return values;
        }

        internal static Dictionary<string, string> ReadFields(int surfaceId, int itemId)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            foreach (KeyValuePair<oSurfaceField, string> value in ReadValues(surfaceId, itemId))
            {
                // Should two fields share a name, the later one's value overwrites the earlier.
                fields[value.Key.surfaceFieldName] = value.Value;
            }
            return fields;
        }

        /// <summary>
        /// The values as HTML tables: fields outside any group first, then one headed table per
        /// group (a field that other fields name as their parentId). Fields hidden from the view are left out.
        /// </summary>
        internal static string RenderTables(List<KeyValuePair<oSurfaceField, string>> values)
        {
            List<KeyValuePair<oSurfaceField, string>> shown = values.Where(v => !v.Key.isHiddenFromView).ToList();
            HashSet<int> ids = new HashSet<int>(shown.Select(v => v.Key.recId));
            // A group is a shown field that some other shown field names as its parentId. Example:
            // shown fields 11 and 12 with parentId 10, and 10 itself shown, make 10 a group.
            HashSet<int> groups = new HashSet<int>(shown.Where(v => ids.Contains(v.Key.parentId)).Select(v => v.Key.parentId));

            StringBuilder html = new StringBuilder();
            // Fields that head no group and whose parentId names no shown field go in the untitled
            // first table, including children of a hidden parent.
            AppendTable(html, "", shown.Where(v => !groups.Contains(v.Key.recId) && !ids.Contains(v.Key.parentId)));
            foreach (KeyValuePair<oSurfaceField, string> group in shown.Where(v => groups.Contains(v.Key.recId)))
            {
                // A group nested in another group is left out of its parent's rows and gets only
                // its own headed table.
                AppendTable(html, group.Key.surfaceFieldDisplay, shown.Where(v => v.Key.parentId == group.Key.recId && !groups.Contains(v.Key.recId)));
            }
            return html.ToString();
        }

        private static void AppendTable(StringBuilder html, string heading, IEnumerable<KeyValuePair<oSurfaceField, string>> rows)
        {
            List<KeyValuePair<oSurfaceField, string>> list = rows.ToList();
            // An empty row set writes nothing, not even the heading.
            if (list.Count == 0)
            {
                return;
            }
            if (heading != "")
            {
                // The heading, labels and values are all HTML-encoded, so record text cannot add
                // markup.
                html.Append("<h2>").Append(HttpUtility.HtmlEncode(heading)).Append("</h2>");
            }
            html.Append("<table>");
            foreach (KeyValuePair<oSurfaceField, string> row in list)
            {
                html.Append("<tr><th>").Append(HttpUtility.HtmlEncode(row.Key.surfaceFieldDisplay))
                    .Append("</th><td>").Append(HttpUtility.HtmlEncode(row.Value)).Append("</td></tr>");
            }
            html.Append("</table>");
        }
    }
}
