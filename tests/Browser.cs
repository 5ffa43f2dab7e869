/*
 * Drives the running site over HTTP the way a browser would, for tests. Every Get or Post ends in
 * Read, which stores the final URL and HTML. Later calls scrape that stored HTML with regular
 * expressions, so a page must be loaded before Name, Options, Text or Post are used. Post rebuilds
 * the form from FormFields, adds the clicked button or a __EVENTTARGET pair, applies the overrides
 * and sends the result to the form's action. One HttpClient with a cookie container keeps the
 * session across all calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;

namespace Tests
{
    /// <summary>Fetches pages of the running site and posts their form back as a browser does, keeping the session cookie.</summary>
    public class Browser
    {
        public const string Site = "http://127.0.0.1:8080";

        private readonly HttpClient client;

        public string Html { get; private set; } = "";
        public Uri Url { get; private set; }

        public Browser()
        {
            // The shared CookieContainer carries the session cookie from one request to the next.
            // Redirects are followed, so Read sees the page where the request finally landed.
            client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = true });
        }

        public string Get(string path)
        {
            return Read(client.GetAsync(new Uri(new Uri(Site), path)).Result);
        }

        /// <summary>Signs in at /home as the seeded user with this name.</summary>
        public Browser SignIn(string userName)
        {
            Get("/home");
            // Options pairs each option's value with its text, so this matches the user's
            // displayed name and posts that option's value. First throws if the name is not
            // listed.
            string value = Options("ddUser").First(o => o.Value == userName).Key;
            Post("btnSignIn", new Dictionary<string, string> { { Name("ddUser"), value } });
            return this;
        }

        /// <summary>Posts the page's form back: the control whose ID ends in <paramref name="control"/> is clicked
        /// (a submit button is sent by name, anything else as __EVENTTARGET); <paramref name="values"/> override fields by name.
        /// With <paramref name="files"/> the form is posted as multipart/form-data, each file under its input's name.</summary>
        public string Post(string control, IDictionary<string, string> values = null, string argument = "", IEnumerable<(string Name, string FileName, string ContentType, byte[] Content)> files = null)
        {
            List<KeyValuePair<string, string>> fields = FormFields();
            // The first alternative matches a submit or image input whose type comes before its
            // name and captures the name in group 2. The second matches a submit input whose name
            // comes first and captures it in group 3.
            Match button = Regex.Match(Html, "<input[^>]*type=\"(submit|image)\"[^>]*name=\"([^\"]*" + Regex.Escape(control) + ")\"[^>]*>|<input[^>]*name=\"([^\"]*" + Regex.Escape(control) + ")\"[^>]*type=\"submit\"[^>]*>");
            if (button.Success)
            {
                string name = button.Groups[2].Success && button.Groups[2].Value != "" ? button.Groups[2].Value : button.Groups[3].Value;
                fields.Add(new KeyValuePair<string, string>(name, Attribute(button.Value, "value")));
            }
            else
            {
                // A control that already contains "$" is taken as a full UniqueID. Any other
                // control is resolved with Name, which throws if nothing on the page ends in it.
                Set(fields, "__EVENTTARGET", control.Contains("$") ? control : Name(control));
                Set(fields, "__EVENTARGUMENT", argument);
            }
            if (values != null)
            {
                foreach (KeyValuePair<string, string> v in values)
                {
                    // Set removes every existing entry with that name, so an override on a
                    // multi-select leaves exactly one value.
                    Set(fields, v.Key, v.Value);
                }
            }
            Match form = Regex.Match(Html, "<form[^>]*>");
            string action = WebUtility.HtmlDecode(Attribute(form.Value, "action"));
            // An empty action posts back to the current Url. A relative action is resolved against
            // the current Url.
            Uri target = action == "" ? Url : new Uri(Url, action);
            if (files == null)
            {
                // Built by hand: FormUrlEncodedContent refuses values over 64K characters, and a
                // page's view state can be longer.
                string body = string.Join("&", fields.Select(f => WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value)));
                return Read(client.PostAsync(target, new StringContent(body, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded")).Result);
            }
            // The server reads part names and file names only in quotes.
            MultipartFormDataContent multipart = new MultipartFormDataContent();
            foreach (KeyValuePair<string, string> f in fields)
            {
                // Each field name is wrapped in quotes by hand, as the server expects.
                multipart.Add(new StringContent(f.Value), "\"" + f.Key + "\"");
            }
            foreach ((string Name, string FileName, string ContentType, byte[] Content) file in files)
            {
                ByteArrayContent part = new ByteArrayContent(file.Content);
                part.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(file.ContentType);
                multipart.Add(part, "\"" + file.Name + "\"", "\"" + file.FileName + "\"");
            }
            return Read(client.PostAsync(target, multipart).Result);
        }

        /// <summary>The full name (UniqueID) of the field whose name or id ends in <paramref name="id"/>.</summary>
        public string Name(string id)
        {
            // The first alternative needs a "$" or "_" right before the id, so the id "Name" does
            // not match "ctl00$UserName". The second matches an exact name. The regex engine
            // returns whichever match comes first in the page.
            Match m = Regex.Match(Html, "name=\"([^\"]*[$_]" + Regex.Escape(id) + ")\"|name=\"(" + Regex.Escape(id) + ")\"");
            if (m.Success)
            {
                return m.Groups[1].Success && m.Groups[1].Value != "" ? m.Groups[1].Value : m.Groups[2].Value;
            }
            // Controls rendered as links post back through __doPostBack. The quote around the
            // target appears either encoded as &#39; or as a raw apostrophe.
            Match link = Regex.Match(Html, "__doPostBack\\(&#39;([^&]*" + Regex.Escape(id) + ")&#39;|__doPostBack\\('([^']*" + Regex.Escape(id) + ")'");
            if (link.Success)
            {
                return link.Groups[1].Success && link.Groups[1].Value != "" ? link.Groups[1].Value : link.Groups[2].Value;
            }
            throw new InvalidOperationException("no field " + id + " on " + Url);
        }

        /// <summary>The options (value, text) of the select whose name ends in <paramref name="id"/>.</summary>
        public List<KeyValuePair<string, string>> Options(string id)
        {
            // When no select matches, group 1 is empty and the method returns an empty list.
            Match select = Regex.Match(Html, "<select[^>]*name=\"[^\"]*" + Regex.Escape(id) + "\"[^>]*>(.*?)</select>", RegexOptions.Singleline);
            return Regex.Matches(select.Groups[1].Value, "<option[^>]*>(.*?)</option>", RegexOptions.Singleline).Cast<Match>()
                .Select(o => new KeyValuePair<string, string>(WebUtility.HtmlDecode(Attribute(o.Value, "value")), WebUtility.HtmlDecode(o.Groups[1].Value.Trim())))
                .ToList();
        }

        /// <summary>The page's text without its tags, for asserting what a user reads.</summary>
        public string Text
        {
            get
            {
                // Script and style blocks are removed first, so their code does not show up as
                // readable text.
                string body = Regex.Replace(Html, "<script.*?</script>|<style.*?</style>", " ", RegexOptions.Singleline);
                // Tags become spaces before entities are decoded. Whitespace runs are then
                // collapsed to single spaces, so assertions can compare against plain phrases.
                return Regex.Replace(WebUtility.HtmlDecode(Regex.Replace(body, "<[^>]+>", " ")), "\\s+", " ");
            }
        }

        private string Read(HttpResponseMessage response)
        {
            // This is the URI of the final request after any redirects. Post uses it to resolve
            // relative form actions.
            Url = response.RequestMessage.RequestUri;
            Html = response.Content.ReadAsStringAsync().Result;
            if (!response.IsSuccessStatusCode)
            {
                // Html is stored before the status check, so the server's error page is included
                // in the exception message.
                throw new InvalidOperationException((int)response.StatusCode + " from " + Url + "\n" + Html);
            }
            return Html;
        }

        private List<KeyValuePair<string, string>> FormFields()
        {
            List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
            // Every input on the page is scanned, not only those inside the form.
            foreach (Match input in Regex.Matches(Html, "<input[^>]*>"))
            {
                string type = Attribute(input.Value, "type").ToLowerInvariant();
                string name = Attribute(input.Value, "name");
                // Buttons are left out because Post adds only the one that was clicked. File
                // inputs are left out because Post sends files separately.
                if (name == "" || type == "submit" || type == "button" || type == "image" || type == "file")
                {
                    continue;
                }
                if ((type == "checkbox" || type == "radio") && !Regex.IsMatch(input.Value, "\\schecked"))
                {
                    continue;
                }
                string value = Attribute(input.Value, "value");
                // An unchecked box was skipped above. A checked box with no value attribute posts
                // "on", the same default a browser uses.
                fields.Add(new KeyValuePair<string, string>(name, type == "checkbox" && value == "" ? "on" : WebUtility.HtmlDecode(value)));
            }
            foreach (Match select in Regex.Matches(Html, "<select[^>]*>.*?</select>", RegexOptions.Singleline))
            {
                string name = Attribute(Regex.Match(select.Value, "<select[^>]*>").Value, "name");
                List<string> options = Regex.Matches(select.Value, "<option[^>]*>").Cast<Match>().Select(o => o.Value).ToList();
                List<string> chosen = options.Where(o => Regex.IsMatch(o, "\\sselected")).ToList();
                // A single select with no option selected posts its first option. A multiple
                // select posts nothing in that case. The "multiple" test looks at the select's
                // whole text, option text included.
                if (chosen.Count == 0 && options.Count > 0 && !select.Value.Contains("multiple"))
                {
                    chosen.Add(options[0]);
                }
                fields.AddRange(chosen.Select(o => new KeyValuePair<string, string>(name, WebUtility.HtmlDecode(Attribute(o, "value")))));
            }
            foreach (Match area in Regex.Matches(Html, "<textarea[^>]*>(.*?)</textarea>", RegexOptions.Singleline))
            {
                // All leading line breaks are dropped, which covers the newline that a browser
                // ignores after the opening textarea tag.
                fields.Add(new KeyValuePair<string, string>(Attribute(area.Value, "name"), WebUtility.HtmlDecode(area.Groups[1].Value.TrimStart('\r', '\n'))));
            }
            return fields;
        }

        private static void Set(List<KeyValuePair<string, string>> fields, string name, string value)
        {
            // Removing every existing entry first guarantees that exactly one pair with this name
            // is sent.
            fields.RemoveAll(f => f.Key == name);
            fields.Add(new KeyValuePair<string, string>(name, value));
        }

        private static string Attribute(string tag, string name)
        {
            // Only double-quoted attributes preceded by whitespace are found, and only the first
            // one. The name is not escaped. A missing attribute gives "".
            Match m = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"");
            return m.Success ? m.Groups[1].Value : "";
        }
    }
}
