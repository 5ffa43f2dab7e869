/*
 * Tests the calculated fields and field actions by driving the site through a signed-in Browser
 * and then reading the stored rows back with xData. Each test posts forms the way a user would. It
 * then checks two things: the value the server stored for a field of the newest or seeded item,
 * and what the page shows when that record is reopened read-only. The helpers scrape postback
 * names and input values out of the returned HTML with regular expressions, so they depend on the
 * page markup. Several tests first reset seeded rows, so that a value left by an earlier run
 * cannot make them pass.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using framework_business;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Calculated fields and field actions on the seeded surfaces 40-48: Divide and Lookup (calcfields),
    /// Sum (calcsum), age (patientage), Copy (copyparent/copychild), Surface Save (savemail) and the
    /// STUD-1 exam code (examcode). The grid canvases (…grid) open a record read-only.
    /// </summary>
    public class CalcFieldsTests
    {
        /// <summary>
        /// One generator is shared by all tests in the class, so each test gets values that differ
        /// from earlier runs and can tell its own rows from old ones.
        /// </summary>
        private static readonly Random random = new Random();

        #region Helpers

        /// <summary>The postback name of the link matching <paramref name="id"/> in the table row that shows <paramref name="rowText"/>.</summary>
        private static string RowLink(Browser browser, string id, string rowText)
        {
            // Splitting on "<tr " or "<tr>" turns the page into one piece per table row. The first
            // piece that holds both the row text and a matching postback link wins.
            foreach (string row in Regex.Split(browser.Html, "<tr[ >]"))
            {
                // WebForms writes the control name inside __doPostBack with HTML-encoded quotes
                // (&#39;). The capture runs up to and including the id, so it yields the control's
                // full posted name.
                Match link = Regex.Match(row, "__doPostBack\\(&#39;([^&]*" + Regex.Escape(id) + ")&#39;");
                if (row.Contains(rowText) && link.Success)
                {
                    return link.Groups[1].Value;
                }
            }
            // Throwing here makes a test fail at the lookup and name the missing link, not later
            // at a confusing post.
            throw new InvalidOperationException("no " + id + " in the row of " + rowText);
        }

        /// <summary>What the text box whose name ends in <paramref name="id"/> shows.</summary>
        private static string Input(Browser browser, string id)
        {
            // Matches the first input tag whose name attribute ends with the id, whatever prefix
            // the naming container adds.
            Match input = Regex.Match(browser.Html, "<input[^>]*name=\"[^\"]*" + Regex.Escape(id) + "\"[^>]*>");
            // The leading whitespace keeps attributes such as data-value from matching. If there
            // is no input or no value, the group is empty and the method returns an empty string.
            Match value = Regex.Match(input.Value, "\\svalue=\"([^\"]*)\"");
            // Attribute values arrive HTML-encoded, so they are decoded to compare with what the
            // user typed.
            return WebUtility.HtmlDecode(value.Groups[1].Value);
        }

        /// <summary>
        /// Sorting by recId descending and taking the first row gives the highest id on the
        /// surface. The result is the record a test just created only while nothing else adds items
        /// to that surface at the same time. It throws if the surface has no items.
        /// </summary>
        private static int NewestItem(int surfaceId)
        {
            return xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "surfaceId", surfaceId.ToString(), "recId DESC").Cast<oSurfaceItem>().First().recId;
        }

        /// <summary>
        /// Ascending recId order makes this return the oldest value row for that item and field. It
        /// throws when the field was never stored.
        /// </summary>
        private static oSurfaceFieldData Value(int itemId, int fieldId)
        {
            return xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceItemId,surfaceFieldID", itemId + "," + fieldId, "recId").Cast<oSurfaceFieldData>().First();
        }

        /// <summary>
        /// Zeroes both the whole-number and the decimal column of a seeded value. A later check
        /// that a save recomputed the value then cannot pass on a number stored by an earlier run.
        /// </summary>
        private static void ResetValue(int itemId, int fieldId)
        {
            oSurfaceFieldData d = Value(itemId, fieldId);
            d.surfaceFieldValueNum = 0;
            d.surfaceFieldValueDecimal = 0;
            xData.UpdateTyped("recId", d.recId.ToString(), typeof(oSurfaceFieldData), d);
        }

        /// <summary>Creates a record on /pages/calcfields from the form and returns its id.</summary>
        private static int SaveNewCalc(Browser browser, string amount, string count, string score)
        {
            // btnNew clears the form, so the save posts a brand-new record with only these three
            // fields filled in.
            browser.Get("/pages/calcfields");
            browser.Post("btnNew");
            browser.Post("btnSave", new Dictionary<string, string> { { browser.Name("Calc_Amount"), amount }, { browser.Name("Calc_Count"), count }, { browser.Name("Calc_Score"), score } });
            // Staying on the calcfields path shows the save went through, not to an error page.
            Assert.Equal("/pages/calcfields", browser.Url.AbsolutePath);
            // The new record is found as the newest item of surface 40 and not from the page, so
            // the rest of the test can read its stored values.
            return NewestItem(40);
        }

        /// <summary>The read-only view of the record whose grid row shows <paramref name="rowText"/>.</summary>
        private static string ViewText(Browser browser, string canvas, string rowText)
        {
            // The grid page is loaded fresh so that RowLink sees the current rows, including one
            // saved moments before.
            browser.Get(canvas);
            browser.Post(RowLink(browser, "lnkView", rowText));
            return browser.Text;
        }

        #endregion

        /// <summary>
        /// An amount of 1234 over a count of 8 gives 154.25, formatted "154.25". Field 404 must
        /// store that string, and the read-only view must show it after "Average".
        /// </summary>
        [Fact]
        public void DivideStoresAndShowsTheQuotientAndNothingForAZeroOrBlankDenominator()
        {
            Browser browser = new Browser().SignIn("Ann Admin");
            int amount = random.Next(100, 100000);
            // The decimal division and the invariant two-place format mirror the stored text. 1000
            // / 8 becomes "125.00", not "125".
            string quotient = (amount / 8m).ToString("0.00", CultureInfo.InvariantCulture);

            int item = SaveNewCalc(browser, amount.ToString(), "8", "");
            Assert.Equal(quotient, Value(item, 404).surfaceFieldValueChar);
            // Wrapping the amount in > and < finds the grid cell that holds exactly that number,
            // not a longer number that contains it.
            Assert.Contains("Average " + quotient, ViewText(browser, "/pages/calcfieldsgrid", ">" + amount + "<"));

            // A zero count and an empty count must both leave the stored value as an empty string,
            // with no error and no infinity.
            Assert.Equal("", Value(SaveNewCalc(browser, amount.ToString(), "0", ""), 404).surfaceFieldValueChar);
            Assert.Equal("", Value(SaveNewCalc(browser, amount.ToString(), "", ""), 404).surfaceFieldValueChar);
        }

        [Fact]
        public void LookupStoresAndShowsTheBandOpenAtBothEnds()
        {
            // The seeded bands are stored highest first (Distinction, Pass, Fail); they are matched from the lowest.
            Browser browser = new Browser().SignIn("Ann Admin");
            // A random amount marks this test's record so it can be found in the grid.
            int amount = random.Next(100, 100000);

            // A score of 60 falls inside the middle band.
            Assert.Equal("Pass", Value(SaveNewCalc(browser, amount.ToString(), "1", "60"), 406).surfaceFieldValueChar);
            Assert.Contains("Grade Pass", ViewText(browser, "/pages/calcfieldsgrid", ">" + amount + "<"));

            // Scores far below the lowest and far above the highest bound still get the outer
            // bands: -500 gets Fail and 5000 gets Distinction.
            Assert.Equal("Fail", Value(SaveNewCalc(browser, "1", "1", "-500"), 406).surfaceFieldValueChar);
            Assert.Equal("Distinction", Value(SaveNewCalc(browser, "1", "1", "5000"), 406).surfaceFieldValueChar);
        }

        [Fact]
        public void SumStoresAndShowsTheTotalOverTheChildLines()
        {
            // Zeroing the stored total first means the 35.75 checked below can only come from the
            // save in this test.
            ResetValue(480, 482);
            Browser browser = new Browser().SignIn("Ann Admin");
            browser.Get("/pages/calcsumgrid");
            browser.Post(RowLink(browser, "lnkEdit", ">Three lines<"));
            // The edit form lists the child lines, and one of them reads 20.5 with the spaces
            // around it.
            Assert.Contains(" 20.5 ", browser.Text);
            // Posting Save with no changes is enough to make the server recompute and store the
            // total.
            browser.Post("btnSave");

            // The seeded lines of record 480 hold 10.25, 20.50 and 5.
            Assert.Equal(35.75m, Value(480, 482).surfaceFieldValueDecimal);
            // The view shows the total with the currency prefix "R" and two decimals.
            Assert.Contains("Lines total R 35.75", ViewText(browser, "/pages/calcsumgrid", ">Three lines<"));
        }

        [Fact]
        public void EditingAPatientWorksOutTheAgeFromTheDateOfBirth()
        {
            // The stored age is cleared first, so the save must write it again.
            ResetValue(430, 434);
            DateTime born = new DateTime(1990, 5, 15);
            // Takes the difference in years and subtracts one if this year's birthday is still
            // ahead. On the day before the birthday, AddYears lands one day later than today, so
            // one is subtracted.
            int age = DateTime.Today.Year - born.Year - (DateTime.Today < born.AddYears(DateTime.Today.Year - born.Year) ? 1 : 0);
            Browser browser = new Browser().SignIn("Ann Admin");
            browser.Get("/pages/patientagegrid");
            browser.Post(RowLink(browser, "lnkEdit", ">9005155800087<"));
            // The edit form must already show the computed age before anything is saved.
            Assert.Equal(age.ToString(), Input(browser, "PatientInformation_PatientDetails_Age"));

            browser.Post("btnSave");
            Assert.Equal(age, Value(430, 434).surfaceFieldValueNum);
        }

        [Fact]
        public void CopyButtonsCopyFromTheParentRecordAndFromThisForm()
        {
            Browser browser = new Browser().SignIn("Ann Admin");
            // The child form is opened from the parent record found by its grid row.
            browser.Get("/pages/copyparent");
            browser.Post(RowLink(browser, "lnkEdit", ">Parent Pat<"));
            // The child form's controls are named with the prefix copychild0, as used by every
            // post below.
            browser.Post("btnNewChild_45_CopyParent_Children");

            // This copy button fills ParentName from the parent record.
            browser.Post("copychild0$btnCopyChild_ParentName");
            Assert.Equal("Parent Pat", Input(browser, "copychild0$CopyChild_ParentName"));
            string name = "Kid " + random.Next(1000, 100000);
            // The Name field is posted with this same request, so the copy button reads the value
            // typed on this form, not one already saved.
            browser.Post("copychild0$btnCopyChild_Nickname", new Dictionary<string, string> { { "copychild0$CopyChild_Name", name } });
            Assert.Equal(name, Input(browser, "copychild0$CopyChild_Nickname"));

            // The child is saved through its own form's Save button.
            browser.Post("copychild0$btnSave");
            int child = NewestItem(45);
            // The saved child keeps its link to the parent in field 450, and keeps both copied
            // values.
            Assert.Equal(440, Value(child, 450).surfaceFieldValueNum);
            Assert.Equal("Parent Pat", Value(child, 451).surfaceFieldValueChar);
            Assert.Equal(name, Value(child, 453).surfaceFieldValueChar);
        }

        [Fact]
        public void SurfaceSaveMailsTheAdminAfterASave()
        {
            Browser browser = new Browser().SignIn("Ann Admin");
            browser.Get("/pages/savemail");
            browser.Post("btnNew");
            // A random note gives this save content of its own.
            browser.Post("btnSave", new Dictionary<string, string> { { browser.Name("SaveMail_Note"), "note " + random.Next() } });
            int item = NewestItem(46);

            // The mail folder is taken relative to the test assembly's base directory, two levels
            // up and then web/mail.
            string mail = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "web", "mail");
            // The subject has to match up to its CRLF, so record 12 cannot be matched by a mail
            // about record 123.
            Assert.Contains(Directory.GetFiles(mail, "*.eml"), f => File.ReadAllText(f).Contains("Subject: Saved with mail saved: record " + item + "\r\n"));
        }

        [Fact]
        public void ABlankExamCodeIsSavedWithoutTouchingTheLastUsedCode()
        {
            // Row 40 of the item-code table holds the lastUsed counter that the blank save must
            // not change.
            int lastUsed = ((oSurfaceItemCode)xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItemCode), "recId", "40")[0]).lastUsed;
            Browser browser = new Browser().SignIn("Ann Admin");
            browser.Get("/pages/examcode");
            browser.Post("btnNew");
            // The code field is posted empty on purpose.
            browser.Post("btnSave", new Dictionary<string, string> { { browser.Name("ExamCode_Code"), "" } });
            Assert.Equal("/pages/examcode", browser.Url.AbsolutePath);
            // The success text confirms that a record with no code was still created.
            Assert.Contains("your item was created successfully.", browser.Text);
            Assert.Equal(lastUsed, ((oSurfaceItemCode)xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItemCode), "recId", "40")[0]).lastUsed);
        }

        [Fact]
        public void UnderStud1SavingAnExamCodeRecordsItAsTheUsersLastUsed()
        {
            // Setting lastUsed to 0 before the save means the final check can only pass if this
            // save wrote the number.
            oSurfaceItemCode code = (oSurfaceItemCode)xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItemCode), "recId", "40")[0];
            code.lastUsed = 0;
            xData.UpdateTyped("recId", "40", typeof(oSurfaceItemCode), code);
            // Only the first setup row is switched, and the save runs under its code.
            oSetup setup = (oSetup)xData.GetTypedCollection("recId", typeof(oSetup))[0];
            int number = random.Next(100, 100000);
            // The try/finally puts the setup code back even if a post throws, so later tests do
            // not run with the wrong code.
            try
            {
                setup.code = "STUD-1";
                xData.UpdateTyped("recId", setup.recId.ToString(), typeof(oSetup), setup);
                Browser browser = new Browser().SignIn("Ann Admin");
                browser.Get("/pages/examcode");
                browser.Post("btnNew");
                browser.Post("btnSave", new Dictionary<string, string> { { browser.Name("ExamCode_Code"), "E" + number } });
            }
            finally
            {
                setup.code = "GLOB-1";
                xData.UpdateTyped("recId", setup.recId.ToString(), typeof(oSetup), setup);
            }
            // The asserts run after the setup is restored. They read the exam code stored on the
            // newest item of surface 47, and the number part written back as lastUsed.
            Assert.Equal("E" + number, Value(NewestItem(47), 470).surfaceFieldValueChar);
            Assert.Equal(number, ((oSurfaceItemCode)xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItemCode), "recId", "40")[0]).lastUsed);
        }
    }
}
