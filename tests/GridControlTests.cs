/*
 * Drives the seeded grid-control pages through the shared Browser and checks each outcome in the
 * rendered HTML or in rows read back with xData. The helpers pull ASP.NET postback names out of
 * single table rows, so a test can post exactly the link it means. RedirectOf does not use
 * Browser: it opens its own HttpClient session, signs in, and stops at the redirect so the
 * Location header can be read. The setup code is shared state that several pages read, so any test
 * that changes it puts the default back in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using framework_business;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The grid control's hand-offs and record buttons on the seeded surfaces: "recordbuttons"
    /// (surface 80 at /pages/recordbuttons), "Profiles" (STUD-1) and "PatientManagement" (SHOU-1).
    /// </summary>
    public class GridControlTests
    {
        /// <summary>
        /// One shared generator gives typed names and addresses a random suffix, so a value from
        /// this run can be told apart from values stored by earlier runs.
        /// </summary>
        private static readonly Random random = new Random();

        #region Helpers

        /// <summary>The postback name of the link matching <paramref name="id"/> in the table row that shows <paramref name="rowText"/>.</summary>
        private static string RowLink(string html, string id, string rowText)
        {
            // Splitting on each opening tr tag (followed by a space or '>') gives one chunk per
            // row, plus the markup before the first row, so a link and the row text are only
            // paired inside the same row.
            foreach (string row in Regex.Split(html, "<tr[ >]"))
            {
                // Rendered links hold the control's full name between HTML-encoded &#39; quotes;
                // [^&]* cannot run past the closing quote, and the name must end in '$' plus id,
                // e.g. a name ending in $ctl03$lnkView for id lnkView.
                Match link = Regex.Match(row, "__doPostBack\\(&#39;([^&]*\\$" + Regex.Escape(id) + ")&#39;");
                // The first row that both shows rowText and holds such a link wins; a row with
                // only one of the two is skipped.
                if (row.Contains(rowText) && link.Success)
                {
                    return link.Groups[1].Value;
                }
            }
            // When no row qualifies, the test fails here with the id and row text instead of
            // posting an empty event target.
            throw new InvalidOperationException("no " + id + " in the row of " + rowText);
        }

        private static string InputValue(Browser browser, string id)
        {
            // Takes the first input whose name ends in '$' plus id, whatever naming-container
            // prefix comes before it, and then reads the value attribute from that tag alone.
            Match input = Regex.Match(browser.Html, "<input[^>]*name=\"[^\"]*\\$" + Regex.Escape(id) + "\"[^>]*>");
            // With no matching input or no value attribute the group is empty, so the result is an
            // empty string, not an error.
            return WebUtility.HtmlDecode(Regex.Match(input.Value, "value=\"([^\"]*)\"").Groups[1].Value);
        }

        private static string TextArea(Browser browser, string id)
        {
            // Singleline lets '.' cross line breaks, so multi-line content is captured; the lazy
            // group stops at the first closing tag, and the content is trimmed before it is
            // decoded.
            return WebUtility.HtmlDecode(Regex.Match(browser.Html, "<textarea[^>]*name=\"[^\"]*\\$" + Regex.Escape(id) + "\"[^>]*>(.*?)</textarea>", RegexOptions.Singleline).Groups[1].Value.Trim());
        }

        private static string Tag(string html, string idEnd)
        {
            // Returns the whole opening tag whose id ends in '_' plus idEnd, optionally followed
            // by '_' and digits, so a test can check the tag's classes or inline style; it is the
            // first such tag in the page, or an empty string.
            return Regex.Match(html, "<[^>]*id=\"[^\"]*_" + Regex.Escape(idEnd) + "(_\\d+)?\"[^>]*>").Value;
        }

        private static void SetSetup(string code)
        {
            // Reads the setup row with recId 1 and writes back only its code; [0] throws if that
            // row is absent. Callers must restore the default code afterwards.
            oSetup setup = (oSetup)xData.GetTypedByCriteriaSpecific("recId", typeof(oSetup), "recId", "1")[0];
            setup.code = code;
            xData.UpdateTyped("recId", "1", typeof(oSetup), setup);
        }

        /// <summary>
        /// Where clicking the row's link sends the browser, read from the redirect itself: the pages
        /// it goes to belong to other modules and are not in this site.
        /// </summary>
        private static string RedirectOf(string canvas, string id, string rowText)
        {
            // A new cookie container gives this client a session separate from any Browser. With
            // AllowAutoRedirect off, the 3xx response is kept, so its Location can be read without
            // fetching a page that this site does not serve.
            using (HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false }) { BaseAddress = new Uri(Browser.Site) })
            {
                // Signing in is done by hand: the user dropdown's option value is found by its
                // label on the home page and posted with the sign-in button, and the session
                // cookie lands in the container.
                string home = client.GetStringAsync("/home").Result;
                string user = Regex.Match(home, "<option[^>]*value=\"(\\d+)\"[^>]*>Ann Admin<").Groups[1].Value;
                PostBack(client, "/home", home, new Dictionary<string, string> { { "ddUser", user }, { "btnSignIn", "Sign in" } });
                string page = client.GetStringAsync("/pages/" + canvas).Result;
                // The row link's postback name becomes __EVENTTARGET, and PostBack adds the page's
                // hidden fields so the server handles the request as a postback of this page.
                HttpResponseMessage response = PostBack(client, "/pages/" + canvas, page, new Dictionary<string, string> { { "__EVENTTARGET", RowLink(page, id, rowText) } });
                // An empty string stands for "no redirect", so an assertion reports a plain value
                // mismatch instead of a null reference.
                return response.Headers.Location == null ? "" : response.Headers.Location.OriginalString;
            }
        }

        private static HttpResponseMessage PostBack(HttpClient client, string path, string html, Dictionary<string, string> values)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            // Only hidden inputs written with type, name, id and value in exactly that order are
            // picked up; their values are HTML-decoded because the page encodes them.
            foreach (Match input in Regex.Matches(html, "<input type=\"hidden\" name=\"([^\"]*)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
            {
                fields[input.Groups[1].Value] = WebUtility.HtmlDecode(input.Groups[2].Value);
            }
            // Caller values are applied last, so they overwrite any hidden field of the same name.
            foreach (KeyValuePair<string, string> v in values)
            {
                fields[v.Key] = v.Value;
            }
            // Every key and value is URL-encoded and the pairs are joined with '&', which is the
            // form body shape a browser sends.
            string body = string.Join("&", fields.Select(f => WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value)));
            // .Result blocks on the async post, because the helper and the tests run
            // synchronously.
            return client.PostAsync(path, new StringContent(body, Encoding.UTF8, "application/x-www-form-urlencoded")).Result;
        }

        #endregion

        [Fact]
        public void GridLinksOpenTheRecordInTheFormOrViewAndCloseReturnsToTheGrid()
        {
            Browser browser = new Browser().SignIn("Ann Admin");

            // Each row link posts back to the same page with a mode query; Close returns to the
            // bare URL, where the other seeded rows are listed again.
            browser.Get("/pages/recordbuttons");
            browser.Post(RowLink(browser.Html, "lnkView", "Mike Moyo"));
            Assert.EndsWith("/pages/recordbuttons?mode=view", browser.Url.ToString());
            Assert.Contains("Mike Moyo", browser.Text);
            browser.Post("btnClose");
            Assert.EndsWith("/pages/recordbuttons", browser.Url.ToString());
            Assert.Contains("Zola Zulu", browser.Text);

            // Edit and Clone both open form mode filled from the row's record, so the name input
            // holds that row's name in either case.
            foreach (string link in new[] { "lnkEdit", "lnkClone" })
            {
                browser.Post(RowLink(browser.Html, link, "Mike Moyo"));
                Assert.EndsWith("/pages/recordbuttons?mode=form", browser.Url.ToString());
                Assert.Equal("Mike Moyo", InputValue(browser, "RecordButtons_Name"));
                browser.Post("btnClose");
                Assert.EndsWith("/pages/recordbuttons", browser.Url.ToString());
            }

            // New opens the same form mode with the name empty, which is what tells it apart from
            // edit and clone.
            browser.Post("btnNew");
            Assert.EndsWith("/pages/recordbuttons?mode=form", browser.Url.ToString());
            Assert.Equal("", InputValue(browser, "RecordButtons_Name"));
        }

        [Fact]
        public void PublishedGridListsByItsDefaultSortAndShowsSavesAndRemovalsAtOnce()
        {
            Browser browser = new Browser().SignIn("Ann Admin");
            browser.Get("/pages/recordbuttons");
            string text = browser.Text;
            // The default sort is checked by comparing where each name first appears in the page
            // text.
            Assert.True(text.IndexOf("Adam Apple") < text.IndexOf("Mike Moyo") && text.IndexOf("Mike Moyo") < text.IndexOf("Zola Zulu"), "sorted by name");

            // The random suffix makes the name unique, so Contains and DoesNotContain only see the
            // record this run made.
            string name = "Nina New " + random.Next(100000, 999999);
            browser.Post("btnNew");
            // browser.Name turns the field id into the name it posts under, so the typed text
            // fills the form's name field.
            browser.Post("btnSave", new Dictionary<string, string> { { browser.Name("RecordButtons_Name"), name } });
            browser.Post("btnClose");
            Assert.Contains(name, browser.Text);

            // The removal is checked twice: on the page the postback returns, and again after a
            // fresh GET, so a stale render cannot hide a row that is still listed.
            browser.Post(RowLink(browser.Html, "lnkRemove", name));
            Assert.DoesNotContain(name, browser.Text);
            browser.Get("/pages/recordbuttons");
            Assert.DoesNotContain(name, browser.Text);
        }

        [Fact]
        public void DictatedFlipsItsValueAndColourAndTheReportStreamsAPdf()
        {
            // Reads the stored flag for item 801, field 803 straight from the data, so the test
            // compares the stored value before and after the click instead of trusting the page.
            Func<bool> dictated = () => xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceFieldData), "surfaceItemId,surfaceFieldID", "801,803").Cast<oSurfaceFieldData>().First().surfaceFieldValueBool;
            bool before = dictated();
            Browser browser = new Browser().SignIn("Ann Admin");
            browser.Get("/pages/recordbuttons");

            browser.Post(RowLink(browser.Html, "PatientInformation_PatientDetails_Dictated", "Adam Apple"));
            Assert.Equal(!before, dictated());
            // Only the row that shows the record is searched, so the button class belongs to that
            // record and not to another row's toggle.
            string row = Regex.Split(browser.Html, "<tr[ >]").First(r => r.Contains("Adam Apple"));
            // The class follows the new value: a flag that was true turns false and shows
            // btn-danger, and a flag that was false turns true and shows btn-success.
            Assert.Contains(before ? "btn-danger" : "btn-success", Tag(row, "PatientInformation_PatientDetails_Dictated"));

            // The report link answers with the file bytes instead of HTML, so the body starts with
            // the PDF signature.
            browser.Post(RowLink(browser.Html, "ProfileHeader_SBFCandidateReport", "Adam Apple"));
            Assert.StartsWith("%PDF", browser.Html);
        }

        [Fact]
        public void CustomerVariantsFilterProfilesHideTheirColumnsAndNameMedicalSchemes()
        {
            Browser browser = new Browser().SignIn("Ann Admin");
            try
            {
                // Each variant is selected by rewriting the setup code before the page is fetched;
                // the finally block puts GLOB-1 back even when an assertion fails.
                SetSetup("STUD-1");
                browser.Get("/pages/profilesactivestudent");
                Assert.Contains("Sipho Student", browser.Text);
                Assert.DoesNotContain("Alma Alumna", browser.Text);
                // The email column is hidden through an inline display:none on both the header and
                // the cell, not left out of the markup, while the name column stays visible.
                Assert.Contains("display:none", Tag(browser.Html, "thProfile_Email"));
                Assert.Contains("display:none", Tag(browser.Html, "tdProfile_Email"));
                Assert.DoesNotContain("display:none", Tag(browser.Html, "thProfile_Name"));

                SetSetup("SHOU-1");
                browser.Get("/pages/patientmanagement");
                Assert.Contains("Government Employees Medical Scheme", browser.Text);
            }
            finally
            {
                SetSetup("GLOB-1");
            }
            // These lines run only after the restore, so they check the label that the default
            // code shows on the same page.
            browser.Get("/pages/patientmanagement");
            Assert.Contains("GEMS8", browser.Text);
        }

        [Fact]
        public void PatientButtonsSignTheVisitInAndOutKeepItWhenReopenedAndCopyTheAddress()
        {
            // Returns the newest visit log of item 820 by descending recId, or null when there is
            // none.
            Func<oMedicalPatientVisitLog> lastVisit = () => xData.GetTypedByCriteriaSpecific("recId", typeof(oMedicalPatientVisitLog), "surfaceItemId", "820", "recId DESC").Cast<oMedicalPatientVisitLog>().FirstOrDefault();
            Browser browser = new Browser().SignIn("Gary General");
            browser.Get("/pages/patientmanagement");
            browser.Post(RowLink(browser.Html, "lnkEdit", "Thandi"));
            // The record starts Pending; one click on the status button moves it to In Progress.
            Assert.Equal("Status: Pending", InputValue(browser, "PatientProfile_PatientStatus"));

            browser.Post("PatientProfile_PatientStatus");
            Assert.Equal("Status: In Progress", InputValue(browser, "PatientProfile_PatientStatus"));
            oMedicalPatientVisitLog visit = lastVisit();
            // The click writes a visit log whose sign-in time falls within the last five minutes
            // and whose sign-out still holds the empty-value year the check expects.
            Assert.True(visit.signInDate > DateTime.Now.AddMinutes(-5) && visit.signOutDate.Year == 1900);

            // Opened again, the view and the form show the visit still open.
            browser.Get("/pages/patientmanagement");
            browser.Post(RowLink(browser.Html, "lnkView", "Thandi"));
            // In view mode the status button is rendered under a btnv-prefixed name, so the lookup
            // differs from the form's.
            Assert.Equal("Status: In Progress", InputValue(browser, "btnvPatientProfile_PatientStatus"));
            browser.Get("/pages/patientmanagement");
            browser.Post(RowLink(browser.Html, "lnkEdit", "Thandi"));
            Assert.Equal("Status: In Progress", InputValue(browser, "PatientProfile_PatientStatus"));
            // While the visit is open the button carries btn-success.
            Assert.Contains("btn-success", Tag(browser.Html, "PatientProfile_PatientStatus"));

            // The second click closes the same visit instead of adding a new one: the newest log
            // keeps its recId and gains a sign-out no earlier than its sign-in.
            browser.Post("PatientProfile_PatientStatus");
            Assert.Equal("Status: Pending", InputValue(browser, "PatientProfile_PatientStatus"));
            Assert.Equal(visit.recId, lastVisit().recId);
            Assert.True(lastVisit().signOutDate >= visit.signInDate);

            string address = random.Next(1, 999) + " Short Road, Durban";
            // The new residential address is posted in the same request as the copy button, so the
            // postal textarea must echo exactly the posted text, not a stored value.
            browser.Post("PatientInformation_PatientDetails_CopyResidentialToPostal", new Dictionary<string, string> { { browser.Name("PatientInformation_PatientDetails_ResidentialAddress"), address } });
            Assert.Equal(address, TextArea(browser, "PatientInformation_PatientDetails_PostalAddress"));
        }

        [Fact]
        public void RecordButtonsOpenMediswitchGoToAccountsAndSalesAndOpenTheComposite()
        {
            Browser browser = new Browser().SignIn("Ann Admin");
            browser.Get("/pages/recordbuttons");
            // This button does not navigate: the response renders the modal and a script line that
            // opens it when the page loads.
            browser.Post(RowLink(browser.Html, "Mediswitch", "Mike Moyo"));
            Assert.Contains("$('#modMediSwitchMSVrecordbuttons').modal();", browser.Html);
            Assert.Contains("id=\"modMediSwitchMSVrecordbuttons\"", browser.Html);

            // Both buttons redirect to pages outside this site, so RedirectOf reads the Location
            // header instead of following it.
            Assert.Equal("/pages/enquiry", RedirectOf("recordbuttons", "Debtors", "Mike Moyo"));
            Assert.Equal("/pages/sales", RedirectOf("recordbuttons", "Sales", "Mike Moyo"));

            // The composite open goes to a separate page, recordbuttonsopen, in view mode with the
            // row's record.
            browser.Post(RowLink(browser.Html, "RecordButtons_Open", "Mike Moyo"));
            Assert.EndsWith("/pages/recordbuttonsopen?mode=view", browser.Url.ToString());
            Assert.Contains("Mike Moyo", browser.Text);
        }
    }
}
