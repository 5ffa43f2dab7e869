/*
 * Tests bulk update, notes, attachments, images and user links on the case-files surface, both in
 * its own page and in the grid control. Each test signs in, posts the same postbacks a user would,
 * and then checks the stored rows through xData or the served files over HTTP. Uploads are built
 * in memory: Png draws a solid image of a given size and Text gives a small text file, both shaped
 * as the tuples that Browser.Post takes as files. Tests that create records find them by a random
 * title and delete them in a finally block, so that seeded rows keep their ids and later runs find
 * the same data.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using framework_business;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Bulk update, notes, attachments, images and user links on the seeded surface "casefiles"
    /// (surface 60: /pages/casefiles in its own control, /pages/casefilesgrid in the grid control).
    /// </summary>
    public class CaseFilesTests
    {
        /// <summary>
        /// Random numbers make each run's notes, titles and values unique, so asserts find this
        /// run's rows and not leftovers.
        /// </summary>
        private static readonly Random random = new Random();

        #region Helpers

        /// <summary>
        /// Returns the form field name, file name, content type and bytes of a PNG of the given
        /// width and height. The images tests use the width as the size to check.
        /// </summary>
        private static (string Name, string FileName, string ContentType, byte[] Content) Png(string input, string fileName, int width, int height)
        {
            using (Bitmap bitmap = new Bitmap(width, height))
            using (MemoryStream stream = new MemoryStream())
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    // Filling the bitmap gives the PNG real pixels. The colour does not matter to
                    // any check.
                    g.Clear(Color.SteelBlue);
                }
                // The stream is read with ToArray while it is still open, inside the using blocks.
                bitmap.Save(stream, ImageFormat.Png);
                return (input, fileName, "image/png", stream.ToArray());
            }
        }

        /// <summary>
        /// Every text upload has the same short UTF-8 content. Only the file name tells them apart.
        /// </summary>
        private static (string Name, string FileName, string ContentType, byte[] Content) Text(string input, string fileName)
        {
            return (input, fileName, "text/plain", Encoding.UTF8.GetBytes("minutes of the meeting"));
        }

        /// <summary>The postback name of the link matching <paramref name="id"/> in the table row that shows <paramref name="rowText"/>.</summary>
        private static string RowLink(Browser browser, string id, string rowText)
        {
            // Same row scan as in the other test classes: one piece per "<tr", and the first row
            // holding both the text and the postback link wins.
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

        /// <summary>
        /// Gives the posted name of the bulk-update checkbox in the row that shows the text, so a
        /// test can tick exactly that row. It throws if no such row exists.
        /// </summary>
        private static string RowCheckBox(Browser browser, string rowText)
        {
            foreach (string row in Regex.Split(browser.Html, "<tr[ >]"))
            {
                // The name must end with chkBulkUpdate, so the header's select-all box
                // (chkBulkUpdateAll) is never taken for a row box.
                Match box = Regex.Match(row, "name=\"([^\"]*chkBulkUpdate)\"");
                if (row.Contains(rowText) && box.Success)
                {
                    return box.Groups[1].Value;
                }
            }
            throw new InvalidOperationException("no row " + rowText);
        }

        private static oSurfaceFieldData Value(int itemId, int fieldId)
        {
            return xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceItemId,surfaceFieldID", itemId + "," + fieldId, "recId").Cast<oSurfaceFieldData>().First();
        }

        /// <summary>The width of a PNG the site serves, read from its header.</summary>
        private static int ServedPngWidth(string path)
        {
            using (HttpClient client = new HttpClient())
            {
                // The file is fetched without the signed-in browser, so this also shows that the
                // upload is served at that path. The call blocks on .Result.
                byte[] png = client.GetByteArrayAsync(Browser.Site + path).Result;
                // In a PNG the IHDR width is a big-endian 32-bit number at bytes 16 to 19. Bytes
                // 00 00 03 20, for example, give 800.
                return (png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19];
            }
        }

        /// <summary>Removes a record a test created, with its values and notes.</summary>
        private static void Remove(int itemId)
        {
            foreach (oSurfaceFieldData d in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceItemId", itemId.ToString(), ""))
            {
                xData.DeleteTyped("recId", d.recId.ToString(), typeof(oSurfaceFieldData));
            }
            // Notes for surface items are stored under module 10 with the item's id as their
            // entity.
            foreach (oNote n in xData.GetTypedByCriteriaSpecific("recId", typeof(oNote), "moduleId,entityId", "10," + itemId, ""))
            {
                xData.DeleteTyped("recId", n.recId.ToString(), typeof(oNote));
            }
            xData.DeleteTyped("recId", itemId.ToString(), typeof(oSurfaceItem));
        }

        /// <summary>
        /// Single throws unless exactly one stored value of field 602 holds the title. This is why
        /// tests build titles with random numbers.
        /// </summary>
        private static int ItemWithTitle(string title)
        {
            return xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceFieldID,surfaceFieldValueChar", "602," + title, "").Cast<oSurfaceFieldData>().Single().surfaceItemId;
        }

        #endregion

        [Fact]
        public void BulkUpdateWritesTheValuesToTickedRowsWithAnEditedNote()
        {
            // Starting one second early lets the note check pass even when the stored time is
            // rounded down to the second.
            DateTime start = DateTime.Now.AddSeconds(-1);
            int score = random.Next(100, 10000);
            Browser browser = new Browser().SignIn("Ann Admin");
            browser.Get("/pages/casefiles");

            // Saving with no row ticked must be refused with a message.
            browser.Post("btnSaveBulkUpdate");
            Assert.Contains("No items have been selected.", browser.Text);

            // Two rows are ticked and three bulk fields are filled in one post. 601 is posted as
            // the lookup id for Stage.
            browser.Post("btnSaveBulkUpdate", new Dictionary<string, string>
            {
                { RowCheckBox(browser, "Bulk case one"), "on" },
                { RowCheckBox(browser, "Bulk case two"), "on" },
                { browser.Name("bulk_Score"), score.ToString() },
                { browser.Name("bulk_Stage"), "601" },
                { browser.Name("bulk_Remarks"), "bulk " + score }
            });
            Assert.Contains("All selected items have been updated successfully.", browser.Text);
            // Items 600 and 601 are the two ticked rows. Each must hold the posted values and
            // carry a note about the edit filed under CaseNotes.
            foreach (int item in new[] { 600, 601 })
            {
                Assert.Equal(score, Value(item, 603).surfaceFieldValueNum);
                Assert.Equal(601, Value(item, 605).surfaceFieldLookupID);
                Assert.Equal("bulk " + score, Value(item, 606).surfaceFieldValueChar);
                Assert.Contains(xData.GetTypedByCriteriaSpecific("recId", typeof(oNote), "moduleId,entityId", "10," + item, "").Cast<oNote>(),
                    n => n.title == "Surface Item Details Edited" && n.fieldName == "CaseNotes" && n.dateSaved >= start);
            }

            // Left as the reopened modal shows it, Remarks is stored blank.
            browser.Post("btnBulkUpdate");
            // Only one row is ticked this time, and the bulk fields are left as the reopened modal
            // shows them.
            browser.Post("btnSaveBulkUpdate", new Dictionary<string, string> { { RowCheckBox(browser, "Bulk case one"), "on" } });
            Assert.Equal("", Value(600, 606).surfaceFieldValueChar);
        }

        [Fact]
        public void GridBulkUpdateTicksEveryRow()
        {
            // Dividing by 4 gives values with up to two decimals, such as 1234 / 4 = 308.5, which
            // the decimal field keeps exactly.
            decimal fee = random.Next(100, 10000) / 4m;
            Browser browser = new Browser().SignIn("Ann Admin");
            browser.Get("/pages/casefilesgrid");

            // Posting the select-all box as ticked must tick every row checkbox when the page
            // comes back.
            browser.Post("chkBulkUpdateAll", new Dictionary<string, string> { { browser.Name("chkBulkUpdateAll"), "on" } });
            // Each row input whose name ends in chkBulkUpdate must carry "checked". The closing
            // quote in the pattern leaves out the select-all box.
            Assert.DoesNotContain(Regex.Matches(browser.Html, "<input[^>]*chkBulkUpdate\"[^>]*>").Cast<Match>(), m => !m.Value.Contains("checked"));

            // The invariant format posts "308.5" and not "308,5", whatever the test machine's
            // culture.
            browser.Post("btnSaveBulkUpdate", new Dictionary<string, string> { { browser.Name("bulk_Fee"), fee.ToString(CultureInfo.InvariantCulture) } });
            Assert.Contains("All selected items have been updated successfully.", browser.Text);
            // Item 605 is not ticked by hand, but it gets the fee because select-all ticked it.
            Assert.Equal(fee, Value(600, 604).surfaceFieldValueDecimal);
            Assert.Equal(fee, Value(605, 604).surfaceFieldValueDecimal);
            // Remarks was left blank in the modal, so the save stores it blank on item 600 as
            // well.
            Assert.Equal("", Value(600, 606).surfaceFieldValueChar);
        }

        [Fact]
        public void NoteWithFilesShowsNewestFirstAndInTheNotesModal()
        {
            string text = "Called the client " + random.Next();
            Browser browser = new Browser().SignIn("Ann Admin");
            browser.Get("/pages/casefiles");
            // The record is opened for edit before its notes modal is opened.
            browser.Post(RowLink(browser, "lnkEdit", "Notes and files case"));

            browser.Post("CaseNotes");
            // One note is posted with two files in the same request: an image and a text file.
            browser.Post("btnSaveNote", new Dictionary<string, string> { { browser.Name("radNewNote"), "<p>" + text + "</p>" } },
                files: new[] { Png(browser.Name("radUploadNotes"), "call-photo.png", 60, 40), Text(browser.Name("radUploadNotes"), "call-minutes.txt") });

            string notes = browser.Text;
            // The new note must appear before the seeded first note, which shows that notes are
            // listed newest first.
            Assert.True(notes.IndexOf(text) >= 0 && notes.IndexOf(text) < notes.IndexOf("The first note on this case."));
            Assert.Contains("call-photo", notes);
            Assert.Contains("call-minutes", notes);
            // The note is found by its HTML caption under entity 602, and Single checks that it
            // was stored once.
            oNote note = xData.GetTypedByCriteriaSpecific("recId", typeof(oNote), "entityId,caption", "602,<p>" + text + "</p>", "").Cast<oNote>().Single();
            Assert.Equal("CaseNotes", note.fieldName);
            // Attachments of a note are filed under module 11 with the note's id as entity. Both
            // uploads must be there.
            Assert.Equal(2, xData.GetTypedByCriteriaSpecific("recId", typeof(oAttachment), "moduleId,entityId", "11," + note.recId, "").Count);

            browser.Get("/pages/casefilesgrid");
            // lnkNote_ is the grid's note link for that row. The notes modal it opens must show
            // the new note.
            browser.Post(RowLink(browser, "lnkNote_", "Notes and files case"));
            Assert.Contains(text, browser.Text);

            // After a note cancelled with its files, the next note is saved as a note of its own.
            browser.Get("/pages/casefiles");
            browser.Post(RowLink(browser, "lnkEdit", "Notes and files case"));
            browser.Post("CaseNotes");
            // A file is uploaded with the cancel post, so a draft with a file is left behind.
            browser.Post("btnCancelNote", files: new[] { Text(browser.Name("radUploadNotes"), "draft.txt") });
            browser.Post("CaseNotes");
            string next = "Called back " + random.Next();
            browser.Post("btnSaveNote", new Dictionary<string, string> { { browser.Name("radNewNote"), "<p>" + next + "</p>" } });
            // Single fails if the new note was stored twice or merged into the cancelled draft.
            Assert.Single(xData.GetTypedByCriteriaSpecific("recId", typeof(oNote), "entityId,caption", "602,<p>" + next + "</p>", ""));
        }

        [Fact]
        public void NoteOnANewRecordSavesTheRecordFirst()
        {
            string title = "New case " + random.Next();
            Browser browser = new Browser().SignIn("Ann Admin");
            browser.Get("/pages/casefiles");
            browser.Post("btnNew");
            // Opening notes on an unsaved record posts its title as well, so the record can be
            // saved under that title.
            browser.Post("CaseNotes", new Dictionary<string, string> { { browser.Name("CaseTitle"), title } });
            browser.Post("btnSaveNote", new Dictionary<string, string> { { browser.Name("radNewNote"), "<p>Opened the case</p>" } });

            // The record is found by its title. The finally below deletes it even if an assert
            // fails.
            int itemId = ItemWithTitle(title);
            try
            {
                Assert.Contains("Opened the case", browser.Text);
                // The note must be filed under module 10 for the new item, with the HTML caption
                // and field name given.
                Assert.Contains(xData.GetTypedByCriteriaSpecific("recId", typeof(oNote), "moduleId,entityId", "10," + itemId, "").Cast<oNote>(),
                    n => n.caption == "<p>Opened the case</p>" && n.fieldName == "CaseNotes");
            }
            finally
            {
                Remove(itemId);
            }
        }

        [Fact]
        public void AttachedImageGetsCopiesAndFilesAreListedWithIcons()
        {
            string name = "scan" + random.Next();
            Browser browser = new Browser().SignIn("Ann Admin");
            browser.Get("/pages/casefiles");
            browser.Post(RowLink(browser, "lnkEdit", "Notes and files case"));

            browser.Post("CaseFiles");
            // An image and a text file are uploaded with the post that closes the files modal.
            browser.Post("btnCloseFileModal", files: new[] { Png(browser.Name("radUpload"), name + ".png", 900, 600), Text(browser.Name("radUpload"), name + ".txt") });

            // The lazy match takes the attachment list up to its first closing div.
            Match list = Regex.Match(browser.Html, "id=\"[^\"]*CaseFilesfAttachments\">(.*?)</div>", RegexOptions.Singleline);
            // Each listed file must show an inline base64 PNG icon directly before its name, once
            // for the image and once for the text file.
            Assert.Equal(2, Regex.Matches(list.Groups[1].Value, "<img[^>]*src=\"data:image/png;base64,[^\"]+\"[^>]*/>" + name).Count);
            // typeId 1 picks out the image attachment among the two that share the display name.
            oAttachment image = xData.GetTypedByCriteriaSpecific("recId", typeof(oAttachment), "entityId,display,typeId", "602," + name + ",1", "").Cast<oAttachment>().Single();
            Assert.Equal("CaseFiles", image.fieldName);
            // The served copy and thumbnail are expected at 400 and 383 pixels wide, though the
            // upload was 900 wide.
            Assert.Equal(400, ServedPngWidth("/upload/surface/602/image/" + image.fileName));
            Assert.Equal(383, ServedPngWidth("/upload/surface/602/thumb/" + image.fileName));

            browser.Get("/pages/casefiles");
            // The grid's CaseFiles link opens the files modal for the record.
            browser.Post(RowLink(browser, "CaseFiles", "Notes and files case"));
            // The modal markup is cut from its id up to the "Add files" text, and the file names
            // are counted only in that part.
            string modal = browser.Html.Substring(browser.Html.IndexOf("id=\"modFilescasefiles\""));
            modal = modal.Substring(0, modal.IndexOf("Add files"));
            // The name must appear on its own between tags twice, once per file.
            Assert.Equal(2, Regex.Matches(modal, ">\\s*" + name + "\\s*<").Count);
        }

        [Fact]
        public void AFileUploadedFromTheGridControlShowsOnTheRecordsFilesField()
        {
            string name = "grid" + random.Next();
            Browser browser = new Browser().SignIn("Ann Admin");
            browser.Get("/pages/casefilesgrid");
            // The grid row's CaseFiles control opens the files modal for that record.
            browser.Post(RowLink(browser, "CaseFiles", "Notes and files case"));
            browser.Post("btnUploadFiles", files: new[] { Text(browser.Name("radFiles"), name + ".txt") });
            // The upload from the grid is filed under the record's CaseFiles field, so it shows on
            // the record's own form below.
            Assert.Equal("CaseFiles", xData.GetTypedByCriteriaSpecific("recId", typeof(oAttachment), "entityId,display", "602," + name, "").Cast<oAttachment>().Single().fieldName);

            browser.Get("/pages/casefiles");
            browser.Post(RowLink(browser, "lnkEdit", "Notes and files case"));
            Assert.Contains(name, Regex.Match(browser.Html, "id=\"[^\"]*CaseFilesfAttachments\">(.*?)</div>", RegexOptions.Singleline).Groups[1].Value);
        }

        [Fact]
        public void UploadedImagesAreKeptAtMost800WideInTheRecordsFolder()
        {
            Browser browser = new Browser().SignIn("Ann Admin");
            browser.Get("/pages/casefiles");
            browser.Post(RowLink(browser, "lnkEdit", "Image case"));
            // A 1000-pixel-wide photo is saved with the record.
            browser.Post("btnSave", files: new[] { Png(browser.Name("Photo"), "wide.png", 1000, 500) });
            string photo = Value(605, 609).surfaceFieldValueChar;
            // The stored path starts with the item's own folder, here 605.
            Assert.StartsWith("605/", photo);
            // The served image is kept 800 wide, while the 300-wide upload below keeps its size.
            Assert.Equal(800, ServedPngWidth("/upload/surface/" + photo));

            // The image modal from the grid's Image button.
            browser.Get("/pages/casefiles");
            browser.Post(RowLink(browser, "imgEditPicture", "Image case"));
            // The image modal's upload goes to field 610, not to the Photo field 609.
            browser.Post("btnUploadImage", files: new[] { Png(browser.Name("radImage"), "picture.png", 300, 200) });
            Assert.Contains("The image was saved.", browser.Text);
            Assert.Equal(300, ServedPngWidth("/upload/surface/" + Value(605, 610).surfaceFieldValueChar));

            // A new record's image moves into its folder on the first save.
            string title = "Photo case " + random.Next();
            browser.Post("btnNew");
            // On a new record the photo is posted together with the first save.
            browser.Post("btnSave", new Dictionary<string, string> { { browser.Name("CaseTitle"), title } }, files: new[] { Png(browser.Name("Photo"), "new.png", 120, 80) });
            int itemId = ItemWithTitle(title);
            try
            {
                string moved = Value(itemId, 609).surfaceFieldValueChar;
                // After that save the image must be under the new item's id, not in a temporary
                // place.
                Assert.StartsWith(itemId + "/", moved);
                Assert.Equal(120, ServedPngWidth("/upload/surface/" + moved));
            }
            finally
            {
                Remove(itemId);
            }
        }

        [Fact]
        public void GeneralUserSeesOnlyTheRecordsLinkedToThem()
        {
            Browser admin = new Browser().SignIn("Ann Admin");
            admin.Get("/pages/casefiles");
            admin.Post(RowLink(admin, "lnkUserLink", "Case for Gary"));
            // The record is linked to user value 2 through the user-link modal.
            admin.Post("btnSaveUserLink", new Dictionary<string, string> { { admin.Name("ddUser"), "2" } });
            Assert.Contains("The link was saved.", admin.Text);

            // A second session for the general user checks what that user's grid lists.
            Browser gary = new Browser().SignIn("Gary General");
            gary.Get("/pages/casefilesgrid");
            Assert.Contains("Case for Gary", gary.Text);
            // A record with no link to this user must not be listed.
            Assert.DoesNotContain("Case for nobody", gary.Text);
        }
    }
}
