/*
 * End-to-end tests drive a signed-in Browser through the wizard surface and the tabbed surface,
 * then check both the rendered HTML and the stored rows. Regex helpers read tabs, buttons and
 * element ids out of the page, and Value and ItemWith read stored field values back through xData.
 * Each run gives its new item a random first name so that ItemWith finds that item and no other.
 * The setup row's code is shared by every test, so a test that changes it restores GLOB-1 in a
 * finally block.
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
    /// The wizard and the form's tabs on the seeded surfaces 30 (/pages/wizard: Patient details, Adult or
    /// baby, Office use for userType 2 and up, Consent) and 31 (/pages/tabs: no wizard, Staff only for
    /// userType 2 and up, questions shown by other answers).
    /// </summary>
    public class WizardTests
    {
        /// <summary>
        /// Random six-digit suffixes (100000 to 999999) keep the names made by one run apart from
        /// names saved by earlier runs.
        /// </summary>
        private static readonly Random random = new Random();

        #region Helpers

        /// <summary>The labels of the form tabs the user sees (rendered and not styled hidden).</summary>
        private static List<string> ShownTabs(Browser browser)
        {
            // Group 1 holds the li's attributes and group 2 the span label; a tab is dropped only
            // when its inline style contains display: none, and page order is kept.
            return Regex.Matches(browser.Html, "<li id=\"[^\"]*_li_f\\w+\"([^>]*)>\\s*<a[^>]*>\\s*<span[^>]*>([^<]*)</span>").Cast<Match>()
                .Where(m => !m.Groups[1].Value.Contains("display: none")).Select(m => m.Groups[2].Value).ToList();
        }

        /// <summary>The form's wizard and save buttons on show.</summary>
        private static List<string> Buttons(Browser browser)
        {
            // Each matching button's value attribute is its label, read in page order; a button
            // with no value attribute yields an empty string.
            return Regex.Matches(browser.Html, "<input[^>]*id=\"surface\\d+_(btnPrevious|btnCancelWizzard|btnNext|btnFinish|btnSave|btnSaveAndNew|btnSaveBack|btnCancel|btnSaveSingle)\"[^>]*>").Cast<Match>()
                .Select(m => Regex.Match(m.Value, "value=\"([^\"]*)\"").Groups[1].Value).ToList();
        }

        /// <summary>
        /// True when any element's id ends in an underscore followed by the given id, whatever
        /// prefix the id carries; the id is used as a regex fragment.
        /// </summary>
        private static bool Shows(Browser browser, string id)
        {
            return Regex.IsMatch(browser.Html, "id=\"[^\"]*_" + id + "\"");
        }

        private static oSurfaceFieldData Value(int itemId, int fieldId)
        {
            // The comma lists pair fields with values, so this asks for the row with both this
            // item id and this field id; First throws when no row matches.
            return xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceItemId,surfaceFieldID", itemId + "," + fieldId, "recId").Cast<oSurfaceFieldData>().First();
        }

        private static int ItemWith(int fieldId, string text)
        {
            // Finds the item that holds the given text in the given field; with the random names
            // used here, that text matches only the item made by the calling test.
            return xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceFieldID,surfaceFieldValueChar", fieldId + "," + text).Cast<oSurfaceFieldData>().First().surfaceItemId;
        }

        /// <summary>Step 1 of a new registration, filled in for the given type (300 Adult, 301 Baby).</summary>
        private static Dictionary<string, string> PatientDetails(Browser browser, string type, string firstNames)
        {
            return new Dictionary<string, string>
            {
                { browser.Name("PatientType_PatientType_PatientType"), type },
                { browser.Name("PatientInformation_PatientDetails_FirstNames"), firstNames },
                { browser.Name("PatientInformation_PatientDetails_Surname"), "Tester" },
                { browser.Name("PatientInformation_PatientDetails_EmailAddress"), firstNames.ToLowerInvariant() + "@example.com" }
            };
        }

        private static void SetSetupCode(string code)
        {
            // Only the first oSetup row is read and rewritten.
            oSetup setup = (oSetup)xData.GetTypedCollection("recId", typeof(oSetup))[0];
            setup.code = code;
            xData.UpdateTyped("recId", setup.recId.ToString(), typeof(oSetup), setup);
        }

        #endregion

        [Fact]
        public void NextSavesAndStepsThroughTheTabsTheUserMaySeePreviousSavesNothingFinishCompletes()
        {
            Browser browser = new Browser().SignIn("Gary General");
            browser.Get("/pages/wizard");
            browser.Post("btnNew");
            // A new item starts on step 1 with only Cancel and Next, and no Previous.
            Assert.Equal(new[] { "Patient details (Step 1 of 3)" }, ShownTabs(browser));
            Assert.Equal(new[] { "Cancel", "Next" }, Buttons(browser));

            string name = "Nora" + random.Next(100000, 1000000);
            browser.Post("btnNext", PatientDetails(browser, "300", name));
            // The item is already stored after the first Next, which is why ItemWith can find it
            // here.
            int item = ItemWith(303, name);
            Assert.Equal(new[] { "Adult or baby (Step 2 of 3)" }, ShownTabs(browser));
            Assert.Equal(new[] { "Previous", "Next" }, Buttons(browser));

            // Office use is for userType 2 and up, so Gary's next tab is the last.
            browser.Post("btnNext");
            Assert.Equal(new[] { "Consent (Step 3 of 3)" }, ShownTabs(browser));
            Assert.Equal(new[] { "Previous", "Finish" }, Buttons(browser));

            // Consent_Agree is ticked but Previous is pressed; the check below expects field 317
            // to stay false.
            browser.Post("btnPrevious", new Dictionary<string, string> { { browser.Name("Consent_Agree"), "on" } });
            Assert.Equal(new[] { "Adult or baby (Step 2 of 3)" }, ShownTabs(browser));
            Assert.False(Value(item, 317).surfaceFieldValueBool);

            browser.Post("btnNext");
            // Finish from the last step saves the item and sets isWizardCompleted on it.
            browser.Post("btnFinish");
            Assert.Contains(name, browser.Text);
            Assert.True(((oSurfaceItem)xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", item.ToString())[0]).isWizardCompleted);
        }

        [Fact]
        public void ANewItemOpenedAfterSteppingOrOneWhoseLastTabIsGoneStartsAtTheFirstTab()
        {
            Browser browser = new Browser().SignIn("Gary General");
            browser.Get("/pages/wizard");
            browser.Post("btnNew");
            string name = "Nia" + random.Next(100000, 1000000);
            browser.Post("btnNext", PatientDetails(browser, "300", name));
            // Pressing New while in the middle of the wizard starts again at step 1.
            browser.Post("btnNew");
            Assert.Equal(new[] { "Patient details (Step 1 of 3)" }, ShownTabs(browser));
            Assert.Equal(new[] { "Cancel", "Next" }, Buttons(browser));

            // So does an item whose last tab has since been removed.
            oSurfaceItem item = (oSurfaceItem)xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceItem), "recId", ItemWith(303, name).ToString())[0];
            // 999999 is given as a last tab that no tab on the surface has.
            item.lastTabCompleted = 999999;
            xData.UpdateTyped("recId", item.recId.ToString(), typeof(oSurfaceItem), item);
            browser.Get("/pages/wizard");
            browser.Post("btnSearch", new Dictionary<string, string> { { browser.Name("txbSearchSurface"), name } });
            // The edit link's postback target is read from the __doPostBack call, where &#39; is
            // the HTML-encoded quote.
            browser.Post(Regex.Match(browser.Html, "__doPostBack\\(&#39;([^&]*lnkEdit)&#39;").Groups[1].Value);
            Assert.Equal(new[] { "Patient details (Step 1 of 3)" }, ShownTabs(browser));
        }

        [Fact]
        public void ACompletedWizardOpensAsAFormWithEveryTabAndCancelSavesNothing()
        {
            Browser browser = new Browser().SignIn("Gary General");
            browser.Get("/pages/wizard");
            // The seeded item named Wendy (item 300) has already finished the wizard.
            browser.Post("btnSearch", new Dictionary<string, string> { { browser.Name("txbSearchSurface"), "Wendy" } });
            browser.Post(Regex.Match(browser.Html, "__doPostBack\\(&#39;([^&]*lnkEdit)&#39;").Groups[1].Value);
            Assert.Equal(new[] { "Patient details", "Adult or baby", "Consent" }, ShownTabs(browser));
            Assert.Equal(new[] { "Save", "Save and new", "Save and back", "Cancel" }, Buttons(browser));

            // The first name is changed in the post, yet Cancel must leave the stored value as it
            // was.
            browser.Post("surface30$btnCancel", new Dictionary<string, string> { { browser.Name("PatientInformation_PatientDetails_FirstNames"), "Changed" } });
            // After Cancel the form is closed, so no tabs are rendered.
            Assert.Empty(ShownTabs(browser));
            Assert.Equal("Wendy", Value(300, 303).surfaceFieldValueChar);
        }

        [Fact]
        public void TheStepButtonsShowForAdminsAndUnderGlob1Only()
        {
            try
            {
                // Under TEST-1 Gary still steps through the wizard, while Ann the admin gets the
                // plain form buttons.
                SetSetupCode("TEST-1");
                Browser gary = new Browser().SignIn("Gary General");
                gary.Get("/pages/wizard");
                gary.Post("btnNew");
                Assert.Equal(new[] { "Cancel", "Next" }, Buttons(gary));

                Browser ann = new Browser().SignIn("Ann Admin");
                ann.Get("/pages/wizard");
                ann.Post("btnNew");
                Assert.Equal(new[] { "Save", "Save and new", "Save and back", "Cancel" }, Buttons(ann));
            }
            finally
            {
                // Restored even when an assertion fails, so that later tests run under GLOB-1.
                SetSetupCode("GLOB-1");
            }
        }

        [Fact]
        public void WithoutAWizardTabsAboveTheUserStayHiddenAndTheArrowsCountTheOthers()
        {
            Browser browser = new Browser().SignIn("Gary General");
            browser.Get("/pages/tabs");
            browser.Post("btnNew");
            // Staff only is absent because Gary's userType is below 2.
            Assert.Equal(new[] { "General", "Health", "Other" }, ShownTabs(browser));

            // Each arrow moves by the number in its tab's hidden span; the ends have one arrow.
            Assert.Equal(new[] { "0", "1", "2" }, new[] { "General", "Health", "Other" }.Select(t => Regex.Match(browser.Html, "_f" + t + "Hidden\"[^>]*>([^<]*)<").Groups[1].Value));
            // The first tab has no left arrow and the last has no right arrow.
            Assert.False(Shows(browser, "btnGeneralLeft"));
            Assert.True(Shows(browser, "btnHealthLeft") && Shows(browser, "btnHealthRight"));
            Assert.False(Shows(browser, "btnOtherRight"));

            // The tab shown is kept in this cookie and shown again after a postback.
            Assert.Contains("<ul id=\"fsurfaceTabs\" class=\"nav nav-tabs\" data-cookie=\"fsurfaceTabstabs\">", browser.Html);
        }

        [Fact]
        public void ADependentQuestionShowsOnlyWhileItsAnswerHoldsTheValueAndIsClearedWhenHidden()
        {
            Browser browser = new Browser().SignIn("Ann Admin");
            browser.Get("/pages/tabs");
            browser.Post("btnNew");
            Assert.False(Shows(browser, "divToggleViewTabsPerDay"));

            // Posting TabsSmoker as the event target with 302 shows TabsPerDay, and posting it
            // again with 303 hides that question.
            browser.Post("TabsSmoker", new Dictionary<string, string> { { browser.Name("TabsSmoker"), "302" } });
            Assert.True(Shows(browser, "divToggleViewTabsPerDay"));
            // A value of 20 is posted for TabsPerDay in the same postback that hides it.
            browser.Post("TabsSmoker", new Dictionary<string, string> { { browser.Name("TabsSmoker"), "303" }, { browser.Name("TabsPerDay"), "20" } });
            Assert.False(Shows(browser, "divToggleViewTabsPerDay"));

            browser.Post("TabsAllergy", new Dictionary<string, string> { { browser.Name("TabsAllergy"), "302" } });
            Assert.True(Shows(browser, "divToggleViewTabsAllergyDetail"));
            // The FeverDays question depends on the 305 box of TabsSymptoms being ticked, shown
            // only once the allergy answer has shown its detail.
            browser.Post("TabsSymptoms_305", new Dictionary<string, string> { { browser.Name("TabsSymptoms_305"), "on" } });
            Assert.True(Shows(browser, "divToggleViewTabsFeverDays"));

            string name = "Dee" + random.Next(100000, 1000000);
            browser.Post("btnSave", new Dictionary<string, string> { { browser.Name("TabsName"), name } });
            // The saved item's field 323 is expected to be empty.
            Assert.Equal("", Value(ItemWith(321, name), 323).surfaceFieldValueChar);
        }

        [Fact]
        public void ThePatientTypeShowsTheAdultOrTheBabySections()
        {
            Browser browser = new Browser().SignIn("Ann Admin");
            browser.Get("/pages/wizard");
            browser.Post("btnNew");
            // Type 301 shows the mother's details and birth weight and hides the spouse and
            // passport fields; type 300 does the reverse.
            browser.Post("btnNext", PatientDetails(browser, "301", "Bea" + random.Next(100000, 1000000)));
            Assert.True(Shows(browser, "divfPatientInformation_MotherDetails") && Shows(browser, "srtPatientInformation_PatientDetails_BirthWeightkg"));
            Assert.False(Shows(browser, "divfPatientInformation_SpouseDetailsifapplicable") || Shows(browser, "srtPatientInformation_PatientDetails_IDPassportNumber"));

            browser.Post("btnPrevious");
            // The new type is posted with Next from step 1, so the sections change once step 2 is
            // shown again.
            browser.Post("btnNext", new Dictionary<string, string> { { browser.Name("PatientType_PatientType_PatientType"), "300" } });
            Assert.True(Shows(browser, "divfPatientInformation_SpouseDetailsifapplicable") && Shows(browser, "srtPatientInformation_PatientDetails_IDPassportNumber"));
            Assert.False(Shows(browser, "divfPatientInformation_MotherDetails") || Shows(browser, "srtPatientInformation_PatientDetails_BirthWeightkg"));
        }

        [Fact]
        public void SavingASubjectsDetailsMailsTheRegistrationOnceAndTicksEmailSent()
        {
            Browser browser = new Browser().SignIn("Gary General");
            browser.Get("/pages/wizard");
            browser.Post("btnNew");
            string name = "Reg" + random.Next(100000, 1000000);
            Dictionary<string, string> details = PatientDetails(browser, "300", name);
            // A typed patient number gives way to the next one of the counter, which the mail carries.
            details[browser.Name("PatientInformation_PatientDetails_PatientNumber")] = "5";
            browser.Post("btnNext", details);
            // The second Next saves step 2, and that save sends the mail.
            browser.Post("btnNext");

            // The mail drop folder sits two levels above the test binaries, under web/mail.
            string mail = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "web", "mail");
            // Assert.Single fails unless exactly one .eml file is addressed to this run's address,
            // with CRLF line endings, so a repeated mail also fails the test.
            string sent = Assert.Single(Directory.GetFiles(mail, "*.eml"), f => File.ReadAllText(f).Contains("To: " + name.ToLowerInvariant() + "@example.com\r\n"));
            // Field 306 holds the email-sent tick.
            Assert.True(Value(ItemWith(303, name), 306).surfaceFieldValueBool);
            int number = Value(ItemWith(303, name), 338).surfaceFieldValueNum;
            Assert.NotEqual(5, number);
            // The mail must carry the stored number rather than the typed one.
            Assert.Contains("Number: " + number + "\r\n", File.ReadAllText(sent));
        }

        [Fact]
        public void FinishingUnderShou1SignsTheSubjectOutAndShowsCompleteRegistration()
        {
            try
            {
                SetSetupCode("SHOU-1");
                Browser browser = new Browser().SignIn("Gary General");
                browser.Get("/pages/wizard");
                browser.Post("btnNew");
                browser.Post("btnNext", PatientDetails(browser, "300", "Fin" + random.Next(100000, 1000000)));
                browser.Post("btnNext");
                browser.Post("btnFinish");
                // Finishing under SHOU-1 renders the script that opens the complete-registration
                // modal.
                Assert.Contains("$('#modCompleteReg').modal();", browser.Html);

                browser.Get("/pages/wizard");
                // The subject is signed out, so asking for the wizard page lands on /home.
                Assert.EndsWith("/home", browser.Url.AbsolutePath);
            }
            finally
            {
                // Puts back the shared setup code after this test, whether it passed or failed.
                SetSetupCode("GLOB-1");
            }
        }
    }
}
