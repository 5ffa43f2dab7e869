using System.Configuration;
using System.IO;
using System.Net.Configuration;
using System.Net.Mail;
using System.Web;

namespace framework_library
{
    internal static class mailSender
    {
        /// <summary>
        /// Sends through SmtpClient. Mono's SmtpClient ignores the deliveryMethod in the config and
        /// takes only an absolute pickup folder, so a pickup folder set in web.config is applied
        /// here, relative to the site root.
        /// </summary>
        internal static void Send(MailMessage message)
        {
            SmtpSection smtp = ConfigurationManager.GetSection("system.net/mailSettings/smtp") as SmtpSection;
            using (SmtpClient client = new SmtpClient())
            {
                if (smtp != null && smtp.DeliveryMethod == SmtpDeliveryMethod.SpecifiedPickupDirectory)
                {
                    string folder = smtp.SpecifiedPickupDirectory.PickupDirectoryLocation;
                    if (!Path.IsPathRooted(folder))
                    {
                        folder = Path.Combine(HttpRuntime.AppDomainAppPath ?? "", folder);
                    }
                    Directory.CreateDirectory(folder);
                    client.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
                    client.PickupDirectoryLocation = folder;
                }
                client.Send(message);
            }
        }
    }
}
