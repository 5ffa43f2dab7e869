/*
 * Maps record classes to database tables and pivots surface items into grid rows, all through
 * MySqlConnector. Every public method opens its own connection through Open and builds SQL text
 * from backtick-quoted identifiers and numbered @pN parameters that AddParam attaches to the same
 * command. Results come back through ReadList, which fills typed objects, or ReadTable, which
 * fills a DataTable with NULLs replaced by blanks. Typed reads and writes resolve table, column
 * and key names by reflection through TableName, Columns, Property and KeyColumn. Surface reads
 * first rebuild a pivot query from the surface's field definitions, then wrap it with
 * SurfaceWhere, OrderBy and LIMIT.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using MySqlConnector;

namespace framework_business
{
    /// <summary>
    /// The data layer. Record types map by reflection: table = type name without its leading 'o',
    /// lower-cased; columns = the public properties. The prefix argument and the trailing flags are
    /// kept for the callers' signatures; there is one database.
    /// </summary>
    public static class xData
    {
        #region Typed reads

        public static ArrayList GetTypedByCriteriaSpecific(string keyField, Type t, string critFields, string critValues, string orderBy = "", string prefix = "pal_", bool flag = false)
        {
            using (MySqlConnection cn = Open())
            using (MySqlCommand cmd = new MySqlCommand("", cn))
            {
                // Where attaches its parameters to cmd while the text is being assembled, so the
                // text and the parameter list match before the command runs; TypedOrderBy adds
                // none.
                cmd.CommandText = "SELECT * FROM " + TableName(t) + Where(t, critFields, critValues, cmd) + TypedOrderBy(t, keyField, orderBy);
                return ReadList(t, cmd);
            }
        }

        /// <summary>
        /// The same query as GetTypedByCriteriaSpecific, but column types come from the result set
        /// rather than the record type, and ReadTable turns NULL cells into blanks per column type.
        /// </summary>
        public static DataTable GetTypedByCriteriaSpecificTable(string keyField, Type t, string critFields, string critValues, string orderBy = "", string prefix = "pal_", bool flag = false)
        {
            using (MySqlConnection cn = Open())
            using (MySqlCommand cmd = new MySqlCommand("", cn))
            {
                cmd.CommandText = "SELECT * FROM " + TableName(t) + Where(t, critFields, critValues, cmd) + TypedOrderBy(t, keyField, orderBy);
                return ReadTable(cmd);
            }
        }

        public static ArrayList GetTypedCollection(string keyField, Type t, string orderBy = "", string prefix = "pal_", bool flag = false)
        {
            // Empty criteria make Where return "", so every row is read, in orderBy order or else
            // key ascending.
            return GetTypedByCriteriaSpecific(keyField, t, "", "", orderBy, prefix, flag);
        }

        public static bool VerifyExists(string keyField, Type t, string critFields, string critValues, string orderBy, string prefix, bool flag)
        {
            using (MySqlConnection cn = Open())
            using (MySqlCommand cmd = new MySqlCommand("", cn))
            {
                cmd.CommandText = "SELECT EXISTS (SELECT 1 FROM " + TableName(t) + Where(t, critFields, critValues, cmd) + ")";
                // EXISTS yields 1 or 0, and Convert.ToInt32 accepts the boxed scalar whatever
                // integral type the driver returns it as.
                return Convert.ToInt32(cmd.ExecuteScalar()) == 1;
            }
        }

        /// <summary>
        /// Calls a stored procedure with every parameter it declares, in declared order, taking
        /// each from prms by name (case-insensitive) or NULL when the caller left it out.
        /// </summary>
        public static DataTable GetTypedTableByProc(string keyField, Type t, string procName, List<oDynamicParam> prms, string prefix = "pal_", bool flag = false)
        {
            using (MySqlConnection cn = Open())
            {
                List<string> declared = new List<string>();
                // The current database's declared parameters, in ORDINAL_POSITION order, so the
                // CALL arguments below line up by position; an unknown procedure name gives an
                // empty list and a CALL with no arguments.
                using (MySqlCommand cmd = new MySqlCommand("SELECT PARAMETER_NAME FROM information_schema.PARAMETERS WHERE SPECIFIC_SCHEMA = DATABASE() AND SPECIFIC_NAME = @name AND ROUTINE_TYPE = 'PROCEDURE' ORDER BY ORDINAL_POSITION", cn))
                {
                    cmd.Parameters.AddWithValue("@name", procName);
                    // The reader is closed at the end of this block, before the second command
                    // runs on the same connection, which allows only one open reader at a time.
                    using (MySqlDataReader r = cmd.ExecuteReader())
                    {
                        while (r.Read()) declared.Add(r.GetString(0));
                    }
                }
                using (MySqlCommand call = new MySqlCommand("", cn))
                {
                    List<string> args = new List<string>();
                    foreach (string name in declared)
                    {
                        // A null prms counts as empty; when several entries share a name the first
                        // wins, and entries naming no declared parameter are ignored.
                        oDynamicParam given = (prms ?? new List<oDynamicParam>()).FirstOrDefault(p => string.Equals(p.paramDisplayName, name, StringComparison.OrdinalIgnoreCase));
                        // A missing parameter binds DBNull. Example: with declared (a, b) and only
                        // b given, the call becomes CALL `proc`(@p0, @p1) with @p0 NULL.
                        args.Add(AddParam(call, given == null ? null : given.paramObject));
                    }
                    call.CommandText = "CALL " + Quote(procName) + "(" + string.Join(", ", args) + ")";
                    return ReadTable(call);
                }
            }
        }

        #endregion

        #region Typed writes

        /// <summary>Inserts obj (its key left to AUTO_INCREMENT) and returns the new key.</summary>
        public static int SaveTyped(string keyField, Type t, object obj, string prefix = "pal_", bool flag = false)
        {
            using (MySqlConnection cn = Open())
            {
                // A null transaction makes the insert its own statement on a fresh connection.
                return Insert(cn, null, t, KeyColumn(t, keyField), obj);
            }
        }

        /// <summary>Full-row update of every mapped property; true when the row exists.</summary>
        public static bool UpdateTyped(string keyField, string keyValue, Type t, object obj, string prefix = "pal_", bool flag = false)
        {
            using (MySqlConnection cn = Open())
            {
                // keyValue is bound as text, and the database converts it when comparing it with
                // the key column.
                return Update(cn, null, t, KeyColumn(t, keyField), keyValue, obj);
            }
        }

        public static bool DeleteTyped(string keyField, string keyValue, Type t, string prefix = "pal_", bool flag = false)
        {
            using (MySqlConnection cn = Open())
            using (MySqlCommand cmd = new MySqlCommand("", cn))
            {
                // KeyColumn falls back to recId when keyField names no mapped property.
                string key = KeyColumn(t, keyField);
                cmd.CommandText = "DELETE FROM " + TableName(t) + " WHERE " + Quote(key) + " = " + AddParam(cmd, keyValue);
                // True only when at least one row was removed, so a key that is not stored gives
                // false.
                return cmd.ExecuteNonQuery() > 0;
            }
        }

        // Callers pass both stored (key > 0) and new rows to either method, so both upsert.
        public static bool SaveTypedCollection(string keyField, Type t, ArrayList list, string prefix = "pal_", bool flag = false)
        {
            return Upsert(keyField, t, list);
        }

        public static bool UpdateTypedCollection(string keyField, Type t, ArrayList list, string prefix = "pal_", bool flag = false)
        {
            return Upsert(keyField, t, list);
        }

        private static bool Upsert(string keyField, Type t, ArrayList list)
        {
            // The key is resolved once for the whole list; every object is expected to be of type
            // t.
            string key = KeyColumn(t, keyField);
            PropertyInfo keyProperty = Property(t, key);
            // All rows share one transaction: if any statement throws, the transaction is disposed
            // without Commit and nothing from the list is kept. The method returns true whenever
            // it returns at all, since failures surface as exceptions.
            using (MySqlConnection cn = Open())
            using (MySqlTransaction tx = cn.BeginTransaction())
            {
                foreach (object obj in list)
                {
                    // A key above 0 means a stored row and anything else a new one. Example:
                    // objects with recId 5 and 0 produce UPDATE … WHERE `recId` = '5', then an
                    // INSERT.
                    int id = Convert.ToInt32(keyProperty.GetValue(obj, null));
                    if (id > 0) Update(cn, tx, t, key, id.ToString(CultureInfo.InvariantCulture), obj);
                    else Insert(cn, tx, t, key, obj);
                }
                tx.Commit();
            }
            return true;
        }

        /// <summary>
        /// Writes every mapped column except the key, so AUTO_INCREMENT assigns it, and returns the
        /// id that the database reports for this command.
        /// </summary>
        private static int Insert(MySqlConnection cn, MySqlTransaction tx, Type t, string key, object obj)
        {
            using (MySqlCommand cmd = new MySqlCommand("", cn, tx))
            {
                List<string> names = new List<string>();
                List<string> values = new List<string>();
                foreach (PropertyInfo p in Columns(t))
                {
                    // The compare ignores case because the key name comes from the caller's
                    // spelling or the recId fallback.
                    if (string.Equals(p.Name, key, StringComparison.OrdinalIgnoreCase)) continue;
                    names.Add(Quote(p.Name));
                    // ColumnValue stores a null string property as empty text; any other null
                    // becomes DBNull in AddParam.
                    values.Add(AddParam(cmd, ColumnValue(p, obj)));
                }
                cmd.CommandText = "INSERT INTO " + TableName(t) + " (" + string.Join(", ", names) + ") VALUES (" + string.Join(", ", values) + ")";
                cmd.ExecuteNonQuery();
                // LastInsertedId is a long, narrowed here to int.
                return (int)cmd.LastInsertedId;
            }
        }

        /// <summary>
        /// Overwrites every mapped non-key property, including ones the caller never set, with the
        /// object's current values.
        /// </summary>
        private static bool Update(MySqlConnection cn, MySqlTransaction tx, Type t, string key, string keyValue, object obj)
        {
            using (MySqlCommand cmd = new MySqlCommand("", cn, tx))
            {
                List<string> sets = new List<string>();
                foreach (PropertyInfo p in Columns(t))
                {
                    if (string.Equals(p.Name, key, StringComparison.OrdinalIgnoreCase)) continue;
                    sets.Add(Quote(p.Name) + " = " + AddParam(cmd, ColumnValue(p, obj)));
                }
                // The key parameter is added after all SET parameters, so with n columns it is
                // named @pn.
                cmd.CommandText = "UPDATE " + TableName(t) + " SET " + string.Join(", ", sets) + " WHERE " + Quote(key) + " = " + AddParam(cmd, keyValue);
                // Found rows, not changed rows (UseAffectedRows is off), so an unchanged row is still true.
                return cmd.ExecuteNonQuery() > 0;
            }
        }

        #endregion

        #region Surface data (one row per item, one text column per field)

        public static int GetSurfaceDataCount(int surfaceId, int linkUserId, string filter, bool flag = false)
        {
            // Counts items that pass filter, with no search text, limited to linkUserId's items
            // when that id is positive.
            return SurfaceCount(surfaceId, linkUserId, "", filter);
        }

        public static DataTable GetSurfaceDataPaged(int surfaceId, int startIndex, int maxRecords, string orderBy, string search, int userId, int linkUserId, string filter, bool flag = false)
        {
            // itemId 0 selects every item, and without a valid orderBy the newest itemID comes
            // first.
            return SurfacePage(surfaceId, 0, linkUserId, search, filter, orderBy, "`itemID` DESC", startIndex, maxRecords);
        }

        /// <summary>Every item of a surface in the order entered (the lookup bands rely on it).</summary>
        public static DataTable GetSurfaceDataAll(int surfaceId, bool flag, bool flag2 = false)
        {
            // linkUserId 0 keeps every user's items, and a limit of int.MaxValue returns them all
            // in one page.
            return SurfacePage(surfaceId, 0, 0, "", "", "", "`itemID`", 0, int.MaxValue);
        }

        // The query-table and published families read the same live data, so a save or delete
        // made anywhere shows in every grid at once, and there is no copy to keep up to date.
        public static int GetSurfaceQueryDataCount(int surfaceId, int linkUserId, string search, string filter, bool flag = false)
        {
            return SurfaceCount(surfaceId, linkUserId, search, filter);
        }

        public static DataTable GetSurfaceQueryDataPaged(int surfaceId, int startIndex, int maxRecords, string orderBy, string search, int userId, int linkUserId, string filter, bool flag = false, bool flag2 = false)
        {
            return SurfacePage(surfaceId, 0, linkUserId, search, filter, orderBy, "`itemID` DESC", startIndex, maxRecords);
        }

        public static DataTable GetSurfaceQueryItemData(int surfaceId, int itemId)
        {
            // Restricts the pivot to one item; the table is empty when that item is deleted or
            // belongs to another surface.
            return SurfacePage(surfaceId, itemId, 0, "", "", "", "`itemID`", 0, int.MaxValue);
        }

        public static int GetPublishedSurfaceDataCount(int surfaceId, int linkUserId, string search, string filter, bool flag = false)
        {
            return SurfaceCount(surfaceId, linkUserId, search, filter);
        }

        public static DataTable GetPublishedSurfaceDataPaged(int surfaceId, int startIndex, int maxRecords, string orderBy, string search, int userId, int linkUserId, string filter, bool flag = false, bool flag2 = false, bool flag3 = false, string text = "")
        {
            return SurfacePage(surfaceId, 0, linkUserId, search, filter, orderBy, "`itemID` DESC", startIndex, maxRecords);
        }

        public static void SaveSurfaceItemToQueryTable(int surfaceId, int itemId)
        {
        }

        public static void DeleteSurfaceItemFromQueryTable(int surfaceId, int itemId)
        {
        }

        public static void DeletePublishedSurfaceItem(int surfaceId, int itemId)
        {
        }

        /// <summary>
        /// The total of a field over the child-grid items (of gridSurfaceId) whose
        /// ParentSurfaceItemId field holds parentItemId; number and decimal values both count.
        /// </summary>
        public static decimal GetSurfaceAggregationSum(int gridSurfaceId, int sourceFieldId, int parentItemId, bool flag = false)
        {
            // parentItemId 0 returns 0 without querying.
            if (parentItemId == 0) return 0;
            using (MySqlConnection cn = Open())
            using (MySqlCommand cmd = new MySqlCommand("", cn))
            {
                // Values of sourceFieldId on the grid surface's undeleted items are summed,
                // keeping only items that carry a ParentSurfaceItemId field whose number equals
                // parentItemId; COALESCE turns the no-row case into 0.
                cmd.CommandText = "SELECT COALESCE(SUM(d.surfaceFieldValueDecimal + d.surfaceFieldValueNum), 0)"
                    + " FROM `surfacefielddata` d JOIN `surfaceitem` i ON i.recId = d.surfaceItemId"
                    + " WHERE d.surfaceFieldID = " + AddParam(cmd, sourceFieldId) + " AND i.surfaceId = " + AddParam(cmd, gridSurfaceId) + " AND i.isDeleted = 0"
                    + " AND EXISTS (SELECT 1 FROM `surfacefielddata` p JOIN `surfacefield` pf ON pf.recId = p.surfaceFieldID"
                    + " WHERE p.surfaceItemId = i.recId AND pf.surfaceFieldName = 'ParentSurfaceItemId' AND p.surfaceFieldValueNum = " + AddParam(cmd, parentItemId) + ")";
                // Convert.ToDecimal accepts whichever numeric type the scalar comes back as.
                return Convert.ToDecimal(cmd.ExecuteScalar());
            }
        }

        // The item's own columns, ahead of the field columns; sp_GetChildSurfaceData returns the same.
        private static readonly string[] itemColumns = { "itemID", "surfaceId", "createdBy", "dateCreated", "dateUpdated", "isWizardCompleted", "userLink" };

        /// <summary>
        /// Counts the rows of the same pivot and WHERE clause that SurfacePage pages through, so
        /// count and pages agree.
        /// </summary>
        private static int SurfaceCount(int surfaceId, int linkUserId, string search, string filter)
        {
            using (MySqlConnection cn = Open())
            using (MySqlCommand cmd = new MySqlCommand("", cn))
            {
                List<string> columns;
                // Pivot must run before the text is assembled: it adds the surfaceId and
                // linkUserId parameters to cmd first, and SurfaceWhere numbers the search
                // parameter after them.
                string pivot = Pivot(cmd, surfaceId, 0, linkUserId, out columns);
                cmd.CommandText = "SELECT COUNT(*) FROM (" + pivot + ") t" + SurfaceWhere(cmd, columns, search, filter);
                return Convert.ToInt32(cmd.ExecuteScalar());
            }
        }

        private static DataTable SurfacePage(int surfaceId, int itemId, int linkUserId, string search, string filter, string orderBy, string defaultOrder, int startIndex, int maxRecords)
        {
            using (MySqlConnection cn = Open())
            using (MySqlCommand cmd = new MySqlCommand("", cn))
            {
                List<string> columns;
                string pivot = Pivot(cmd, surfaceId, itemId, linkUserId, out columns);
                // The names allowed in orderBy are the item columns plus the field aliases; a
                // match is replaced by its exact spelling before quoting.
                List<string> all = itemColumns.Concat(columns).ToList();
                string order = OrderBy(orderBy, name => all.FirstOrDefault(c => string.Equals(c, name, StringComparison.OrdinalIgnoreCase)), defaultOrder);
                // Negative offsets and counts are clamped to 0. Example: startIndex 20 with
                // maxRecords 10 gives LIMIT 20, 10, the 21st to 30th rows, while maxRecords 0
                // gives no rows.
                cmd.CommandText = "SELECT * FROM (" + pivot + ") t" + SurfaceWhere(cmd, columns, search, filter) + order
                    + " LIMIT " + AddParam(cmd, Math.Max(startIndex, 0)) + ", " + AddParam(cmd, Math.Max(maxRecords, 0));
                return ReadTable(cmd);
            }
        }

        /// <summary>
        /// The pivot of a surface's items as SQL over the view vsurfacefieldtext (db/procedures.sql),
        /// its parameters added to cmd. Columns come from the field definitions, so they exist even
        /// with no rows; names are aliases (field names are longer than 64 characters).
        /// </summary>
        private static string Pivot(MySqlCommand cmd, int surfaceId, int itemId, int linkUserId, out List<string> columns)
        {
            columns = new List<string>();
            List<string> selects = new List<string>();
            // Seeding with the item columns makes a field whose name clashes with one of them drop
            // out instead of producing a duplicate alias. A repeated field name keeps only its
            // first occurrence in sequence, recId order.
            HashSet<string> taken = new HashSet<string>(itemColumns, StringComparer.OrdinalIgnoreCase);
            using (MySqlCommand fields = new MySqlCommand("SELECT recId, surfaceFieldName, surfaceFieldTypeId FROM `surfacefield` WHERE surfaceId = @surfaceId ORDER BY sequence, recId", cmd.Connection))
            {
                fields.Parameters.AddWithValue("@surfaceId", surfaceId);
                using (MySqlDataReader r = fields.ExecuteReader())
                {
                    while (r.Read())
                    {
                        string name = r.GetString(1);
                        // A skipped name adds neither a select nor an entry in columns, so both
                        // lists stay aligned.
                        if (!taken.Add(name)) continue;
                        // The join yields one view row per field value; GROUP BY collapses them,
                        // and MAX(IF(…)) keeps the text of this field's row, NULL for the rest.
                        int typeId = r.GetInt32(2);
                        // Types 4 and 5 are the numeric ones (as the grid filter treats them): blank reads 0.
                        selects.Add("COALESCE(MAX(IF(v.surfaceFieldID = " + r.GetInt32(0).ToString(CultureInfo.InvariantCulture) + ", v.fieldText, NULL)), '"
                            + (typeId == (int)pNums.FieldType.Number || typeId == (int)pNums.FieldType.Decimal ? "0" : "") + "') AS " + Quote(name));
                        // columns holds the field aliases in select order; SurfaceWhere searches
                        // them and SurfacePage accepts them for ordering.
                        columns.Add(name);
                    }
                }
            }
            // The LEFT JOIN keeps items with no stored values, which then show blanks, or 0 for
            // numeric fields.
            string sql = "SELECT i.recId AS itemID, i.surfaceId, i.createdBy, i.dateCreated, i.dateUpdated, i.isWizardCompleted, i.userLink"
                + string.Concat(selects.Select(s => ", " + s))
                + " FROM `surfaceitem` i LEFT JOIN `vsurfacefieldtext` v ON v.surfaceItemId = i.recId"
                + " WHERE i.surfaceId = " + AddParam(cmd, surfaceId) + " AND i.isDeleted = 0";
            // The parameters appear in the text in the same order AddParam numbers them:
            // surfaceId, then itemId, then linkUserId when each applies.
            if (itemId > 0) sql += " AND i.recId = " + AddParam(cmd, itemId);
            if (linkUserId > 0) sql += " AND i.userLink = " + AddParam(cmd, linkUserId);
            // One row per item; the item's own columns all come from the single surfaceitem row
            // with that recId.
            return sql + " GROUP BY i.recId";
        }

        // filter is the grid's own WHERE text over field names ("f IN ('a', 'b') AND g IN (1)").
        private static string SurfaceWhere(MySqlCommand cmd, List<string> columns, string search, string filter)
        {
            List<string> terms = new List<string>();
            // The filter text goes in verbatim, wrapped in parentheses so its OR terms cannot
            // escape the AND below; the column names it uses are the pivot's field aliases.
            if (!string.IsNullOrWhiteSpace(filter)) terms.Add("(" + filter + ")");
            if (!string.IsNullOrWhiteSpace(search))
            {
                // Fields are joined with CHAR(1) so one match cannot span two neighbouring values.
                // With no field columns the search compares against '', which no non-blank pattern
                // matches.
                string text = columns.Count == 0 ? "''" : "CONCAT_WS(CHAR(1), " + string.Join(", ", columns.Select(Quote)) + ")";
                // The search is trimmed and wrapped in %, so " ab " becomes '%ab%', a substring
                // match anywhere in any field.
                terms.Add(text + " LIKE " + AddParam(cmd, "%" + search.Trim() + "%"));
            }
            return terms.Count == 0 ? "" : " WHERE " + string.Join(" AND ", terms);
        }

        #endregion

        #region Connection, mapping and SQL pieces

        /// <summary>
        /// The caller owns the returned open connection and must dispose it.
        /// </summary>
        private static MySqlConnection Open()
        {
            MySqlConnection cn = new MySqlConnection(ConfigurationManager.ConnectionStrings["surface"].ConnectionString);
            cn.Open();
            // Appending NO_BACKSLASH_ESCAPES to the session mode makes backslashes literal
            // characters in every later SQL string literal on this connection, including those
            // inside a grid filter.
            using (MySqlCommand cmd = new MySqlCommand("SET SESSION sql_mode = CONCAT(@@sql_mode, ',NO_BACKSLASH_ESCAPES')", cn))
            {
                cmd.ExecuteNonQuery();
            }
            return cn;
        }

        private static string TableName(Type t)
        {
            // Only a lower-case leading 'o' is stripped, so oSurfaceField maps to `surfacefield`,
            // while a type named without it maps to its whole name in lower case.
            string name = t.Name.StartsWith("o") ? t.Name.Substring(1) : t.Name;
            return Quote(name.ToLowerInvariant());
        }

        private static string Quote(string name)
        {
            // Backticks inside a name are doubled, so a`b becomes `a``b`.
            return "`" + name.Replace("`", "``") + "`";
        }

        /// <summary>
        /// Only properties of these exact types map to columns; nullable, enum and collection
        /// properties are ignored on every read and write.
        /// </summary>
        private static readonly Type[] columnTypes = { typeof(string), typeof(int), typeof(long), typeof(bool), typeof(decimal), typeof(double), typeof(DateTime) };

        private static PropertyInfo[] Columns(Type t)
        {
            // Indexers and properties lacking a public getter or setter are excluded, because
            // every mapped column must be both read and written by reflection.
            return t.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && columnTypes.Contains(p.PropertyType))
                .ToArray();
        }

        private static PropertyInfo Property(Type t, string name)
        {
            // The name is trimmed, so " isActive" from a split criteria list still matches; a null
            // name matches nothing, and the comparison ignores case.
            return Columns(t).FirstOrDefault(p => string.Equals(p.Name, (name ?? "").Trim(), StringComparison.OrdinalIgnoreCase));
        }

        // Callers misspell the key ("redId", "rcId"); every record's key is recId.
        private static string KeyColumn(Type t, string keyField)
        {
            PropertyInfo p = Property(t, keyField);
            return p == null ? "recId" : p.Name;
        }

        private static string AddParam(MySqlCommand cmd, object value)
        {
            // Names follow the current parameter count (@p0, @p1, …), so every parameter of a
            // command has to be added through this method to stay unique.
            string name = "@p" + cmd.Parameters.Count.ToString(CultureInfo.InvariantCulture);
            cmd.Parameters.AddWithValue(name, value ?? DBNull.Value);
            return name;
        }

        private static object ColumnValue(PropertyInfo p, object obj)
        {
            object value = p.GetValue(obj, null);
            // Only a null string becomes ""; other nulls pass through and bind as NULL.
            return value == null && p.PropertyType == typeof(string) ? "" : value;
        }

        /// <summary>
        /// Criteria: comma lists paired by position. Surplus values are joined back into the last
        /// one (free text may hold commas); a missing value is "". "~()a|b" means IN (a, b), and
        /// "~()" matches nothing. Values are bound as text and MariaDB converts them.
        /// </summary>
        private static string Where(Type t, string critFields, string critValues, MySqlCommand cmd)
        {
            // Example: fields "a,b" with values "1,x,y" give `a` = '1' AND `b` = 'x,y', and with
            // values "1" give `b` = ''.
            if (string.IsNullOrEmpty(critFields)) return "";
            string[] fields = critFields.Split(',');
            string[] values = (critValues ?? "").Split(',');
            List<string> terms = new List<string>();
            for (int i = 0; i < fields.Length; i++)
            {
                PropertyInfo p = Property(t, fields[i]);
                // An unknown field name throws rather than being dropped, which would otherwise
                // widen the query.
                if (p == null) throw new ArgumentException("No property " + fields[i] + " on " + t.Name, "critFields");
                string value = i >= values.Length ? "" : i == fields.Length - 1 ? string.Join(",", values, i, values.Length - i) : values[i];
                if (value.StartsWith("~()"))
                {
                    string list = value.Substring(3);
                    if (list == "")
                    {
                        terms.Add("1 = 0");
                        continue;
                    }
                    // Example: "~()1|2" gives `a` IN (@p0, @p1), each item bound as text.
                    terms.Add(Quote(p.Name) + " IN (" + string.Join(", ", list.Split('|').Select(v => AddParam(cmd, v))) + ")");
                }
                else terms.Add(Quote(p.Name) + " = " + AddParam(cmd, value));
            }
            return " WHERE " + string.Join(" AND ", terms);
        }

        private static string TypedOrderBy(Type t, string keyField, string orderBy)
        {
            // Names are checked against the record's mapped properties, and the fallback is the
            // key column ascending.
            return OrderBy(orderBy, name => Property(t, name)?.Name, Quote(KeyColumn(t, keyField)) + " ASC");
        }

        /// <summary>
        /// An ORDER BY from "col [ASC|DESC][, …]", each name checked through column (null = unknown);
        /// anything else gives the fallback.
        /// </summary>
        private static string OrderBy(string orderBy, Func<string, string> column, string fallback)
        {
            List<string> parts = new List<string>();
            foreach (string part in (orderBy ?? "").Split(','))
            {
                // Example: "name desc, itemID" gives ORDER BY `name` DESC, `itemID`, with the
                // direction upper-cased and the name respelled as the column function returns it.
                string[] words = part.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                string name = column(words[0]);
                bool direction = words.Length == 2 && (words[1].Equals("ASC", StringComparison.OrdinalIgnoreCase) || words[1].Equals("DESC", StringComparison.OrdinalIgnoreCase));
                // One bad part, whether an unknown name, an extra word or a word other than ASC or
                // DESC, discards the entire list in favour of the fallback, not just that part.
                if (name == null || words.Length > 2 || (words.Length == 2 && !direction)) return " ORDER BY " + fallback;
                parts.Add(Quote(name) + (words.Length == 2 ? " " + words[1].ToUpperInvariant() : ""));
            }
            // An empty or all-blank orderBy leaves parts empty and gives the fallback.
            return " ORDER BY " + (parts.Count == 0 ? fallback : string.Join(", ", parts));
        }

        /// <summary>
        /// Value types get their default (0, false), DateTime gets 1900-01-01 and strings get "";
        /// any other reference type gives null, which leaves a NULL unchanged.
        /// </summary>
        private static object Blank(Type type)
        {
            if (type == typeof(string)) return "";
            if (type == typeof(DateTime)) return new DateTime(1900, 1, 1);
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }

        private static ArrayList ReadList(Type t, MySqlCommand cmd)
        {
            ArrayList list = new ArrayList();
            using (MySqlDataReader r = cmd.ExecuteReader())
            {
                PropertyInfo[] map = new PropertyInfo[r.FieldCount];
                // Each result column is matched to a property once; columns with no mapped
                // property stay null in map and are skipped for every row.
                for (int i = 0; i < r.FieldCount; i++) map[i] = Property(t, r.GetName(i));
                while (r.Read())
                {
                    // Each row needs t to have a public parameterless constructor.
                    object obj = Activator.CreateInstance(t);
                    for (int i = 0; i < map.Length; i++)
                    {
                        if (map[i] == null) continue;
                        object value = r.GetValue(i);
                        Type type = map[i].PropertyType;
                        if (value == DBNull.Value) value = Blank(type);
                        else if (!type.IsInstanceOfType(value)) value = Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
                        map[i].SetValue(obj, value, null);
                    }
                    list.Add(obj);
                }
            }
            return list;
        }

        private static DataTable ReadTable(MySqlCommand cmd)
        {
            DataTable dt = new DataTable();
            using (MySqlDataAdapter adapter = new MySqlDataAdapter(cmd))
            {
                adapter.Fill(dt);
            }
            // After the fill, each NULL cell whose column type has a non-null Blank is replaced;
            // other column types stay DBNull.
            foreach (DataRow row in dt.Rows)
            {
                foreach (DataColumn c in dt.Columns)
                {
                    if (row.IsNull(c) && Blank(c.DataType) != null) row[c] = Blank(c.DataType);
                }
            }
            // AcceptChanges marks the replaced cells as unchanged, so the table reads as freshly
            // loaded.
            dt.AcceptChanges();
            return dt;
        }

        #endregion
    }
}
