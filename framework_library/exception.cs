using System;
using System.IO;
using System.Web;
using framework_business;

namespace framework_library
{
    public static class exception
    {
        private static readonly object logLock = new object();

        /// <summary>
        /// Appends the error to ~/App_Data/errors.log and keeps its summary in Application["lastError"]
        /// for the error page. With logStack the whole exception (stack, inner exceptions) is logged.
        /// Never throws: every caller goes on to redirect to /error.
        /// </summary>
        public static void HandleException(string area, string method, Exception ex, object user, bool logStack = false)
        {
            try
            {
                oUser signedIn = user as oUser;
                string who = signedIn != null ? signedIn.recId + " " + signedIn.name : Convert.ToString(user);
                string summary = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + area + " " + method + ": "
                    + (ex == null ? "" : ex.GetType().Name + ": " + ex.Message);
                string entry = summary + " (user " + who + ")" + Environment.NewLine;
                if (logStack && ex != null)
                {
                    entry += ex + Environment.NewLine;
                }

                HttpContext context = HttpContext.Current;
                string logPath = context != null
                    ? context.Server.MapPath("~/App_Data/errors.log")
                    : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data", "errors.log");
                lock (logLock)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(logPath));
                    File.AppendAllText(logPath, entry);
                }
                if (context != null)
                {
                    context.Application["lastError"] = summary;
                }
            }
            catch
            {
            }
        }
    }
}
