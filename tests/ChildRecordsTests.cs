/*
 * Tests child records kept inside a parent record on the family surface: child grids edited in a
 * modal, edited a row at a time, or edited as a whole grid. OpenFamily signs in, searches for a
 * seeded family and opens it for edit. Each test then posts the postbacks a user would. Controls
 * are found by scraping table rows: Row picks the first row that holds a text, and RowLink and
 * RowInput pull control names from it. RowText and Between turn markup into the text a user reads.
 * Stored results are checked by field id with Value, and new items are found with ItemWith. Tests
 * that reuse seeded rows put them back in their seeded state first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using framework_business;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Child records inside a record, on the seeded surface "family" (surface 50, /pages/family; in the
    /// grid control /pages/familygrid): child grids of members (edited in the child modal; a member
    /// holds phones), of the latest two members, of pets (a row edited in place) and of chores (the
    /// whole grid edited). Each test works on its own seeded family.
    /// </summary>
    public class ChildRecordsTests
    {
        /// <summary>
        /// Field ids of the family surface's fields and of its member, pet and chore children. The
        /// asserts read stored values through these ids.
        /// </summary>
        private const int NameField = 502, MemberName = 512, MemberAge = 513, MemberParent = 514, PetLegs = 533, ChoreName = 542, ChoreHours = 543, ChoreParent = 544;

        #region Helpers

        private static Browser OpenFamily(string family)
        {
            // A search comes first because families added by other tests can push the seeded
            // family off the first grid page.
            Browser browser = new Browser().SignIn("Ann Admin");
            Search(browser, "/pages/family", family);
            browser.Post(RowLink(browser, family, "lnkEdit"));
            return browser;
        }

        // Families the tests add push the seeded ones off the first page.
        private static void Search(Browser browser, string canvas, string family)
        {
            browser.Get(canvas);
            // The control names use the surface50 prefix of the family surface's control, so this
            // works on both the form page and the grid page.
            browser.Post("surface50$btnSearch", new Dictionary<string, string> { { "surface50$txbSearchSurface", family } });
        }

        /// <summary>The postback name of the control matching <paramref name="id"/> in the first table row showing <paramref name="rowText"/>.</summary>
        private static string RowLink(Browser browser, string rowText, string id)
        {
            // Requiring a "$" before the id means it must be the last part of the control's full
            // name. "lnkEdit" then matches "...$lnkEdit" only. Arguments come in the order row
            // text, then id.
            Match link = Regex.Match(Row(browser, rowText), "__doPostBack\\(&#39;([^&]*\\$" + Regex.Escape(id) + ")&#39;");
            // An Assert is used in place of a throw, so a missing control shows up as a test
            // failure with this message.
            Assert.True(link.Success, "no " + id + " in the row of " + rowText);
            return link.Groups[1].Value;
        }

        private static string RowInput(Browser browser, string rowText, string id)
        {
            // Gives the posted name of the input in the row whose name ends in "$" plus the id.
            // Tests use it as a key for the value they post.
            Match input = Regex.Match(Row(browser, rowText), "name=\"([^\"]*\\$" + Regex.Escape(id) + ")\"");
            Assert.True(input.Success, "no " + id + " in the row of " + rowText);
            return input.Groups[1].Value;
        }

        private static string Row(Browser browser, string rowText)
        {
            // Skip(1) drops the markup before the first row. The empty string returned when no row
            // matches makes the callers' regex fail with their own message.
            return Regex.Split(browser.Html, "<tr[ >]").Skip(1).FirstOrDefault(r => r.Contains(rowText)) ?? "";
        }

        /// <summary>The text a user reads in the row showing <paramref name="rowText"/>, hidden inputs and labels left out.</summary>
        private static string RowText(Browser browser, string rowText)
        {
            // Removes each element whose class includes noShow, together with its text up to the
            // next tag, so hidden values and labels do not show up in the row text.
            string row = Regex.Replace(Row(browser, rowText), "<[^>]*class=\"[^\"]*noShow[^\"]*\"[^>]*>[^<]*<", "<");
            // Tags become spaces and runs of whitespace collapse. "<td>Rex</td><td>3</td>" becomes
            // " Rex 3 ", which is why asserts put spaces around the words.
            return Regex.Replace(Regex.Replace(row, "<[^>]+>", " "), "\\s+", " ");
        }

        /// <summary>The page text between two headings, e.g. one child grid.</summary>
        private static string Between(Browser browser, string from, string to)
        {
            string text = browser.Text;
            int start = text.IndexOf(from, StringComparison.Ordinal);
            Assert.True(start >= 0, "no " + from);
            // The end heading is searched only after the start. If it is missing, the slice runs
            // to the end of the page.
            int end = text.IndexOf(to, start, StringComparison.Ordinal);
            return text.Substring(start, (end < 0 ? text.Length : end) - start);
        }

        private static oSurfaceFieldData Value(int itemId, int fieldId)
        {
            return xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceItemId,surfaceFieldID", itemId + "," + fieldId, "recId").Cast<oSurfaceFieldData>().First();
        }

        /// <summary>The newest item of the surface whose field holds the text.</summary>
        private static int ItemWith(int fieldId, string text)
        {
            // Values are ordered by recId and Last is taken, so the newest item whose field holds
            // the text wins when several runs stored the same text.
            return xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceFieldID,surfaceFieldValueChar", fieldId + "," + text, "recId").Cast<oSurfaceFieldData>().Last().surfaceItemId;
        }

        private static string Unique(string text)
        {
            // Six hex characters of a new GUID keep names from different runs apart.
            return text + " " + Guid.NewGuid().ToString("N").Substring(0, 6);
        }

        #endregion

        [Fact]
        public void ChildGridListsTheParentsChildrenWithTotalsInFormAndView()
        {
            // The form shows the members grid, then the latest-two grid, then pets. Between cuts
            // the page at those headings.
            Browser browser = OpenFamily("Listing family");
            string members = Between(browser, "Members", "Latest two members");
            Assert.Contains("Oldest Ora", members);
            Assert.Contains("Youngest Yusuf", members);
            Assert.Contains("Total 115.00", members);
            // A member marked deleted must not be listed in the grid or counted in the total.
            Assert.DoesNotContain("Removed Rudi", members);
            // The controlled field shows the last two only, newest first.
            string latest = Between(browser, "Latest two members", "Pets");
            Assert.Contains("Youngest Yusuf", latest);
            Assert.DoesNotContain("Oldest Ora", latest);
            Assert.Contains("Total 45.00", latest);

            Search(browser, "/pages/familygrid", "Listing family");
            // The grid page's view link must open the record in view mode, with its children still
            // listed.
            browser.Post(RowLink(browser, "Listing family", "lnkView"));
            Assert.Contains("mode=view", browser.Url.Query);
            Assert.Contains("Middle Mpho", Between(browser, "Members", "Latest two members"));
        }

        [Fact]
        public void AddChildSavesTheNewParentFirstAndTheChildShowsInItsGrid()
        {
            string family = Unique("Added family"), child = Unique("Added child");
            Browser browser = new Browser().SignIn("Ann Admin");
            browser.Get("/pages/family");
            browser.Post("surface50$btnNew");
            // Adding a child to an unsaved family posts the family name too, so the family is
            // saved first and the child modal opens.
            browser.Post("btnNewChild_51_Members", new Dictionary<string, string> { { "surface50$FamilyName", family } });
            Assert.Contains("$('#modChildApp').modal();", browser.Html);
            // The family already exists here, before the child is saved.
            int familyId = ItemWith(NameField, family);

            // The new child is posted under the prefix familymember0 and must store the family's
            // id as its parent.
            browser.Post("familymember0$btnSaveBack", new Dictionary<string, string> { { "familymember0$MemberName", child }, { "familymember0$MemberAge", "4" } });
            Assert.Equal(familyId, Value(ItemWith(MemberName, child), MemberParent).surfaceFieldValueNum);
            // The browser posts back as the script asks; the parent's grid then shows the child.
            Assert.Contains("forcePostBack('familymember0_pnlSurfaceForm')", browser.Html);
            // The page script asks for a postback, so the test posts the panel that script names,
            // to bring back the updated grid.
            browser.Post("familymember0$pnlSurfaceForm");
            Assert.Contains(child, Between(browser, "Members", "Latest two members"));
        }

        [Fact]
        public void ChildIsViewedEditedAndClonedInTheModal()
        {
            Browser browser = OpenFamily("Modal family");
            browser.Post(RowLink(browser, "Modal Mandla", "lnkView"));
            Assert.Contains("$('#modChildApp').modal();", browser.Html);
            // The modal's view shows the member's stored age in its text.
            Assert.Contains("Name Modal Mandla Age " + Value(521, MemberAge).surfaceFieldValueNum, browser.Text);

            int age = new Random().Next(20, 90);
            browser.Post(RowLink(browser, "Modal Mandla", "lnkEdit"));
            // Once opened, the child form is prefixed with the member's id, 521, and its Save
            // stores the new age on that same item.
            browser.Post("familymember521$btnSave", new Dictionary<string, string> { { "familymember521$MemberAge", age.ToString() } });
            Assert.Equal(age, Value(521, MemberAge).surfaceFieldValueNum);

            string copy = Unique("Modal copy");
            browser.Post(RowLink(browser, "Modal Mandla", "lnkClone"));
            // A clone is saved through the same prefixed form, but with a new name.
            browser.Post("familymember521$btnSave", new Dictionary<string, string> { { "familymember521$MemberName", copy } });
            int copyId = ItemWith(MemberName, copy);
            // The clone is a new item that keeps the age and the parent 520. The original keeps
            // its name.
            Assert.NotEqual(521, copyId);
            Assert.Equal(age, Value(copyId, MemberAge).surfaceFieldValueNum);
            Assert.Equal(520, Value(copyId, MemberParent).surfaceFieldValueNum);
            Assert.Equal("Modal Mandla", Value(521, MemberName).surfaceFieldValueChar);
        }

        [Fact]
        public void ChildRowAndChildGridAreEditedInPlaceSavedAndCancelled()
        {
            Browser browser = OpenFamily("Inline family");
            // No pet row opens by itself; the chores grid is open as soon as it shows.
            Assert.Contains(" View Edit Remove ", RowText(browser, "Inline Bingo"));
            // These rows show view, edit and remove links, while the chore row already shows save
            // and cancel because the whole grid is open.
            Assert.Contains(" View Edit Remove ", RowText(browser, "Inline Kitty"));
            Assert.Contains(" Save Cancel ", RowText(browser, "Inline Sweep"));
            browser.Post(RowLink(browser, "Inline Bingo", "lnkEdit"));
            // The row's input name is read after lnkEdit, because the input only exists once the
            // row is open.
            browser.Post(RowLink(browser, "Inline Bingo", "lnkSaveRow"), new Dictionary<string, string> { { RowInput(browser, "Inline Bingo", "PetLegs"), "3" } });
            Assert.Equal(3, Value(531, PetLegs).surfaceFieldValueNum);
            browser.Post(RowLink(browser, "Inline Bingo", "lnkEdit"));
            // Cancel throws away the 9 that was typed. Both the row and the stored value keep 3.
            browser.Post(RowLink(browser, "Inline Bingo", "lnkCancel"), new Dictionary<string, string> { { RowInput(browser, "Inline Bingo", "PetLegs"), "9" } });
            Assert.Contains("Inline Bingo 3 ", RowText(browser, "Inline Bingo"));
            Assert.Equal(3, Value(531, PetLegs).surfaceFieldValueNum);

            // Grid edit: every row is open when the form shows the grid, and one Save stores them all.
            browser.Post(RowLink(browser, "Inline Sweep", "lnkSaveRow"), new Dictionary<string, string>
            {
                { RowInput(browser, "Inline Sweep", "ChoreHours"), "1.25" },
                { RowInput(browser, "Inline Cook", "ChoreHours"), "2.75" }
            });
            Assert.Equal(1.25m, Value(533, ChoreHours).surfaceFieldValueDecimal);
            Assert.Equal(2.75m, Value(534, ChoreHours).surfaceFieldValueDecimal);
            // Saving in place keeps the chore's link to its parent family 530.
            Assert.Equal(530, Value(534, ChoreParent).surfaceFieldValueNum);
            browser.Post(RowLink(browser, "Inline Cook", "lnkCancel"), new Dictionary<string, string> { { RowInput(browser, "Inline Cook", "ChoreHours"), "8" } });
            // The cancelled row shows the stored hours again, as 2.75 or padded to 2.7500, and not
            // the 8 that was posted.
            Assert.Matches("value=\"2.75(00)?\"[^>]*name=\"[^\"]*ChoreHours\"", Row(browser, "Inline Cook"));
            Assert.Equal(2.75m, Value(534, ChoreHours).surfaceFieldValueDecimal);
        }

        [Fact]
        public void GridControlRowIsEditedInPlaceSavedAndCancelled()
        {
            Browser browser = new Browser().SignIn("Ann Admin");
            browser.Get("/pages/familypetsgrid");
            // The pets grid page has its own control prefix, surface53.
            browser.Post("surface53$btnSearch", new Dictionary<string, string> { { "surface53$txbSearchSurface", "Grid Goldie" } });
            int legs = new Random().Next(1, 9);
            browser.Post(RowLink(browser, "Grid Goldie", "lnkEdit"));
            // Notes with markup characters are posted to check that they are kept as plain text.
            browser.Post(RowLink(browser, "Grid Goldie", "lnkSaveRow"), new Dictionary<string, string> { { RowInput(browser, "Grid Goldie", "PetLegs"), legs.ToString() }, { RowInput(browser, "Grid Goldie", "PetNotes"), "Likes <fish> & chips" } });
            Assert.Equal(legs, Value(535, PetLegs).surfaceFieldValueNum);
            Assert.Contains("Grid Goldie " + legs + " ", RowText(browser, "Grid Goldie"));

            browser.Post(RowLink(browser, "Grid Goldie", "lnkEdit"));
            // Cancelling after 40 was typed keeps the saved number of legs.
            browser.Post(RowLink(browser, "Grid Goldie", "lnkCancel"), new Dictionary<string, string> { { RowInput(browser, "Grid Goldie", "PetLegs"), "40" } });
            Assert.Contains("Grid Goldie " + legs + " ", RowText(browser, "Grid Goldie"));
            Assert.Equal(legs, Value(535, PetLegs).surfaceFieldValueNum);
            // The notes read as they were typed, not as markup.
            Assert.Contains(" Likes <fish> & chips ", WebUtility.HtmlDecode(RowText(browser, "Grid Goldie")));
        }

        [Fact]
        public void RemovedChildIsMarkedDeletedAndLeavesTheGrid()
        {
            // A run before this one removed Rudi; the seeded state is put back first.
            oSurfaceItem rudi = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", "541", "").Cast<oSurfaceItem>().First();
            // Clearing isDeleted on item 541 lets the remove below run again on every run.
            rudi.isDeleted = false;
            xData.UpdateTyped("recId", "541", typeof(oSurfaceItem), rudi);
            Browser browser = OpenFamily("Removal family");
            browser.Post(RowLink(browser, "Removed Rudi", "lnkRemove"));
            // The remove is a soft delete: the item stays in the table with isDeleted set, and
            // only leaves the grid.
            Assert.Contains("the selected item was deleted successfully.", browser.Text);
            Assert.DoesNotContain("Removed Rudi", Between(browser, "Members", "Latest two members"));
            Assert.True(xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", "541", "").Cast<oSurfaceItem>().First().isDeleted);
        }

        [Fact]
        public void ParentSaveStoresTheOpenWholeGridChildsChangedValueAndKeepsItsOtherRows()
        {
            Browser browser = OpenFamily("Saving family");
            // The current hours are read first, so a save with no changes can be shown to keep
            // them.
            decimal hours = Value(551, ChoreHours).surfaceFieldValueDecimal;
            browser.Post("surface50$btnSave");
            Assert.Equal(hours, Value(551, ChoreHours).surfaceFieldValueDecimal);
            // The chores grid is open again after the save, so its rows can be changed at once.
            browser.Post("surface50$btnSave", new Dictionary<string, string> { { RowInput(browser, "Saved Shopping", "ChoreHours"), (hours + 1).ToString() } });
            Assert.Equal(hours + 1, Value(551, ChoreHours).surfaceFieldValueDecimal);
            // The other chore keeps its 2.5 hours, its name and its parent 550, even though its
            // inputs were not posted.
            Assert.Equal(550, Value(551, ChoreParent).surfaceFieldValueNum);
            Assert.Equal(2.5m, Value(552, ChoreHours).surfaceFieldValueDecimal);
            Assert.Equal("Saved Laundry", Value(552, ChoreName).surfaceFieldValueChar);
            Assert.Equal(550, Value(552, ChoreParent).surfaceFieldValueNum);
        }

        [Fact]
        public void ChildSavedWhileTheParentIsNewCreatesTheParent()
        {
            // The child stays open while the parent turns to a new, unsaved record: the child's
            // save creates the parent item and the parent's form is saved into it.
            Browser browser = OpenFamily("Saving family");
            string family = Unique("Bubbled family"), child = Unique("Bubbled child");
            // The child form is opened on the existing family before the parent form is switched
            // to a new, blank record.
            browser.Post("btnNewChild_51_Members");
            browser.Post("surface50$btnNew");
            // The new family name is posted with the child's save.
            browser.Post("familymember0$btnSave", new Dictionary<string, string> { { "familymember0$MemberName", child }, { "surface50$FamilyName", family } });
            int familyId = ItemWith(NameField, family);
            Assert.Equal(familyId, Value(ItemWith(MemberName, child), MemberParent).surfaceFieldValueNum);
            // Surface id 50 shows that the item created for the parent is a family record.
            Assert.Equal(50, xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", familyId.ToString(), "").Cast<oSurfaceItem>().First().surfaceId);
        }

        /// <summary>
        /// Matches the member's name input with value and name in either order. The member-561
        /// prefix proves that the child form is still open on that member.
        /// </summary>
        private const string OpenChildName = "value=\"Open Olwethu\"[^>]*name=\"familymember561\\$MemberName\"|name=\"familymember561\\$MemberName\"[^>]*value=\"Open Olwethu\"";

        [Fact]
        public void OpenChildStaysOpenAcrossPostbacksAndReopensAfterTheDesignerRedirect()
        {
            Browser browser = OpenFamily("Open family");
            browser.Post(RowLink(browser, "Open Olwethu", "lnkEdit"));
            // A refresh postback of the parent must not close the open child form.
            browser.Post("surface50$lnkRefresh");
            Assert.Matches(OpenChildName, browser.Html);

            // Closing the field sends a redirect back to /pages/family, which reopens the modal
            // with the same child.
            browser.Post("familymember561$btnCloseField");
            Assert.Equal("/pages/family", browser.Url.AbsolutePath);
            Assert.Contains("$('#modChildApp').modal();", browser.Html);
            Assert.Matches(OpenChildName, browser.Html);
        }
    }
}
