/*
 * Runs the grid checks through Theory data, once on the surface's own page and once on its
 * grid-control twin, so both must give the same rows, counts and totals. Every test signs in
 * through Open and reads results from the rendered HTML: Rows reports which known titles appear,
 * Label reads a control's text, and Filter posts a column filter. SetAside flips the deleted flag
 * on two seeded records straight in the data and must be undone in finally, because every other
 * count assumes all twelve records.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using framework_business;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The record grid on the seeded surfaces "gridjobs" (twelve records, 10 a page, filters and
    /// totals), "gridtabs" (a tabbed grid edited in the row), "gridcompare" (two compare columns) and
    /// "gridempty" (no records), each in the surface's own control and in the grid control ("…grid").
    /// </summary>
    public class GridTests
    {
        /// <summary>
        /// These are the twelve seeded titles. Rows only counts a title that appears as a whole
        /// element text.
        /// </summary>
        private static readonly string[] produce = { "Apple", "Pear", "Carrot", "Plum", "Leek", "Cherry", "Onion", "Grape", "Beet", "Mango", "Kale", "Lime" };

        /// <summary>
        /// Every test opens its page as the same seeded user.
        /// </summary>
        private static Browser Open(string canvas)
        {
            Browser browser = new Browser().SignIn("Ann Admin");
            browser.Get("/pages/" + canvas);
            return browser;
        }

        /// <summary>The records the grid shows, by title.</summary>
        private static List<string> Rows(Browser browser)
        {
            // Matching '>' + title + '<' ignores the title inside longer text. The result is
            // sorted alphabetically, not in grid order, so assertions compare which rows are
            // present; a title rendered twice counts once.
            return produce.Where(p => browser.Html.Contains(">" + p + "<")).OrderBy(p => p).ToList();
        }

        private static string Label(Browser browser, string id)
        {
            // Any id ending in the given text matches, whatever prefix comes before it; the
            // captured text stops at the next tag and is empty when nothing matches.
            return Regex.Match(browser.Html, "id=\"[^\"]*" + id + "\"[^>]*>([^<]*)<").Groups[1].Value;
        }

        private static void Filter(Browser browser, string field, string value)
        {
            // Sets the column's filter dropdown and posts the filter link in one request.
            browser.Post("lnkFilterSurfaceGrid", new Dictionary<string, string> { { browser.Name("colFilter_" + field), value } });
        }

        private static bool FilterShown(Browser browser, string field)
        {
            // A hidden filter is still rendered, with an inline display: none, so "shown" means
            // the div exists and lacks that style; a missing div counts as hidden.
            Match div = Regex.Match(browser.Html, "<div id=\"[^\"]*divFilter_" + field + "\"[^>]*>");
            return div.Success && !div.Value.Contains("display: none");
        }

        private static void SetAside(bool deleted)
        {
            // Selects the two records set aside for the paging check and writes each one back by
            // recId with only isDeleted changed.
            foreach (oSurfaceItem item in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", "~()110|111", ""))
            {
                item.isDeleted = deleted;
                xData.UpdateTyped("recId", item.recId.ToString(), typeof(oSurfaceItem), item);
            }
        }

        [Theory]
        [InlineData("gridjobs", "gridempty")]
        [InlineData("gridjobsgrid", "gridemptygrid")]
        public void ListsRecordsAPageAtATime(string canvas, string empty)
        {
            // Twelve records at ten a page give 10 rows on page one, a count of 12, and ceil(12 /
            // 10) = 2 pages.
            Browser browser = Open(canvas);
            Assert.Equal(10, Rows(browser).Count);
            Assert.Equal("12", Label(browser, "lblCount"));
            Assert.Equal("2", Label(browser, "lblPageCount"));

            // Page two holds the remaining 12 − 10 = 2 records, and Back returns to a full page.
            browser.Post("btnPageNext");
            Assert.Equal(new[] { "Apple", "Pear" }, Rows(browser));
            browser.Post("btnPageBack");
            Assert.Equal(10, Rows(browser).Count);

            // Enter in the page box runs the search button, which binds the typed page.
            browser.Post("btnSearch", new Dictionary<string, string> { { browser.Name("txbPageNumber"), "2" } });
            Assert.Equal(new[] { "Apple", "Pear" }, Rows(browser));

            // At 25 a page all twelve fit, so the page count drops to 1.
            browser.Post("ddSurfaceEntries", new Dictionary<string, string> { { browser.Name("ddSurfaceEntries"), "25" } });
            Assert.Equal(12, Rows(browser).Count);
            Assert.Equal("1", Label(browser, "lblPageCount"));

            // Ten records, one full page (Kale and Lime set aside for the check), make one page.
            try
            {
                // With two records set aside, 10 / 10 gives exactly 1 page, where 12 gave 2; this
                // tests the boundary of the page count.
                SetAside(true);
                browser.Get("/pages/" + canvas);
                Assert.Equal("10", Label(browser, "lblCount"));
                Assert.Equal("1", Label(browser, "lblPageCount"));
            }
            finally
            {
                SetAside(false);
            }

            // The empty surface must keep its own URL and a count of 0, both on load and after a
            // filter post with nothing to filter.
            browser.Get("/pages/" + empty);
            Assert.EndsWith("/pages/" + empty, browser.Url.ToString());
            Assert.Equal("0", Label(browser, "lblCount"));
            browser.Post("lnkFilterSurfaceGrid");
            Assert.EndsWith("/pages/" + empty, browser.Url.ToString());
            Assert.Equal("0", Label(browser, "lblCount"));
        }

        [Theory]
        [InlineData("gridjobs")]
        [InlineData("gridjobsgrid")]
        public void SearchKeepsTheMatchingRecordsAndClearingItBringsAllBack(string canvas)
        {
            Browser browser = Open(canvas);
            // The search term keeps the same five records that the Kind filter picks for
            // Vegetable.
            browser.Post("btnSearch", new Dictionary<string, string> { { browser.Name("txbSearchSurface"), "Vegetable" } });
            Assert.Equal(new[] { "Beet", "Carrot", "Kale", "Leek", "Onion" }, Rows(browser));

            // An empty search returns to paging the full list, so the first page shows ten again,
            // not all twelve.
            browser.Post("btnSearch", new Dictionary<string, string> { { browser.Name("txbSearchSurface"), "" } });
            Assert.Equal(10, Rows(browser).Count);
        }

        [Theory]
        [InlineData("gridjobs")]
        [InlineData("gridjobsgrid")]
        public void ColumnFiltersNarrowTheGrid(string canvas)
        {
            Browser browser = Open(canvas);
            // Variety shows only when the Kind filter has "Fruit" chosen.
            Assert.False(FilterShown(browser, "Variety"));
            // Fruit keeps seven of the twelve records, and the Variety filter then narrows those
            // seven to a single record.
            Filter(browser, "Kind", "Fruit");
            Assert.Equal(new[] { "Apple", "Cherry", "Grape", "Lime", "Mango", "Pear", "Plum" }, Rows(browser));
            Assert.True(FilterShown(browser, "Variety"));
            Filter(browser, "Variety", "Kent");
            Assert.Equal(new[] { "Mango" }, Rows(browser));

            // Removing the filters hides Variety again, and choosing a different Kind leaves it
            // hidden.
            browser.Post("lnkRemoveFilterSurfaceGrid");
            Assert.False(FilterShown(browser, "Variety"));
            Filter(browser, "Kind", "Vegetable");
            Assert.Equal(new[] { "Beet", "Carrot", "Kale", "Leek", "Onion" }, Rows(browser));
            Assert.False(FilterShown(browser, "Variety"));

            browser.Post("lnkRemoveFilterSurfaceGrid");
            // '(blank)' selects the records whose Grade is empty.
            Filter(browser, "Grade", "(blank)");
            Assert.Equal(new[] { "Mango", "Onion", "Plum" }, Rows(browser));

            browser.Post("lnkRemoveFilterSurfaceGrid");
            // Refresh keeps the applied filter, and the Harvest dropdown is rebuilt from the
            // filtered rows, so it offers only the one value they share.
            Filter(browser, "Harvest", "2021");
            Assert.Equal(new[] { "Apple", "Carrot", "Mango", "Onion" }, Rows(browser));
            browser.Post("lnkRefreshFilterSurfaceGrid");
            Assert.Equal(new[] { "Apple", "Carrot", "Mango", "Onion" }, Rows(browser));
            Assert.Equal(new[] { "2021" }, browser.Options("colFilter_Harvest").Select(o => o.Value));
        }

        [Theory]
        [InlineData("gridjobs", "gridtabs")]
        [InlineData("gridjobsgrid", "gridtabsgrid")]
        public void FooterTotalsAndAveragesShowWhenTheGridOptionsAskForThem(string canvas, string withoutTotals)
        {
            // With all twelve records on one page, the footers cover every record: 64.00 / 12 =
            // 5.33 and 36.00 / 12 = 3.00.
            Browser browser = Open(canvas);
            browser.Post("ddSurfaceEntries", new Dictionary<string, string> { { browser.Name("ddSurfaceEntries"), "25" } });
            Assert.Contains("Total 64.00 Average 5.33", browser.Text);
            Assert.Contains("Total 36.00 Average 3.00", browser.Text);
            // Totals follow the filter: the five vegetables give 20.50 / 5 = 4.10.
            Filter(browser, "Kind", "Vegetable");
            Assert.Contains("Total 20.50 Average 4.10", browser.Text);

            // gridtabs lists Score as a grid aggregate, but its options do not show totals.
            browser.Get("/pages/" + withoutTotals);
            // The check passes only if no text anywhere reads "Total" followed by a digit.
            Assert.DoesNotMatch("Total [0-9]", browser.Text);
        }

        [Fact]
        public void TabbedGridKeepsItsTabAfterARowIsEditedCancelledOrSaved()
        {
            // Assert.Matches uses default options, so '.' does not cross a line break: both tab
            // labels must follow the list id, in order, on one line of markup.
            Browser browser = Open("gridtabsgrid");
            Assert.Matches("id=\"gSurfaceTabs\".*>First<.*>Second<", browser.Html);

            // The second tab's repeater is rpt123 (its tab field), its second row Ben.
            foreach (string link in new[] { "lnkCancel", "lnkSaveRow" })
            {
                // Opening row edit and leaving it by either link re-renders the page, and each
                // render must carry the script that shows tab index 1 (zero-based, the second
                // tab).
                browser.Post("surface11$rpt123$ctl02$lnkEdit");
                Assert.Contains("$('#gSurfaceTabs li:eq(1) a').tab('show');", browser.Html);
                browser.Post("surface11$rpt123$ctl02$" + link);
                Assert.Contains("$('#gSurfaceTabs li:eq(1) a').tab('show');", browser.Html);
            }
            // A row in the first tab's repeater, rpt120, brings back tab index 0 instead.
            browser.Post("surface11$rpt120$ctl01$lnkEdit");
            browser.Post("surface11$rpt120$ctl01$lnkCancel");
            Assert.Contains("$('#gSurfaceTabs li:eq(0) a').tab('show');", browser.Html);
        }

        [Fact]
        public void RowEditInTheSurfacesOwnGridOpensTheFormThatSavesTheRecord()
        {
            // On the surface's own page the row edit link opens the form; the saved Score must
            // land in item 122, field 125.
            Browser browser = Open("gridtabs");
            string row = Regex.Split(browser.Html, "<tr[ >]").First(r => r.Contains(">Cy<"));
            browser.Post(Regex.Match(row, "__doPostBack\\(&#39;([^&]*\\$lnkEdit)&#39;").Groups[1].Value);
            int score = new System.Random().Next(10, 99);
            browser.Post("btnSave", new Dictionary<string, string> { { browser.Name("Score"), score.ToString() } });
            Assert.Equal(score, xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceItemId,surfaceFieldID", "122,125", "").Cast<oSurfaceFieldData>().First().surfaceFieldValueNum);
        }

        [Theory]
        [InlineData("gridcompare")]
        [InlineData("gridcomparegrid")]
        public void CompareColumnsShowTheRecordsChosenInThem(string canvas)
        {
            // The compare dropdown offers the three records, and each compare column starts on its
            // seeded record.
            Browser browser = Open(canvas);
            Assert.Equal(new[] { "Delta", "Echo", "Foxtrot" }, browser.Options("ddlCompare_1__12").Select(o => o.Value));
            Assert.Equal("Durban", Label(browser, "lblC_1City"));
            Assert.Equal("East London", Label(browser, "lblC_2City"));

            // Choosing record 132 changes only column 1's labels; column 2 keeps its record.
            browser.Post("ddlCompare_1__12", new Dictionary<string, string> { { browser.Name("ddlCompare_1__12"), "132" } });
            Assert.Equal("Flagstaff", Label(browser, "lblC_1City"));
            Assert.Equal("4", Label(browser, "lblC_1Rating"));
            Assert.Equal("East London", Label(browser, "lblC_2City"));

            // Grid view lists all three records and renders no compare dropdown.
            browser.Post("lnkGridView");
            Assert.Equal("3", Label(browser, "lblCount"));
            Assert.DoesNotContain("ddlCompare_1__12", browser.Html);
            // Back in compare view, column 1 shows its seeded record again, so the earlier choice
            // was not kept.
            browser.Post("lnkCompareView");
            Assert.Equal("Durban", Label(browser, "lblC_1City"));
        }

        [Theory]
        [InlineData("gridjobs")]
        [InlineData("gridjobsgrid")]
        public void ReloadShowsTheStoredRecordAndCloseReturnsToTheGrid(string canvas)
        {
            Browser browser = Open(canvas);
            Filter(browser, "Kind", "Vegetable");
            // After the vegetable filter, the first edit link on the page belongs to the record
            // the next assertion expects.
            browser.Post(Regex.Match(browser.Html, "__doPostBack\\(&#39;([^&]*\\$lnkEdit)&#39;").Groups[1].Value);
            string title = browser.Name("Title");
            Assert.Contains("value=\"Kale\"", Regex.Match(browser.Html, "<input[^>]*name=\"" + Regex.Escape(title) + "\"[^>]*>").Value);

            // Reload posts a changed title, but the form shows the stored value again, so the
            // typed change is dropped.
            browser.Post("lnkRefresh", new Dictionary<string, string> { { title, "Changed" } });
            Assert.Contains("value=\"Kale\"", Regex.Match(browser.Html, "<input[^>]*name=\"" + Regex.Escape(title) + "\"[^>]*>").Value);

            // Close returns to the grid with the filter cleared: ten rows on the page and a count
            // of twelve.
            browser.Post("btnClose");
            Assert.EndsWith("/pages/" + canvas, browser.Url.ToString());
            Assert.Equal(10, Rows(browser).Count);
            Assert.Equal("12", Label(browser, "lblCount"));
        }
    }
}
