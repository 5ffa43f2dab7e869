/*
 * Builds a self-contained HTML page for one record: a title taken from the surface, a line with
 * the record number and print time, and the value tables from surfaceRecord. The CSS is embedded
 * in the head, so the page needs no external stylesheet when it is converted.
 */
using System;
using System.Data;
using System.Globalization;
using System.Text;
using System.Web;
using framework_business;

namespace framework_library
{
    public static class xSurfaceCustomMethod
    {
        /// <summary>The record's profile as a whole HTML page, which the grid turns into a PDF.</summary>
        public static string GenerateSBFProfileReport(int surfaceId, int itemId)
        {
            string title = "";
            // This falls back to the surface name when its display text is empty. If surfaceId
            // matches nothing, the title stays empty but the page is still built.
            foreach (oSurface surface in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", surfaceId.ToString(), "", "pal_", false))
            {
                title = surface.surface != "" ? surface.surface : surface.name;
            }

            StringBuilder html = new StringBuilder();
            // The utf-8 meta tag matches the UTF-8 file that ConvertHTMLToPDFFile writes for the
            // converter.
            html.Append("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>").Append(HttpUtility.HtmlEncode(title)).Append("</title>");
            html.Append("<style>body{font-family:sans-serif;font-size:12px;margin:24px}h1{font-size:20px}h2{font-size:15px;margin-top:18px;border-bottom:1px solid #999}")
                .Append("table{border-collapse:collapse;width:100%}th,td{text-align:left;vertical-align:top;padding:3px 6px;border-bottom:1px solid #ddd}th{width:35%}</style></head><body>");
            html.Append("<h1>").Append(HttpUtility.HtmlEncode(title)).Append(" - profile report</h1>");
            // The print time is formatted with the invariant culture, so it reads dd/MM/yyyy HH:mm
            // on any server.
            html.Append("<p>Record ").Append(itemId).Append(", printed ").Append(DateTime.Now.ToString("dd/MM/yyyy HH:mm", CultureInfo.InvariantCulture)).Append("</p>");
            html.Append(surfaceRecord.RenderTables(surfaceRecord.ReadValues(surfaceId, itemId)));
            html.Append("</body></html>");
            return html.ToString();
        }
    }
}
