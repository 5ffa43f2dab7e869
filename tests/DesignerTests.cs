/*
 * Drives the surface field designer through the Browser helper as a signed-in designer account.
 * Tests post the same controls a person would click, then check both the returned page and the
 * oSurfaceField rows read back through xData. Each test opens its own seeded page with Designer,
 * which switches the inline layout on so the per-field edit, add and delete links exist. Each post
 * acts on the page the previous one returned, so the order of posts within a test matters. Stored
 * names join the tab, group and display with underscores: an ungrouped field becomes "_None_" plus
 * its display, and a group becomes "_Tab…_Group…".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using framework_business;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The field designer as Ann Admin uses it, each test on its own bare seeded surface (71-76, at
    /// /pages/designer…). Fields are named after the run, so a run never meets an earlier run's fields.
    /// </summary>
    public class DesignerTests
    {
        /// <summary>
        /// Ticks divided by 10000 gives milliseconds, and the modulo keeps the last eight digits,
        /// so a count ending in 12345678 gives "12345678"; xUnit builds a new instance per test, so
        /// each test computes its own value.
        /// </summary>
        private readonly string run = (DateTime.Now.Ticks / 10000 % 100000000).ToString();

        #region Helpers

        /// <summary>Signs in as the designer and switches the inline layout on.</summary>
        private static Browser Designer(string canvas)
        {
            // Signs in under the designer account, since the layout toggle and the field modal are
            // used as that user.
            Browser browser = new Browser().SignIn("Ann Admin");
            browser.Get("/pages/" + canvas);
            // Layout mode must be on before any lnkInEd, lnkInAd or lnkInDel link is posted,
            // because those links only render in that mode.
            Toggle(browser, true);
            return browser;
        }

        private static void Toggle(Browser browser, bool on)
        {
            // An empty value posts the box unticked.
            browser.Post("chkToggleLayout", new Dictionary<string, string> { { browser.Name("chkToggleLayout"), on ? "on" : "" } });
        }

        /// <summary>Opens the field modal with <paramref name="opener"/>, picks the type and saves the field as active.</summary>
        private static void SaveField(Browser browser, string opener, int typeId, string display, Dictionary<string, string> values = null)
        {
            browser.Post(opener);
            // A typeId of 0 keeps the type the modal already chose; for a group's add link that is
            // a text field.
            if (typeId > 0)
            {
                // The type is posted alone first so the modal redraws with that type's inputs
                // before the save posts them.
                browser.Post("ddFieldTypes", new Dictionary<string, string> { { browser.Name("ddFieldTypes"), typeId.ToString() } });
            }
            // Display and active are always sent; entries in values are written after them, so a
            // caller may override these two as well.
            Dictionary<string, string> form = new Dictionary<string, string> { { browser.Name("txtDisplay"), display }, { browser.Name("chkActiveField"), "on" } };
            foreach (KeyValuePair<string, string> v in values ?? new Dictionary<string, string>())
            {
                // Callers give short control ids, which browser.Name maps to the full posted
                // names.
                form[browser.Name(v.Key)] = v.Value;
            }
            browser.Post("btnSaveSurfaceField", form);
        }

        /// <summary>The value of the option showing <paramref name="text"/>.</summary>
        private static string OptionValue(Browser browser, string select, string text)
        {
            // Key is the option's value and Value its shown text; First throws when no option
            // shows that text, which fails the test.
            return browser.Options(select).First(o => o.Value == text).Key;
        }

        private static oSurfaceField Field(int surfaceId, string name)
        {
            // FirstOrDefault yields null when no field has that name, which the removal and
            // refusal checks rely on.
            return xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "surfaceId,surfaceFieldName", surfaceId + "," + name).Cast<oSurfaceField>().FirstOrDefault();
        }

        #endregion

        [Fact]
        public void InlineLayoutShowsAndHidesTheDesignerButtons()
        {
            Browser browser = Designer("designertoggle");
            // The New field button is one of the designer controls shown only in layout mode.
            Assert.Contains("New field", browser.Html);

            // The save returns to the form in layout mode with the new tab on it.
            SaveField(browser, "btnNewField", (int)pNums.FieldType.Tab, "Tab" + run);
            // A tab's edit link is lnkInEd followed by its stored name, which for a tab is just
            // its display.
            Assert.Contains("lnkInEdTab" + run, browser.Html);

            Toggle(browser, false);
            // With layout off the tab still renders, but its edit link and the New field button
            // are gone.
            Assert.Contains("Tab" + run, browser.Text);
            Assert.DoesNotContain("lnkInEdTab" + run, browser.Html);
            Assert.DoesNotContain("New field", browser.Html);

            Toggle(browser, true);
            // Switching back on restores the links without a reload.
            Assert.Contains("lnkInEdTab" + run, browser.Html);
        }

        [Fact]
        public void FieldModalSavesNewGroupedAndEditedFieldsAndRefusesBadOnes()
        {
            // The seeded surface behind designerfields, used for every Field lookup in this test.
            const int surfaceId = 72;
            Browser browser = Designer("designerfields");
            SaveField(browser, "btnNewField", (int)pNums.FieldType.Tab, "Tab" + run);
            // A group's parent list offers the tabs.
            browser.Post("btnNewField");
            // The type is set to FieldPanel first so the save offers the parent list.
            browser.Post("ddFieldTypes", new Dictionary<string, string> { { browser.Name("ddFieldTypes"), ((int)pNums.FieldType.FieldPanel).ToString() } });
            browser.Post("btnSaveSurfaceField", new Dictionary<string, string>
            {
                { browser.Name("txtDisplay"), "Group" + run },
                { browser.Name("chkActiveField"), "on" },
                { browser.Name("ddParentFields"), OptionValue(browser, "ddParentFields", "Tab" + run) }
            });
            // With run "12345678" the group is stored as "_Tab12345678_Group12345678", and its add
            // link is lnkInAd followed by that name.
            string group = "_Tab" + run + "_Group" + run;
            Assert.Contains("lnkInAd" + group, browser.Html);

            // A new field in the group is a text field, whose modal asks for a placeholder, not a picklist.
            browser.Post("lnkInAd" + group);
            // Opening the group's add link shows the text-type modal: a placeholder box and no
            // lookup category list.
            Assert.Contains("txtPlaceholder", browser.Html);
            Assert.DoesNotContain("ddLookupCategory", browser.Html);
            SaveField(browser, "lnkInAd" + group, 0, "Name", new Dictionary<string, string> { { "txtPlaceholder", "Your name" }, { "txtLength", "30" } });
            // A field in a group drops the leading underscore: "Tab12345678_Group12345678_Name".
            string name = "Tab" + run + "_Group" + run + "_Name";
            oSurfaceField saved = Field(surfaceId, name);
            // The new field's parentId is the group's recId.
            Assert.Equal(Field(surfaceId, group).recId, saved.parentId);
            Assert.Equal((int)pNums.FieldType.Text, saved.surfaceFieldTypeId);
            // The rendered input must show maxlength 30, then an attribute ending in the field
            // name, then the placeholder, in that order.
            Assert.Matches("<input[^>]*maxlength=\"30\"[^>]*" + name + "\"[^>]*placeholder=\"Your name\"", browser.Html);

            browser.Post("lnkInEd" + name);
            Assert.Contains("value=\"Your name\"", browser.Html);
            browser.Post("btnSaveSurfaceField", new Dictionary<string, string> { { browser.Name("txtPlaceholder"), "Given name" } });
            oSurfaceField edited = Field(surfaceId, name);
            // Editing keeps the same recId, so the edit updates the row and adds none.
            Assert.Equal(saved.recId, edited.recId);
            Assert.Equal("Given name", edited.placeholder);
            Assert.Contains("placeholder=\"Given name\"", browser.Html);

            SaveField(browser, "lnkInAd" + group, 0, "Name");
            // A second field with the same display in the same group would get the same stored
            // name and is refused.
            Assert.Contains("A surface field with this name already exists on this surface app.", browser.Text);
            // Nor may an edit give a field another's name.
            string other = "Tab" + run + "_Group" + run + "_Other";
            SaveField(browser, "lnkInAd" + group, 0, "Other");
            browser.Post("lnkInEd" + other);
            browser.Post("btnSaveSurfaceField", new Dictionary<string, string> { { browser.Name("txtDisplay"), "Name" } });
            Assert.Contains("A surface field with this name already exists on this surface app.", browser.Text);
            // The refused rename leaves the other field stored under its own name.
            Assert.NotNull(Field(surfaceId, other));

            SaveField(browser, "btnNewField", (int)pNums.FieldType.SurfaceRelated, "Self" + run, new Dictionary<string, string> { { "ddSurfaceApps", "designerfields" } });
            // A grid field may not point back at its own surface app; the message names the app on
            // both sides.
            Assert.Contains("The surface app designerfields cannot be added as a grid field to the surface app designerfields.", browser.Text);
            // No row exists afterwards under the name an ungrouped field would get.
            Assert.Null(Field(surfaceId, "_None_Self" + run));
        }

        [Fact]
        public void SeededFieldOpensWithItsGroupAndASaveKeepsItsActionAndSource()
        {
            // A field of /pages/tabs opens in the modal with its group as its parent.
            Browser tabs = Designer("tabs");
            tabs.Post("btnNew");
            tabs.Post("lnkInEdTabsName");
            // The parent list's selected option is the group's recId on seeded surface 31.
            Assert.Contains("<option selected=\"selected\" value=\"" + Field(31, "General_Details").recId + "\">", tabs.Html);
            // Its sequence is the one chosen in the sequence list.
            int sequence = Field(31, "TabsName").sequence;
            // The sequence list's selected option shows the stored sequence as both value and
            // text.
            Assert.Contains("<option selected=\"selected\" value=\"" + sequence + "\">" + sequence + "</option>", tabs.Html);

            // The seeded Average on /pages/calcfields: Branch (1), Divide (40) of Amount (402) by Count (403).
            oSurfaceField average = Field(40, "Calc_Average");
            Browser browser = Designer("calcfields");
            browser.Post("btnNew");
            try
            {
                browser.Post("lnkInEdCalc_Average");
                // A save with nothing changed, which must leave the action settings as stored.
                browser.Post("btnSaveSurfaceField");
                oSurfaceField saved = xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceField), "recId", average.recId.ToString()).Cast<oSurfaceField>().First();
                // The four action settings are compared at once as a tuple.
                Assert.Equal((1, 40, 402, "403"), (saved.actionType, saved.action, saved.actionSource, saved.actionValue));
            }
            finally
            {
                // The save names the field after its tab and group: the row is put back and its built control dropped.
                xData.UpdateTyped("recId", average.recId.ToString(), typeof(oSurfaceField), average);
                // The generated control lives two folders above the test output, under
                // web/controls/surface, and is named after the page.
                File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "web", "controls", "surface", "calcfields.ascx"));
            }

            // A new field's source, chosen with its action, is the one its edit shows, so an unchanged save keeps it.
            browser = Designer("designerfields");
            browser.Post("btnNewField");
            browser.Post("ddFieldTypes", new Dictionary<string, string> { { browser.Name("ddFieldTypes"), ((int)pNums.FieldType.Text).ToString() } });
            // Each dropdown post redraws the modal, so the action list depends on the action type
            // chosen and the source list on the action.
            browser.Post("ddActionTypes", new Dictionary<string, string> { { browser.Name("ddActionTypes"), "700" } });
            browser.Post("ddActions", new Dictionary<string, string> { { browser.Name("ddActions"), OptionValue(browser, "ddActions", "Gender") } });
            // The source options are read only after the action is chosen, because they change
            // with it.
            string kind = OptionValue(browser, "ddActionSource", "Kind");
            browser.Post("btnSaveSurfaceField", new Dictionary<string, string>
            {
                { browser.Name("txtDisplay"), "Sex" + run },
                { browser.Name("chkActiveField"), "on" },
                { browser.Name("ddActionSource"), kind }
            });
            browser.Post("lnkInEd_None_Sex" + run);
            browser.Post("btnSaveSurfaceField");
            // After the unchanged save of the field's edit, the stored actionSource is still the
            // option value chosen at creation.
            Assert.Equal(int.Parse(kind), Field(72, "_None_Sex" + run).actionSource);
        }

        [Fact]
        public void RemovedFieldLeavesTheForm()
        {
            Browser browser = Designer("designerremove");
            SaveField(browser, "btnNewField", (int)pNums.FieldType.Tab, "Gone" + run);
            // A tab's list item id is li_f followed by its name.
            Assert.Contains("li_fGone" + run, browser.Html);

            browser.Post("lnkInDelGone" + run);
            Assert.DoesNotContain("Gone" + run, browser.Html);
            // Deletion removes the stored row as well as the markup.
            Assert.Null(Field(73, "Gone" + run));
        }

        [Fact]
        public void SavedLayoutStoresTheShownOrder()
        {
            Browser browser = Designer("designerpositions");
            SaveField(browser, "btnNewField", (int)pNums.FieldType.Tab, "Later" + run, new Dictionary<string, string> { { "ddSequence", "9" } });
            // Sooner is saved after Later but with the lower sequence, so display order follows
            // sequence, not save order.
            SaveField(browser, "btnNewField", (int)pNums.FieldType.Tab, "Sooner" + run, new Dictionary<string, string> { { "ddSequence", "3" } });
            // A group (in its update panel) holding a text field and a date range, whose inputs are only its parts.
            string group = "_Sooner" + run + "_Box" + run;
            // First a group under the Sooner tab, then a text box and a date range inside it, each
            // parent chosen by its shown text.
            foreach (var (opener, type, display, parent) in new[] { ("btnNewField", pNums.FieldType.FieldPanel, "Box" + run, "Sooner" + run), ("lnkInAd" + group, pNums.FieldType.Textbox, "Name", "Box" + run), ("lnkInAd" + group, pNums.FieldType.DateRange, "Period", "Box" + run) })
            {
                browser.Post(opener);
                browser.Post("ddFieldTypes", new Dictionary<string, string> { { browser.Name("ddFieldTypes"), ((int)type).ToString() } });
                browser.Post("btnSaveSurfaceField", new Dictionary<string, string>
                {
                    { browser.Name("txtDisplay"), display },
                    { browser.Name("chkActiveField"), "on" },
                    { browser.Name("ddParentFields"), OptionValue(browser, "ddParentFields", parent) }
                });
            }
            // Captures what follows "_" plus the prefix inside an id, in page order; an id ending
            // in "_li_fSooner12345678" yields "Sooner12345678".
            Func<string, List<string>> shown = prefix => Regex.Matches(browser.Html, "id=\"[^\"]*_" + prefix + "([^\"]+)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToList();
            // Tabs render as li_f, groups as divf and fields as srt items.
            List<string> tabs = shown("li_f"), groups = shown("divf"), fields = shown("srt");
            Assert.True(tabs.IndexOf("Sooner" + run) < tabs.IndexOf("Later" + run));
            Assert.Contains("Sooner" + run + "_Box" + run + "_Period", fields);

            browser.Post("btnSavePositions");
            Assert.Contains("Layout was saved successfully.", browser.Text);
            // After saving, tabs are numbered 1 to n in the order shown.
            Assert.Equal(Enumerable.Range(1, tabs.Count), tabs.Select(tab => Field(74, tab).sequence));
            Assert.Equal(Enumerable.Range(1, groups.Count), groups.Select(g => Field(74, g).sequence));
            List<int> stored = fields.Select(f => Field(74, f).sequence).ToList();
            // Sorted and deduplicated equals the original only when sequences strictly rise, so
            // [1,2] passes and [2,1] or [1,1] fail.
            Assert.Equal(stored.OrderBy(sequence => sequence).Distinct(), stored);
        }

        [Fact]
        public void PicklistValuesAndCategoriesReachALookupField()
        {
            Browser browser = Designer("designerpicklists");
            browser.Post("btnLookCat");
            // Adds the category, then the next post renames it before any value is added.
            browser.Post("btnAddCategory", new Dictionary<string, string> { { browser.Name("surfaceLookupCategories1$txtCategory"), "Sizes " + run } });
            browser.Post("btnSaveCategory", new Dictionary<string, string> { { browser.Name("surfaceLookupCategories1$txtCategory"), "Sizes " + run + " cm" } });
            Assert.Contains("The category was saved.", browser.Text);

            // Back in the picklists, the renamed category takes values, and one is changed.
            browser.Post("btnCloseCategory");
            string category = OptionValue(browser, "surfaceLookups1$ddCategory", "Sizes " + run + " cm");
            // The dropdown itself is the postback target, which loads the chosen category's
            // values.
            browser.Post(browser.Name("surfaceLookups1$ddCategory"), new Dictionary<string, string> { { browser.Name("surfaceLookups1$ddCategory"), category } });
            foreach (string value in new[] { "Small", "Large" })
            {
                // One post per value; each adds a single entry.
                browser.Post("btnAddLookup", new Dictionary<string, string> { { browser.Name("txtNewDisplay"), value } });
            }
            // The alternation accepts either attribute order; Skip(1) drops the whole match, and
            // the first group that matched holds the name of the input showing "Large".
            string large = Regex.Match(browser.Html, "<input[^>]*value=\"Large\"[^>]*name=\"([^\"]*)\"|<input[^>]*name=\"([^\"]*)\"[^>]*value=\"Large\"").Groups.Cast<Group>().Skip(1).First(g => g.Success).Value;
            // Posting that input's name with "Big" renames the value in place.
            browser.Post("btnSaveLookups", new Dictionary<string, string> { { large, "Big" } });
            Assert.Contains("The values were saved.", browser.Text);

            browser.Post("btnClosePicklist");
            SaveField(browser, "btnNewField", (int)pNums.FieldType.Lookup, "Size" + run, new Dictionary<string, string> { { "ddLookupCategory", category } });
            // The lookup lists the placeholder option first, then the values in the order they
            // were added, with the rename applied.
            Assert.Equal(new[] { "Select...", "Small", "Big" }, browser.Options("_None_Size" + run).Select(o => o.Value).ToArray());

            // A value added later reaches the saved field at once.
            browser.Post("btnManagePicklists");
            // The category must be chosen again in the reopened picklist dialog before a value is
            // added.
            browser.Post(browser.Name("surfaceLookups1$ddCategory"), new Dictionary<string, string> { { browser.Name("surfaceLookups1$ddCategory"), category } });
            browser.Post("btnAddLookup", new Dictionary<string, string> { { browser.Name("txtNewDisplay"), "Huge" } });
            browser.Get("/pages/designerpicklists");
            browser.Post("btnNew");
            // The page is loaded fresh and the field is never saved again, so the new value must
            // come from the category itself.
            Assert.Contains("Huge", browser.Options("_None_Size" + run).Select(o => o.Value));
        }

        [Fact]
        public void GridFollowsItsOptions()
        {
            Browser browser = Designer("designergrid");
            SaveField(browser, "btnNewField", (int)pNums.FieldType.Decimal, "Amount" + run, new Dictionary<string, string> { { "chkGridActive", "on" } });
            // The recId is needed because the aggregate checkboxes are told apart by field recId.
            int amount = Field(76, "_None_Amount" + run).recId;

            browser.Post("btnGrid");
            browser.Post("btnSaveGridOptions", new Dictionary<string, string>
            {
                { browser.Name("txtPagingCount"), "25" },
                { browser.Name("txtAddAccessType"), "4" },
                { browser.Name("chkShowAggregate"), "on" },
                { Regex.Match(browser.Html, "name=\"([^\"]*cblAggregates\\$\\d+)\" value=\"" + amount + "\"").Groups[1].Value, amount.ToString() }
            });
            Assert.Contains("The grid options were saved.", browser.Text);
            // Reopened, the modal shows the stored values, so saving it unchanged keeps them.
            browser.Post("btnGrid");
            // An unchanged save of the reopened modal must keep every value saved before.
            browser.Post("btnSaveGridOptions");

            browser.Get("/pages/designergrid");
            // The grid's paging list shows 25 as chosen.
            Assert.Matches("<option selected=\"selected\" value=\"25\">", browser.Html);
            Assert.DoesNotContain("btnNew\"", browser.Html);
            // With no items, the aggregate for the decimal field shows as 0.00.
            Assert.Contains("Total 0.00", browser.Text);
        }
    }
}
