/*
 * Exercises the xData data layer directly against the database. Each test draws a fresh random
 * surface id and seeds field, item and value rows through the Add helpers, which all write with
 * SaveTyped keyed on recId. It then checks what comes back from criteria queries, collection
 * writes, pivoted surface-data reads and the child-data procedures. Criteria go in as a
 * comma-joined field list and a comma-joined value list, paired by position. The tests share
 * nothing but the database, so they may run in any order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using framework_business;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The data-layer rules the controls rest on, run against MariaDB (connection string "surface").
    /// Each test makes its own rows under a surface id no seed uses.
    /// </summary>
    public class DataLayerTests
    {
        /// <summary>
        /// One static generator, shared by every test in the class.
        /// </summary>
        private static readonly Random random = new Random();

        private static int NewSurfaceId()
        {
            // Next excludes its upper bound, so ids run from 1000000 up to 1999999999.
            return random.Next(1000000, 2000000000);
        }

        private static oSurfaceField AddField(int surfaceId, string name, int typeId, int sequence = 0)
        {
            oSurfaceField f = new oSurfaceField { surfaceId = surfaceId, surfaceFieldName = name, surfaceFieldTypeId = typeId, sequence = sequence, isActive = true };
            // SaveTyped returns the new recId, which is stored back on the field so AddValue can
            // point value rows at it through surfaceFieldID.
            f.recId = xData.SaveTyped("recId", typeof(oSurfaceField), f);
            return f;
        }

        private static int AddItem(int surfaceId, bool isDeleted = false)
        {
            // Returns the new item's recId; isDeleted lets a test make an item that the child
            // procedures must skip.
            return xData.SaveTyped("recId", typeof(oSurfaceItem), new oSurfaceItem { surfaceId = surfaceId, isActive = true, isDeleted = isDeleted, dateCreated = DateTime.Now });
        }

        private static void AddValue(int surfaceId, int itemId, oSurfaceField f, string text = "", int number = 0)
        {
            // Fills both the char and the num column, so a test that gives only a number still
            // stores an empty text, and the reverse; the field must already be saved for f.recId
            // to be set.
            xData.SaveTyped("recId", typeof(oSurfaceFieldData), new oSurfaceFieldData { surfaceId = surfaceId, surfaceItemId = itemId, surfaceFieldID = f.recId, surfaceFieldValueChar = text, surfaceFieldValueNum = number });
        }

        private static List<string> Names(ArrayList fields)
        {
            // Sorting the names lets assertions compare against a fixed list whatever order the
            // query returns, e.g. "date" before "dateTime".
            return fields.Cast<oSurfaceField>().Select(f => f.surfaceFieldName).OrderBy(n => n).ToList();
        }

        [Fact]
        public void CriteriaPairByPositionWithInListsSurplusAndEmptyValues()
        {
            int sid = NewSurfaceId();
            AddField(sid, "date", 7);
            AddField(sid, "dateTime", 8);
            AddField(sid, "text", 3);
            // The comma inside this name is what the surplus-value rule below is checked against.
            AddField(sid, "Suburb, Town", 3);

            // ~() means IN, with | between items; an empty list or enum names match nothing.
            Assert.Equal(new[] { "date", "dateTime" }, Names(xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId", sid + ",~()7|8")));
            // The value string splits into sid and "~()", paired with surfaceId and
            // surfaceFieldTypeId, so the IN list is empty even though the surface has four fields.
            Assert.Empty(xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId", sid + ",~()"));
            Assert.Empty(xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldTypeId", sid + ",~()Number"));

            // Surplus values are joined back into the last one, so free text may hold commas.
            Assert.Equal(new[] { "Suburb, Town" }, Names(xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldName", sid + ",Suburb, Town", "", "pal_", false)));
            // The values split into sid, "Suburb" and " Town" for two fields, so the last two are
            // rejoined as "Suburb, Town" before they are compared with surfaceFieldName.
            Assert.True(xData.VerifyExists("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldName", sid + ",Suburb, Town", "", "", false));

            // An empty value is a real value (an INT column compares it as 0); names ignore case,
            // and a misspelt key field still reads.
            Assert.Equal(4, xData.GetTypedByCriteriaSpecific("redId", typeof(oSurfaceField), "SURFACEID,actionSource", sid + ",", "sequence").Count);
            // AddField never sets isReadonly, so all four rows match 0; the Table variant returns
            // a DataTable, ordered here by surfaceFieldName DESC.
            Assert.Equal(4, xData.GetTypedByCriteriaSpecificTable("rcId", typeof(oSurfaceField), "surfaceId,isReadonly", sid + ",0", "surfaceFieldName DESC").Rows.Count);
        }

        [Fact]
        public void CollectionWritesUpdateStoredRowsAndInsertNewOnes()
        {
            int sid = NewSurfaceId();
            // The value rows below hang off this item and field, so both are saved first.
            int itemId = AddItem(sid);
            oSurfaceField f = AddField(sid, "text", 3);

            oSurfaceFieldData stored = new oSurfaceFieldData { surfaceId = sid, surfaceItemId = itemId, surfaceFieldID = f.recId, surfaceFieldValueChar = "old" };
            stored.recId = xData.SaveTyped("recId", typeof(oSurfaceFieldData), stored);
            // A positive recId on the object is what the collection calls below meet, beside a new
            // object whose recId is still unset.
            Assert.True(stored.recId > 0);

            stored.surfaceFieldValueChar = "updated";
            oSurfaceFieldData added = new oSurfaceFieldData { surfaceId = sid, surfaceItemId = itemId, surfaceFieldID = f.recId, surfaceFieldValueChar = "added" };
            // The collection holds one stored row and one new one; the test expects "old" to be
            // overwritten and "added" inserted as a second row.
            Assert.True(xData.UpdateTypedCollection("recId", typeof(oSurfaceFieldData), new ArrayList { stored, added }));

            stored.surfaceFieldValueChar = "saved";
            oSurfaceFieldData added2 = new oSurfaceFieldData { surfaceId = sid, surfaceItemId = itemId, surfaceFieldID = f.recId, surfaceFieldValueChar = "added2" };
            // SaveTypedCollection gets the same mix and is expected to behave alike: overwrite
            // with "saved" and insert "added2".
            Assert.True(xData.SaveTypedCollection("recId", typeof(oSurfaceFieldData), new ArrayList { stored, added2 }));

            // Ordering by recId puts rows in insertion order, so the stored row comes first.
            List<oSurfaceFieldData> rows = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceId,surfaceItemId", sid + "," + itemId, "recId").Cast<oSurfaceFieldData>().ToList();
            // Exactly three rows proves neither collection call inserted a copy of the stored row.
            Assert.Equal(new[] { "saved", "added", "added2" }, rows.Select(r => r.surfaceFieldValueChar));
            Assert.Equal(stored.recId, rows[0].recId);
        }

        [Fact]
        public void SurfaceDataHasAColumnPerFieldEvenWithNoRows()
        {
            int sid = NewSurfaceId();
            string longName = "PatientInformation_PersonResponsibleforAccountPaymentMainMemberofMedicalAid_ResidentialAddress";
            // A very long field name, which the pivoted result must still carry whole as a column
            // name.
            AddField(sid, longName, 3, 1);
            AddField(sid, "Amount", 4, 2);
            // The only item is deleted, so no row qualifies, yet the columns must still come from
            // the fields.
            AddItem(sid, true);

            DataTable dt = xData.GetSurfaceDataPaged(sid, 0, 0, "", "", 0, 0, "");
            Assert.Equal(0, dt.Rows.Count);
            // itemID is always the first column and is an int.
            Assert.Equal("itemID", dt.Columns[0].ColumnName);
            Assert.Equal(typeof(int), dt.Columns["itemID"].DataType);
            Assert.Equal(typeof(string), dt.Columns[longName].DataType);
            // Every field column is a string, even for the field saved with type 4.
            Assert.Equal(typeof(string), dt.Columns["Amount"].DataType);

            // The grid's raw filter text applies to the pivoted columns.
            string filter = longName + " IN ('x') \r\n AND Amount IN (1) \r\n";
            // The filter names the pivoted columns and keeps the grid's CRLF line breaks; the
            // count is 0 because no live item exists.
            Assert.Equal(0, xData.GetSurfaceDataCount(sid, 0, filter));
            Assert.Equal(0, xData.GetSurfaceQueryDataCount(sid, 0, "x", filter));
            // The query variant, with a sort on a pivoted column, still returns the long-named
            // column when there are no rows.
            Assert.True(xData.GetSurfaceQueryDataPaged(sid, 0, 50, "Amount DESC", "x", 0, 0, filter).Columns.Contains(longName));
        }

        [Fact]
        public void ChildProcedureReturnsOnlyTheParentsLiveChildren()
        {
            int sid = NewSurfaceId();
            oSurfaceField parentField = AddField(sid, "ParentSurfaceItemId", 4, 1);
            oSurfaceField name = AddField(sid, "Name", 3, 2);
            int child1 = AddItem(sid), child2 = AddItem(sid), deleted = AddItem(sid, true);
            AddValue(sid, child1, parentField, number: 100);
            AddValue(sid, child1, name, "one");
            AddValue(sid, child2, parentField, number: 200);
            // The deleted item also points at parent 100, so only its deleted flag can keep it out
            // of the result.
            AddValue(sid, deleted, parentField, number: 100);

            // RowLimit is left out, as several callers do; it arrives as NULL (no limit).
            List<oDynamicParam> prms = new List<oDynamicParam>
            {
                new oDynamicParam { paramDisplayName = "SurfaceID", paramObject = sid },
                new oDynamicParam { paramDisplayName = "ParentSurfaceItemId", paramObject = 100 }
            };
            DataTable dt = xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetChildSurfaceData", prms, "pal_", false);
            // Of the three items, only child1 is both live and under parent 100.
            Assert.Equal(1, dt.Rows.Count);
            Assert.Equal(child1, (int)dt.Rows[0]["itemID"]);
            // The parent id was written to the num column but comes back as the string "100", in
            // line with the all-string pivoted columns.
            Assert.Equal("100", dt.Rows[0]["ParentSurfaceItemId"]);
            Assert.Equal("one", dt.Rows[0]["Name"]);

            // Parent 0 means every live item of the surface.
            prms[1].paramObject = 0;
            // With parent 0, child1 and child2 both count and the deleted item does not, giving 2.
            Assert.Equal(2, xData.GetTypedTableByProc("recId", typeof(oSurfaceFieldData), "sp_GetChildSurfaceDataSummarized", prms).Rows.Count);
        }
    }
}
