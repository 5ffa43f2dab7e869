/*
 * Sends the surface's admin address an HTML mail when a record is saved. The mail holds a heading
 * line, the record's value tables built by surfaceRecord, and a link. The surface title, user name
 * and address are HTML-encoded before they enter the body; the rendered tables are appended as
 * returned.
 */
using System;
using System.Globalization;
using System.Net.Mail;
using System.Text;
using System.Web;
using framework_business;

namespace framework_library
{
    public static class xSurfaceCustomAction
    {
        /// <summary>
        /// The "Surface Save" action: mails the admin address that the record was saved, with its
        /// values and a link to the site. The last argument is 0 at the only caller and not used.
        /// </summary>
        public static void SurfaceSave(oSurface surfaceApp, oSurfaceItem item, int userId, string webAddress, string adminEmail, string fromEmail, int option)
        {
            string userName = "";
            // Only the last user returned sets the name. When userId matches no user, the name
            // stays empty.
            foreach (oUser user in xData.GetTypedByCriteriaSpecific("recId", typeof(oUser), "recId", userId.ToString(), "", "pal_", false))
            {
                userName = user.name;
            }
            // The surface's display text is used when it is set, and its name otherwise.
            string title = surfaceApp.surface != "" ? surfaceApp.surface : surfaceApp.name;

            StringBuilder body = new StringBuilder();
            body.Append("<html><body><p>").Append(HttpUtility.HtmlEncode(title)).Append(": record ").Append(item.recId)
                .Append(" was saved by ").Append(HttpUtility.HtmlEncode(userName))
                .Append(" on ").Append(DateTime.Now.ToString("dd/MM/yyyy HH:mm", CultureInfo.InvariantCulture)).Append(".</p>");
            body.Append(surfaceRecord.RenderTables(surfaceRecord.ReadValues(surfaceApp.recId, item.recId)));
            body.Append("<p><a href=\"").Append(HttpUtility.HtmlAttributeEncode(webAddress)).Append("\">")
                .Append(HttpUtility.HtmlEncode(webAddress)).Append("</a></p></body></html>");

            // The MailMessage constructor throws FormatException on a badly formed address. The
            // using block disposes the message after the send call.
            using (MailMessage message = new MailMessage(fromEmail, adminEmail))
            {
                message.Subject = title + " saved: record " + item.recId;
                message.Body = body.ToString();
                message.IsBodyHtml = true;
                // UTF-8 is set for both subject and body, so non-ASCII text in titles and values
                // survives.
                message.SubjectEncoding = Encoding.UTF8;
                message.BodyEncoding = Encoding.UTF8;
                mailSender.Send(message);
            }
        }
    }
}
