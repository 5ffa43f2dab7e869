/*
 * Runs whole record lifecycles on surface 20 through the Browser helper and checks the results in
 * the stored data. Record and Part write rows straight through xData: first the item, then one
 * field-data row per field. Value and Item read rows back, and Remove deletes values and notes
 * before the item. Each test creates what it needs, acts in the browser, asserts, and calls Remove
 * in finally so no run leaves rows behind. The page-reading helpers pick inputs, checked boxes,
 * selected options and panels out of the HTML by their full posted names.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using framework_business;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Create, save, edit, view, clone and delete on the seeded surface "alltypes" (surface 20, a field
    /// of every type the form offers: /pages/alltypes in its own control, /pages/alltypesgrid in the grid
    /// control), and the start modes of startform, startcompare, startview and examnumbers (22-25).
    /// </summary>
    public class SurfaceRecordTests
    {
        /// <summary>
        /// Random digits make each test's code unique, so ItemsWithCode finds only this run's
        /// records.
        /// </summary>
        private static readonly Random random = new Random();

        #region Helpers

        /// <summary>
        /// This is the naming-container prefix of surface 20's fields; a posted name is form plus
        /// the field id, e.g. surface20$AtCode.
        /// </summary>
        private const string form = "surface20$";

        /// <summary>A record of surface 20 with a value in every field, written as the form stores them; the code is unique.</summary>
        private static int Record(string code)
        {
            // The item is saved first because its new recId is needed as every value's
            // surfaceItemId and inside the photo path.
            oSurfaceItem item = new oSurfaceItem { surfaceId = 20, createdBy = 1, dateCreated = DateTime.Now, isActive = true };
            item.recId = xData.SaveTyped("recId", typeof(oSurfaceItem), item);
            // Fields 203 to 220 each get one value, in the column that suits the field; 203 holds
            // the code that ItemsWithCode searches by.
            List<oSurfaceFieldData> values = new List<oSurfaceFieldData>
            {
                new oSurfaceFieldData { surfaceFieldID = 203, surfaceFieldValueChar = code },
                new oSurfaceFieldData { surfaceFieldID = 204, surfaceFieldValueChar = "Oak house" },
                new oSurfaceFieldData { surfaceFieldID = 205, surfaceFieldValueNum = 4 },
                new oSurfaceFieldData { surfaceFieldID = 206, surfaceFieldValueDecimal = 310.5m },
                new oSurfaceFieldData { surfaceFieldID = 207, surfaceFieldValueDate = new DateTime(1994, 6, 15) },
                new oSurfaceFieldData { surfaceFieldID = 208, surfaceFieldValueDate = new DateTime(1962, 1, 1) },
                new oSurfaceFieldData { surfaceFieldID = 209, surfaceFieldLookupID = 202 },
                new oSurfaceFieldData { surfaceFieldID = 210, surfaceFieldLookupID = 205 },
                new oSurfaceFieldData { surfaceFieldID = 211, surfaceFieldValueBool = true },
                new oSurfaceFieldData { surfaceFieldID = 212, surfaceFieldValueChar = "206~R~~|~~R~~|~208~R~~|~" },
                new oSurfaceFieldData { surfaceFieldID = 213, surfaceFieldValueChar = "207~R~~|~" },
                new oSurfaceFieldData { surfaceFieldID = 214, surfaceFieldValueChar = "206,207" },
                new oSurfaceFieldData { surfaceFieldID = 215, surfaceFieldValueChar = "Quiet street" },
                new oSurfaceFieldData { surfaceFieldID = 216, surfaceFieldValueChar = "~1~5 Oak Lane~|~~2~Rondebosch~|~~3~Cape Town~|~~4~7700~|~~5~South Africa~|~~6~" },
                new oSurfaceFieldData { surfaceFieldID = 217, surfaceFieldValueChar = item.recId + "/oak.png" },
                new oSurfaceFieldData { surfaceFieldID = 218, surfaceFieldValueChar = "REF-" + code },
                new oSurfaceFieldData { surfaceFieldID = 219, surfaceFieldValueDecimal = 2.25m },
                new oSurfaceFieldData { surfaceFieldID = 220, surfaceFieldValueNum = 50 }
            };
            // Each value is tied to surface 20 and to the new item before it is saved; the recIds
            // these saves return are not needed.
            foreach (oSurfaceFieldData d in values)
            {
                d.surfaceId = 20;
                d.surfaceItemId = item.recId;
                xData.SaveTyped("recId", typeof(oSurfaceFieldData), d);
            }
            return item.recId;
        }

        /// <summary>A part (surface 21) under the record.</summary>
        private static int Part(int parentId, string name)
        {
            // A part is an item of surface 21.
            oSurfaceItem item = new oSurfaceItem { surfaceId = 21, createdBy = 1, dateCreated = DateTime.Now, isActive = true };
            item.recId = xData.SaveTyped("recId", typeof(oSurfaceItem), item);
            // Field 230 holds the parent's recId as a number, which ties the part to the record;
            // field 231 holds the part's name.
            xData.SaveTyped("recId", typeof(oSurfaceFieldData), new oSurfaceFieldData { surfaceId = 21, surfaceItemId = item.recId, surfaceFieldID = 230, surfaceFieldValueNum = parentId });
            xData.SaveTyped("recId", typeof(oSurfaceFieldData), new oSurfaceFieldData { surfaceId = 21, surfaceItemId = item.recId, surfaceFieldID = 231, surfaceFieldValueChar = name });
            return item.recId;
        }

        private static oSurfaceItem Item(int itemId)
        {
            // Single throws unless exactly one item has the id; deleted items are still returned,
            // which lets tests assert on isDeleted.
            return xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", itemId.ToString(), "").Cast<oSurfaceItem>().Single();
        }

        private static oSurfaceFieldData Value(int itemId, int fieldId)
        {
            // Ordered by recId, so when a field has several value rows the oldest one is returned;
            // First throws when there are none.
            return xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceItemId,surfaceFieldID", itemId + "," + fieldId, "recId").Cast<oSurfaceFieldData>().First();
        }

        /// <summary>The records of surface 20 whose code is <paramref name="code"/>.</summary>
        private static List<int> ItemsWithCode(string code)
        {
            // Returns every item whose field 203 equals the code, in recId order, so a caller's
            // Single fails when a save made zero records or two.
            return xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceFieldID,surfaceFieldValueChar", "203," + code, "recId")
                .Cast<oSurfaceFieldData>().Select(d => d.surfaceItemId).ToList();
        }

        private static List<string> Notes(int itemId)
        {
            // Notes are looked up by module 10 and the item's recId as the entity, and their
            // titles come back in creation order.
            return xData.GetTypedByCriteriaSpecific("recId", typeof(oNote), "moduleId,entityId", "10," + itemId, "recId").Cast<oNote>().Select(n => n.title).ToList();
        }

        /// <summary>Removes a record a test made, with its values and notes.</summary>
        private static void Remove(int itemId)
        {
            // Values and notes are deleted first, then the item itself, outright, unlike the
            // deleted flag the page sets.
            foreach (oSurfaceFieldData d in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceItemId", itemId.ToString(), ""))
            {
                xData.DeleteTyped("recId", d.recId.ToString(), typeof(oSurfaceFieldData));
            }
            foreach (oNote n in xData.GetTypedByCriteriaSpecific("recId", typeof(oNote), "moduleId,entityId", "10," + itemId, ""))
            {
                xData.DeleteTyped("recId", n.recId.ToString(), typeof(oNote));
            }
            xData.DeleteTyped("recId", itemId.ToString(), typeof(oSurfaceItem));
        }

        /// <summary>The postback name of the link matching <paramref name="id"/> in the table row that shows <paramref name="rowText"/>.</summary>
        private static string RowLink(Browser browser, string id, string rowText)
        {
            // No '$' is required before id, so any postback name that ends in id matches, inside
            // the first row that also shows rowText.
            foreach (string row in Regex.Split(browser.Html, "<tr[ >]"))
            {
                Match link = Regex.Match(row, "__doPostBack\\(&#39;([^&]*" + Regex.Escape(id) + ")&#39;");
                if (row.Contains(rowText) && link.Success)
                {
                    return link.Groups[1].Value;
                }
            }
            throw new InvalidOperationException("no " + id + " in the row of " + rowText);
        }

        /// <summary>The tag of the input named <paramref name="name"/>.</summary>
        private static string Input(Browser browser, string name, string value = null)
        {
            // Picks the first input whose name equals the given name exactly and, when a value is
            // given, whose value attribute also matches, which singles out one option of a radio
            // group; an empty string when there is none.
            Match input = Regex.Matches(browser.Html, "<input[^>]*>").Cast<Match>()
                .FirstOrDefault(m => m.Value.Contains("name=\"" + name + "\"") && (value == null || m.Value.Contains("value=\"" + value + "\"")));
            return input == null ? "" : input.Value;
        }

        private static string InputValue(Browser browser, string name)
        {
            // The whitespace before value keeps the pattern from matching an attribute that merely
            // ends in "value"; a missing input or value gives an empty string.
            Match value = Regex.Match(Input(browser, name), "\\svalue=\"([^\"]*)\"");
            return value.Success ? System.Net.WebUtility.HtmlDecode(value.Groups[1].Value) : "";
        }

        private static bool Checked(Browser browser, string name, string value = null)
        {
            // Only the exact checked="checked" form counts as checked.
            return Input(browser, name, value).Contains("checked=\"checked\"");
        }

        private static List<string> Selected(Browser browser, string name)
        {
            // Singleline lets the option list span lines. Only options written with selected
            // before value count, and every selected value is returned, so a multi-select can give
            // several and an absent select gives an empty list.
            Match select = Regex.Match(browser.Html, "<select[^>]*name=\"" + Regex.Escape(name) + "\"[^>]*>(.*?)</select>", RegexOptions.Singleline);
            return Regex.Matches(select.Groups[1].Value, "<option selected=\"selected\" value=\"([^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToList();
        }

        private static bool Shows(Browser browser, string panel)
        {
            // A panel counts as shown when any id ends in '_' plus the panel name, so the negative
            // checks hold only if the page leaves such a panel out of the markup.
            return browser.Html.Contains("_" + panel + "\"");
        }

        private static byte[] Png()
        {
            // Draws a small teal image in memory and returns its PNG bytes, so the upload needs no
            // file on disk.
            using (Bitmap bitmap = new Bitmap(40, 30))
            using (MemoryStream stream = new MemoryStream())
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.Clear(Color.Teal);
                }
                bitmap.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }

        #endregion

        [Fact]
        public void SurfacesOpenInTheirStartMode()
        {
            Browser browser = new Browser().SignIn("Gary General");

            // alltypes opens on its grid with the seeded records listed.
            browser.Get("/pages/alltypes");
            Assert.True(Shows(browser, "pnlSurfaceGrid"));
            Assert.Contains("Harbour cottage", browser.Text);

            // startform opens straight on the form, with no grid, and its name input is present.
            browser.Get("/pages/startform");
            Assert.True(Shows(browser, "pnlSurfaceForm"));
            Assert.False(Shows(browser, "pnlSurfaceGrid"));
            Assert.NotEqual("", Input(browser, "surface22$SfName"));

            // startcompare opens compare mode with records 205 and 206 preselected in its two
            // columns.
            browser.Get("/pages/startcompare");
            Assert.True(Shows(browser, "pnlSurfaceCompare"));
            Assert.Equal(new[] { "205" }, Selected(browser, "surface23$ddlCompare_1__23"));
            Assert.Equal(new[] { "206" }, Selected(browser, "surface23$ddlCompare_2__23"));

            // The Open button of a row hands its record to the canvas in Session["surfaceItemId"].
            browser.Get("/pages/startview");
            browser.Post(RowLink(browser, "SvOpen", "Second visit"));
            Assert.True(Shows(browser, "pnlSurfaceView"));
            Assert.False(Shows(browser, "pnlSurfaceGrid"));
            // View text puts each label right before its value.
            Assert.Contains("Name Second visit", browser.Text);
        }

        [Fact]
        public void NewOpensAnEmptyFormWithItsContentOrTheExamNumbersModal()
        {
            Browser browser = new Browser().SignIn("Ann Admin");
            browser.Get("/pages/alltypes");
            // New shows an empty form: a blank code, the dropdown on 0, the check box off, and the
            // surface's fixed content text.
            browser.Post("btnNew");
            Assert.True(Shows(browser, "pnlSurfaceForm"));
            Assert.Equal("", InputValue(browser, form + "AtCode"));
            Assert.Equal(new[] { "0" }, Selected(browser, form + "AtShade"));
            Assert.False(Checked(browser, form + "AtActive"));
            Assert.Contains("Fill in every kind of field below.", browser.Text);

            // The installation's setup code turns the exam-number gate on; Gary has no codes.
            oSetup setup = xData.GetTypedByCriteriaSpecific("recId", typeof(oSetup), "", "", "recId").Cast<oSetup>().First();
            // The current code is saved so the finally block can write it back.
            string code = setup.code;
            Browser gary = new Browser().SignIn("Gary General");
            // The second user opens the page before the code changes, so only the New postback
            // runs under the changed code.
            gary.Get("/pages/examnumbers");
            try
            {
                setup.code = "STUD-1";
                xData.UpdateTyped("recId", setup.recId.ToString(), typeof(oSetup), setup);
                // The response is already in hand when the finally block restores the code, so the
                // assertions below still see it.
                gary.Post("btnNew");
            }
            finally
            {
                setup.code = code;
                xData.UpdateTyped("recId", setup.recId.ToString(), typeof(oSetup), setup);
            }
            // Instead of a form, New answers with the message and the modal script, and the form
            // panel is absent.
            Assert.Contains("All Exam Numbers used", gary.Text);
            Assert.Contains("$('#modCleanexamnumbers').modal();", gary.Html);
            Assert.False(Shows(gary, "pnlSurfaceForm"));
        }

        [Fact]
        public void SaveStoresEveryFieldTypeCountsUpAndRefusesADuplicate()
        {
            // The code must be unique because a second save with the same code is refused.
            string code = "S" + random.Next(100000, 999999);
            // The serial field's counter is read before saving, so the expected serial is known:
            // one save must turn, e.g., 41 into 42, both in the record and in the field.
            int counter = int.Parse(xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", "220", "").Cast<oSurfaceField>().Single().controlledValue);
            Browser browser = new Browser().SignIn("Ann Admin");
            browser.Get("/pages/alltypes");
            browser.Post("btnNew");
            // Each control is posted under the name its type renders, and the photo goes as a
            // multipart file.
            browser.Post("btnSave", new Dictionary<string, string>
            {
                { form + "AtCode", code },
                { form + "AtTitle", "Lake house" },
                { form + "AtCount", "5" },
                { form + "AtPrice", "1500.25" },
                { form + "AtBorn", "03/04/1990" },
                { form + "AtYear", "1985" },
                { form + "AtShade", "202" },
                { form + "AtSize", "205" },
                { form + "AtActive", "on" },
                { form + "AtFeatures_207", "on" },
                { form + "AtExtras$2", "208" },
                { form + "AtTags", "208" },
                { form + "AtNotes", "Line one\nLine two" },
                { form + "AtAddress1", "1 Lake Rd" },
                { form + "AtAddress2", "Shore" },
                { form + "AtAddress3", "Knysna" },
                { form + "AtAddress4", "6570" },
                { form + "AtRate", "7.5" }
            }, files: new[] { (form + "AtPhoto", "lake.png", "image/png", Png()) });
            Assert.Contains("your item was created successfully.", browser.Text);

            // Single fails here if the save stored no record or more than one.
            int id = ItemsWithCode(code).Single();
            try
            {
                Assert.True(Item(id).isActive);
                Assert.Equal("Lake house", Value(id, 204).surfaceFieldValueChar);
                Assert.Equal(5, Value(id, 205).surfaceFieldValueNum);
                Assert.Equal(1500.25m, Value(id, 206).surfaceFieldValueDecimal);
                // The posted date text is read day first.
                Assert.Equal(new DateTime(1990, 4, 3), Value(id, 207).surfaceFieldValueDate);
                // A year-only field is stored as the first day of that year.
                Assert.Equal(new DateTime(1985, 1, 1), Value(id, 208).surfaceFieldValueDate);
                Assert.Equal(202, Value(id, 209).surfaceFieldLookupID);
                Assert.Equal(205, Value(id, 210).surfaceFieldLookupID);
                Assert.True(Value(id, 211).surfaceFieldValueBool);
                Assert.Equal("~R~~|~207~R~~|~~R~~|~", Value(id, 212).surfaceFieldValueChar);
                Assert.Equal("208~R~~|~", Value(id, 213).surfaceFieldValueChar);
                Assert.Equal("208", Value(id, 214).surfaceFieldValueChar);
                // Line endings are normalized before comparing, because a posted text may come
                // back with CR LF.
                Assert.Equal("Line one\nLine two", Value(id, 215).surfaceFieldValueChar.Replace("\r\n", "\n"));
                Assert.Equal("~1~1 Lake Rd~|~~2~Shore~|~~3~Knysna~|~~4~6570~|~~5~South Africa~|~~6~", Value(id, 216).surfaceFieldValueChar);
                string photo = Value(id, 217).surfaceFieldValueChar;
                // The upload is stored under a 36-character GUID name inside the item's recId
                // folder, keeping the .png extension, and fetching it from /upload/surface/ shows
                // the file was written.
                Assert.Matches("^" + id + "/[0-9a-f-]{36}\\.png$", photo);
                using (HttpClient client = new HttpClient())
                {
                    Assert.True(client.GetAsync(Browser.Site + "/upload/surface/" + photo).Result.IsSuccessStatusCode);
                }
                Assert.Equal(7.5m, Value(id, 219).surfaceFieldValueDecimal);
                // The serial is counted up once, in the new record and in the field's counter
                // alike.
                Assert.Equal(counter + 1, Value(id, 220).surfaceFieldValueNum);
                Assert.Equal((counter + 1).ToString(), xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", "220", "").Cast<oSurfaceField>().Single().controlledValue);
                // Creating a record writes exactly one note.
                Assert.Equal(new[] { "Surface Item Created" }, Notes(id));

                // A second record with the same code is refused with a message, and nothing new is
                // stored.
                browser.Post("btnNew");
                browser.Post("btnSave", new Dictionary<string, string> { { form + "AtCode", code }, { form + "AtTitle", "Second lake house" } });
                Assert.Contains("Code " + code + " is already in use.", browser.Text);
                Assert.Equal(new[] { id }, ItemsWithCode(code));
            }
            finally
            {
                Remove(id);
            }
        }

        [Fact]
        public void EditOpensTheStoredValuesAndSavesTheChanges()
        {
            string code = "E" + random.Next(100000, 999999);
            int id = Record(code);
            try
            {
                Browser browser = new Browser().SignIn("Ann Admin");
                browser.Get("/pages/alltypesgrid");
                // Edit opens from the grid-control page; the row link moves the browser to form
                // mode on the record.
                browser.Post(RowLink(browser, "lnkEdit", code));
                Assert.EndsWith("?mode=form", browser.Url.ToString());
                Assert.Equal("Oak house", InputValue(browser, form + "AtTitle"));
                Assert.Equal("4", InputValue(browser, form + "AtCount"));
                // Decimals show without padding, dates day first, and a year-only field as its
                // year.
                Assert.Equal("310.5", InputValue(browser, form + "AtPrice"));
                Assert.Equal("15/06/1994", InputValue(browser, form + "AtBorn"));
                Assert.Equal("1962", InputValue(browser, form + "AtYear"));
                Assert.Equal(new[] { "202" }, Selected(browser, form + "AtShade"));
                // For the radio list, the option whose value is 205 must be the checked one.
                Assert.True(Checked(browser, form + "AtSize", "205"));
                Assert.True(Checked(browser, form + "AtActive"));
                Assert.True(Checked(browser, form + "AtFeatures_206") && Checked(browser, form + "AtFeatures_208") && !Checked(browser, form + "AtFeatures_207"));
                Assert.True(Checked(browser, form + "AtExtras$1"));
                Assert.Equal(new[] { "206", "207" }, Selected(browser, form + "AtTags"));
                Assert.Contains(">Quiet street</textarea>", browser.Html);
                Assert.Equal("Rondebosch", InputValue(browser, form + "AtAddress2"));
                // The stored photo path is shown as a background-image URL, not as an input value.
                Assert.Contains("background-image:url(/upload/surface/" + id + "/oak.png)", browser.Html);
                Assert.Equal("REF-" + code, InputValue(browser, form + "AtRef"));
                Assert.Equal("2.25", InputValue(browser, form + "AtRate"));
                Assert.Equal("50", InputValue(browser, form + "AtSerial"));

                // Posts a changed title, a blank date, another dropdown choice, a cleared check
                // box and one new address line.
                browser.Post("btnSave", new Dictionary<string, string>
                {
                    { form + "AtTitle", "Oak house, renovated" },
                    { form + "AtBorn", "" },
                    { form + "AtShade", "200" },
                    { form + "AtActive", "" },
                    { form + "AtAddress2", "Newlands" }
                });
                Assert.Contains("your item was updated successfully.", browser.Text);
                Assert.Equal("Oak house, renovated", Value(id, 204).surfaceFieldValueChar);
                // A blank date is stored as a fixed placeholder date, not as null.
                Assert.Equal(new DateTime(1900, 1, 1), Value(id, 207).surfaceFieldValueDate);
                Assert.Equal(200, Value(id, 209).surfaceFieldLookupID);
                Assert.False(Value(id, 211).surfaceFieldValueBool);
                // Fields not posted keep their stored values, including the photo path and
                // reference, and the serial does not count up on an edit.
                Assert.Equal("206,207", Value(id, 214).surfaceFieldValueChar);
                Assert.Equal("~1~5 Oak Lane~|~~2~Newlands~|~~3~Cape Town~|~~4~7700~|~~5~South Africa~|~~6~", Value(id, 216).surfaceFieldValueChar);
                Assert.Equal(id + "/oak.png", Value(id, 217).surfaceFieldValueChar);
                Assert.Equal("REF-" + code, Value(id, 218).surfaceFieldValueChar);
                Assert.Equal(50, Value(id, 220).surfaceFieldValueNum);
                // Editing writes one edited note; there is no created note because Record stored
                // the item directly.
                Assert.Equal(new[] { "Surface Item Details Edited" }, Notes(id));
            }
            finally
            {
                Remove(id);
            }
        }

        [Fact]
        public void ViewShowsEveryStoredValueAndItsEditOpensTheForm()
        {
            string code = "V" + random.Next(100000, 999999);
            int id = Record(code);
            // The part's name must appear in the record's view.
            int part = Part(id, "Slipway " + code);
            try
            {
                Browser browser = new Browser().SignIn("Gary General");
                browser.Get("/pages/alltypesgrid");
                browser.Post(RowLink(browser, "lnkView", code));
                Assert.EndsWith("?mode=view", browser.Url.ToString());
                Assert.True(Shows(browser, "pnlSurfaceView"));
                string text = browser.Text;
                // View formats its values: a prefix and two places for money, lookups by their
                // labels, Yes for the flag, and lists and address parts joined with ", ".
                foreach (string shown in new[] { "Code " + code, "Title Oak house", "Count 4", "Price R 310.50", "Born 15/06/1994", "Shade Violet", "Size Large",
                    "Active Yes", "Features Garden, Pool", "Extras Garage", "Tags Garden, Garage", "Quiet street",
                    "Address 5 Oak Lane, Rondebosch, Cape Town, 7700, South Africa", "Reference REF-" + code, "Rate R 2.25", "Serial 50", "Slipway " + code })
                {
                    Assert.Contains(shown, text);
                }
                // The photo again appears only as a background-image URL.
                Assert.Contains("background-image:url(/upload/surface/" + id + "/oak.png)", browser.Html);

                // Edit from view opens the form on the same record.
                browser.Post("btnEdit");
                Assert.True(Shows(browser, "pnlSurfaceForm"));
                Assert.Equal(code, InputValue(browser, form + "AtCode"));
                Assert.Equal(new[] { "202" }, Selected(browser, form + "AtShade"));
            }
            finally
            {
                // The part is removed before its parent.
                Remove(part);
                Remove(id);
            }
        }

        [Fact]
        public void CloneSavesASecondRecordAndLeavesTheFirst()
        {
            string code = "C" + random.Next(100000, 999999);
            int id = Record(code);
            // copies starts empty, so the finally block works even when no clone was saved.
            List<int> copies = new List<int>();
            try
            {
                Browser browser = new Browser().SignIn("Ann Admin");
                browser.Get("/pages/alltypesgrid");
                // Clone opens the form filled from the source, code included, so the code is
                // changed before saving to get past the duplicate check.
                browser.Post(RowLink(browser, "lnkClone", code));
                Assert.EndsWith("?mode=form", browser.Url.ToString());
                Assert.Equal(code, InputValue(browser, form + "AtCode"));
                Assert.Equal("Oak house", InputValue(browser, form + "AtTitle"));

                // Saving the clone creates a new record, separate from the source, that carries
                // the source's other values.
                browser.Post("btnSave", new Dictionary<string, string> { { form + "AtCode", code + "b" } });
                Assert.Contains("your item was created successfully.", browser.Text);
                copies = ItemsWithCode(code + "b");
                int copy = copies.Single();
                Assert.NotEqual(id, copy);
                Assert.Equal("Oak house", Value(copy, 204).surfaceFieldValueChar);
                Assert.Equal(new DateTime(1994, 6, 15), Value(copy, 207).surfaceFieldValueDate);
                Assert.Equal(202, Value(copy, 209).surfaceFieldLookupID);
                Assert.Equal("206,207", Value(copy, 214).surfaceFieldValueChar);
                Assert.Equal("REF-" + code, Value(copy, 218).surfaceFieldValueChar);

                // The source is untouched: one record still has its code, its date is unchanged,
                // and it has no notes because nothing saved or edited it through the page.
                Assert.Equal(new[] { id }, ItemsWithCode(code));
                Assert.Equal(new DateTime(1994, 6, 15), Value(id, 207).surfaceFieldValueDate);
                Assert.Empty(Notes(id));
            }
            finally
            {
                copies.ForEach(Remove);
                Remove(id);
            }
        }

        [Fact]
        public void AnEditOrANewRecordAfterACloneSavesNoCopy()
        {
            string code = "D" + random.Next(100000, 999999), fresh = "N" + random.Next(100000, 999999);
            // Two seeded records: one to clone and one to edit afterwards.
            int cloned = Record(code + "a"), edited = Record(code + "b");
            List<int> made = new List<int>();
            try
            {
                Browser browser = new Browser().SignIn("Ann Admin");
                browser.Get("/pages/alltypes");
                // After a clone is cancelled, the next edit must update the edited record in place
                // and must not create a copy under its code.
                browser.Post(RowLink(browser, "lnkClone", code + "a"));
                browser.Post("btnCancel");
                browser.Post(RowLink(browser, "lnkEdit", code + "b"));
                browser.Post("btnSave", new Dictionary<string, string> { { form + "AtTitle", "Edited after a clone" } });
                Assert.Equal(new[] { edited }, ItemsWithCode(code + "b"));
                Assert.Equal("Edited after a clone", Value(edited, 204).surfaceFieldValueChar);

                // After New, two saves in a row must leave one record: the second save updates the
                // record the first save made.
                browser.Post("btnNew");
                browser.Post("btnSave", new Dictionary<string, string> { { form + "AtCode", fresh } });
                browser.Post("btnSave");
                made = ItemsWithCode(fresh);
                Assert.Single(made);
            }
            finally
            {
                made.ForEach(Remove);
                Remove(cloned);
                Remove(edited);
            }
        }

        [Fact]
        public void DeleteMarksTheRecordAndItsPartsDeleted()
        {
            string code = "D" + random.Next(100000, 999999);
            int id = Record(code);
            int part = Part(id, "Boathouse " + code);
            try
            {
                Browser browser = new Browser().SignIn("Ann Admin");
                browser.Get("/pages/alltypesgrid");
                // Removing a row sets the deleted flag instead of deleting it: the row disappears
                // at once and after a reload, and both the item and its part are marked deleted.
                browser.Post(RowLink(browser, "lnkRemove", code));
                Assert.DoesNotContain(code, browser.Text);
                Assert.True(Item(id).isDeleted);
                Assert.True(Item(part).isDeleted);
                // A fresh GET of the surface's own page shows the removal holds there too.
                browser.Get("/pages/alltypes");
                Assert.DoesNotContain(code, browser.Text);
            }
            finally
            {
                // The finally block then deletes both rows outright.
                Remove(part);
                Remove(id);
            }
        }
    }
}
