/*
 * Shared helpers for the web pages: session checks, date parsing and age arithmetic, money and
 * text formatting, image resizing, HTML-to-PDF conversion with the wkhtmltopdf program, and
 * turning DataTable rows into typed objects by reflection. The three resize methods read the
 * source into memory through LoadImage, work out a target size or crop rectangle, and pass both to
 * SaveScaled, which draws the picture and re-encodes it in the source's format. The table
 * converters map columns to properties once per table in MapColumns, then build each row with
 * ConvertRow and ConvertValue, so the serial and parallel versions share one read-only map. The
 * only shared mutable state is the locked Random.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using framework_business;

namespace framework_library
{
    public static class utils
    {
        #region Session

        // An empty value counts as not set.
        public static bool verifySession(string key)
        {
            HttpContext context = HttpContext.Current;
            // The checks short-circuit left to right, so Session is never touched without a
            // request context. It is false on a background thread with no HttpContext, with
            // session state off, or when the key is missing.
            return context != null && context.Session != null && context.Session[key] != null && context.Session[key].ToString() != "";
        }

        public static void disposeSession(string key)
        {
            HttpContext context = HttpContext.Current;
            // Without a context or session this does nothing, and removing a key that is not there
            // is harmless, so it can be called unconditionally.
            if (context != null && context.Session != null)
            {
                context.Session.Remove(key);
            }
        }

        #endregion

        #region Dates

        // The form's date boxes hold dd/MM/yyyy; a year-only field is sent as "yyyy/01/01".
        private static readonly string[] dateFormats = { "dd/MM/yyyy", "d/M/yyyy", "yyyy/MM/dd", "yyyy/M/d" };

        public static DateTime formatStringToDate(string value)
        {
            // The text is trimmed first and must match one of the four patterns exactly. Anything
            // else throws FormatException, and null throws at Trim. Single-digit day and month are
            // accepted in either order of parts, so "5/3/2020" and "2020/3/5" both parse.
            return DateTime.ParseExact(value.Trim(), dateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None);
        }

        public static string fixDate(DateTime value)
        {
            // The invariant culture keeps "/" and ":" as written; under another culture the "/" in
            // a custom format would become that culture's date separator. Hours are 24-hour.
            return value.ToString("dd/MM/yyyy HH:mm", CultureInfo.InvariantCulture);
        }

        public static oAge FormatAge(DateTime birthDate, DateTime onDate)
        {
            int years = onDate.Year - birthDate.Year;
            // This subtracts a year when this year's birthday is still ahead. Born on 15 March, on
            // 14 March 24 years later the count starts at 24 and drops to 23. AddYears moves a 29
            // February birthday to 28 February in other years, so such a person gains the year on
            // the 28th.
            if (onDate.Date < birthDate.Date.AddYears(years))
            {
                years--;
            }
            return new oAge { years = years };
        }

        /// <summary>The birth date held in a South African ID number: its first six digits are YYMMDD.</summary>
        public static DateTime FormatBirthdayFromID(string idNumber)
        {
            // Substring throws when the number has fewer than six characters, and int.Parse throws
            // on non-digits.
            int yy = int.Parse(idNumber.Substring(0, 2));
            int month = int.Parse(idNumber.Substring(2, 2));
            int day = int.Parse(idNumber.Substring(4, 2));
            // The number has no century: a date that would lie in the future is from the 1900s.
            DateTime birthday = new DateTime(2000 + yy, month, day);
            if (birthday > DateTime.Today)
            {
                birthday = birthday.AddYears(-100);
            }
            return birthday;
        }

        #endregion

        #region Text

        /// <summary>Two decimals; with prefix, in rand ("R 1,234.50") for display. Without it the text parses back as a number.</summary>
        public static string returnFormattedDecimal(string value, bool prefix = true)
        {
            decimal number;
            // The input is read with the current culture's separators. Text that is not a number,
            // and null, come back unchanged.
            if (!decimal.TryParse(value, NumberStyles.Number, CultureInfo.CurrentCulture, out number))
            {
                return value;
            }
            if (prefix)
            {
                // The display form always uses comma grouping and a dot decimal. "1234.5" gives "R
                // 1,234.50".
                return "R " + number.ToString("#,##0.00", CultureInfo.InvariantCulture);
            }
            // Without the prefix the current culture is kept, so decimal.TryParse on the same
            // server reads the text back; there is no grouping to get in the way.
            return number.ToString("0.00", CultureInfo.CurrentCulture);
        }

        /// <summary>Keeps letters, digits, underscores and spaces, so the result can name a field, a control and a column.</summary>
        public static string stripCharacters(string value)
        {
            // Null becomes an empty result. "first-name (2)" becomes "firstname 2".
            return Regex.Replace(value ?? "", "[^A-Za-z0-9_ ]", "");
        }

        /// <summary>
        /// A single instance is shared by all requests; Random is not thread-safe, hence the lock
        /// in RandomString.
        /// </summary>
        private static readonly Random random = new Random();

        /// <summary>
        /// This makes size letters drawn from A to Z only, lower-cased on request. A size of 0
        /// gives an empty string, and a negative size throws in the StringBuilder constructor.
        /// </summary>
        public static string RandomString(int size, bool lowerCase)
        {
            StringBuilder builder = new StringBuilder(size);
            lock (random)
            {
                for (int i = 0; i < size; i++)
                {
                    builder.Append((char)('A' + random.Next(26)));
                }
            }
            return lowerCase ? builder.ToString().ToLowerInvariant() : builder.ToString();
        }

        #endregion

        #region Files and images

        public static void validateFolder(string path)
        {
            // Directory.CreateDirectory also creates any missing parent folders.
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        /// <summary>Scales the image to the given width, keeping its proportions.</summary>
        public static void ResizeImage(string sourcePath, string targetFolder, string fileName, int width, bool highQuality, bool deleteSource = false)
        {
            using (Image source = LoadImage(sourcePath))
            {
                // The height keeps the aspect ratio and is rounded. An 800x600 image at width 400
                // becomes 400x300. A width of 0 gives a height of 0, which SaveScaled raises to 1.
                int height = (int)Math.Round(source.Height * (double)width / source.Width);
                SaveScaled(source, new Rectangle(0, 0, source.Width, source.Height), width, height, highQuality, Path.Combine(targetFolder, fileName));
            }
            // The source is deleted only after a successful save; an exception in loading or
            // saving leaves it in place.
            if (deleteSource)
            {
                File.Delete(sourcePath);
            }
        }

        /// <summary>Fills exactly width x height: scales the image to cover it and cuts the overflow evenly from both sides.</summary>
        public static void ResizeCropImagePrecise(string sourcePath, string targetFolder, string fileName, int width, int height, bool deleteSource)
        {
            using (Image source = LoadImage(sourcePath))
            {
                // The larger of the two ratios makes the scaled image cover both sides of the
                // target. Then the source area that maps onto the target is cut from the centre.
                double scale = Math.Max((double)width / source.Width, (double)height / source.Height);
                int cropWidth = Math.Min(source.Width, (int)Math.Round(width / scale));
                int cropHeight = Math.Min(source.Height, (int)Math.Round(height / scale));
                // For 1000x500 into 200x200, the scale is max(0.2, 0.4) = 0.4, and the crop is
                // 500x500 at x 250, y 0, i.e. the middle of the picture. The Min calls keep
                // rounding from pushing the crop past the source edges.
                Rectangle crop = new Rectangle((source.Width - cropWidth) / 2, (source.Height - cropHeight) / 2, cropWidth, cropHeight);
                // Smoothing is always on here, whatever the caller wants.
                SaveScaled(source, crop, width, height, true, Path.Combine(targetFolder, fileName));
            }
            if (deleteSource)
            {
                File.Delete(sourcePath);
            }
        }

        /// <summary>Scales the image down to maxWidth when it is wider, keeping its proportions; a narrower image keeps its size.</summary>
        public static void ResizeImageMaxWidth(string sourcePath, string targetFolder, string fileName, bool highQuality, bool deleteSource, int maxWidth)
        {
            using (Image source = LoadImage(sourcePath))
            {
                // 1200x900 with maxWidth 800 becomes 800x600. 600x400 stays 600x400 but is still
                // redrawn and re-encoded.
                int width = Math.Min(source.Width, maxWidth);
                int height = (int)Math.Round(source.Height * (double)width / source.Width);
                SaveScaled(source, new Rectangle(0, 0, source.Width, source.Height), width, height, highQuality, Path.Combine(targetFolder, fileName));
            }
            if (deleteSource)
            {
                File.Delete(sourcePath);
            }
        }

        // Read through memory so that the source file is not held open while it is deleted or overwritten.
        private static Image LoadImage(string path)
        {
            // GDI+ needs the stream to stay open for as long as the image lives, so the
            // MemoryStream is left undisposed and goes with the image.
            return Image.FromStream(new MemoryStream(File.ReadAllBytes(path)));
        }

        private static void SaveScaled(Image source, Rectangle sourceArea, int width, int height, bool highQuality, string targetPath)
        {
            // The Bitmap constructor throws on a zero size, so each side is kept at least 1 pixel.
            using (Bitmap target = new Bitmap(Math.Max(1, width), Math.Max(1, height)))
            {
                using (Graphics graphics = Graphics.FromImage(target))
                {
                    if (highQuality)
                    {
                        graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        graphics.SmoothingMode = SmoothingMode.HighQuality;
                        graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
                    }
                    // The source rectangle is stretched onto the whole target, which is what does
                    // the scaling and cropping.
                    graphics.DrawImage(source, new Rectangle(0, 0, target.Width, target.Height), sourceArea, GraphicsUnit.Pixel);
                }
                // The format comes from the source image, not from the target file name's
                // extension.
                target.Save(targetPath, SaveFormat(source.RawFormat));
            }
        }

        private static ImageFormat SaveFormat(ImageFormat sourceFormat)
        {
            // Png, Gif and Bmp keep their format; every other source, including TIFF or an unknown
            // format, is written as JPEG.
            if (sourceFormat.Equals(ImageFormat.Png)) return ImageFormat.Png;
            if (sourceFormat.Equals(ImageFormat.Gif)) return ImageFormat.Gif;
            if (sourceFormat.Equals(ImageFormat.Bmp)) return ImageFormat.Bmp;
            return ImageFormat.Jpeg;
        }

        /// <summary>Writes the HTML to a PDF file with wkhtmltopdf; true when the file was made.</summary>
        public static bool ConvertHTMLToPDFFile(string html, string pdfPath)
        {
            // A new GUID file name in the temp folder keeps concurrent conversions from
            // overwriting each other's input.
            string htmlPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".html");
            try
            {
                // The file is written as UTF-8 without a byte-order mark, matching the --encoding
                // utf-8 passed to the converter.
                File.WriteAllText(htmlPath, html, new UTF8Encoding(false));
                ProcessStartInfo start = new ProcessStartInfo("wkhtmltopdf", "--quiet --encoding utf-8 \"" + htmlPath + "\" \"" + pdfPath + "\"");
                // This must be false for EnvironmentVariables to apply to the child process. It
                // also means "wkhtmltopdf" is looked up on the PATH. When it is missing,
                // Process.Start throws, and the finally block still removes the temp file.
                start.UseShellExecute = false;
                // No display on the server: Qt draws off screen.
                start.EnvironmentVariables["QT_QPA_PLATFORM"] = "offscreen";
                using (Process process = Process.Start(start))
                {
                    // This waits with no time limit, so the request blocks until the converter
                    // exits.
                    process.WaitForExit();
                    // A zero exit code alone is not trusted; the PDF must also exist.
                    return process.ExitCode == 0 && File.Exists(pdfPath);
                }
            }
            finally
            {
                File.Delete(htmlPath);
            }
        }

        #endregion

        #region Data tables

        /// <summary>One object of type t per row; columns fill the properties of the same name (any case). Empty cells leave the property's default.</summary>
        public static ArrayList ConvertDataTableToList(DataTable table, Type t)
        {
            // The map is built once and reused for every row. An empty table gives an empty list,
            // and t must have a public parameterless constructor.
            PropertyInfo[] map = MapColumns(table, t);
            ArrayList list = new ArrayList(table.Rows.Count);
            foreach (DataRow row in table.Rows)
            {
                list.Add(ConvertRow(row, t, map));
            }
            return list;
        }

        /// <summary>As ConvertDataTableToList, converting the rows in parallel; the list keeps the rows' order.</summary>
        public static ArrayList ConvertDataTableToListParallel(DataTable table, Type t)
        {
            PropertyInfo[] map = MapColumns(table, t);
            // The rows are converted on several threads. They only read the shared map and each
            // builds its own object. AsOrdered keeps the result in row order.
            object[] items = table.Rows.Cast<DataRow>().AsParallel().AsOrdered().Select(row => ConvertRow(row, t, map)).ToArray();
            return new ArrayList(items);
        }

        private static PropertyInfo[] MapColumns(DataTable table, Type t)
        {
            PropertyInfo[] map = new PropertyInfo[table.Columns.Count];
            for (int i = 0; i < table.Columns.Count; i++)
            {
                // Each slot lines up with the column of the same index. A column with no writable
                // property of that name leaves its slot null and is ignored. With IgnoreCase, two
                // properties that differ only in case make GetProperty throw
                // AmbiguousMatchException.
                PropertyInfo property = t.GetProperty(table.Columns[i].ColumnName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (property != null && property.CanWrite)
                {
                    map[i] = property;
                }
            }
            return map;
        }

        private static object ConvertRow(DataRow row, Type t, PropertyInfo[] map)
        {
            object item = Activator.CreateInstance(t);
            for (int i = 0; i < map.Length; i++)
            {
                object value = row[i];
                // The cell is skipped for an unmapped column or a database null. It is also
                // skipped for an empty string going to a non-string property, which would
                // otherwise fail to convert. A string property does receive the empty string.
                if (map[i] == null || value == DBNull.Value || (value is string && (string)value == "" && map[i].PropertyType != typeof(string)))
                {
                    continue;
                }
                map[i].SetValue(item, ConvertValue(value, map[i].PropertyType), null);
            }
            return item;
        }

        private static object ConvertValue(object value, Type target)
        {
            // A value that already has the property's type is assigned as it is.
            if (target.IsInstanceOfType(value))
            {
                return value;
            }
            if (target == typeof(bool) && value is string)
            {
                string text = (string)value;
                // "1" and "0" are read as true and false. Anything else goes to bool.Parse, which
                // accepts "true" or "false" in any case and throws on other text.
                return text == "1" || (text != "0" && bool.Parse(text));
            }
            if (target == typeof(string))
            {
                // Non-string cells are turned into text with the invariant culture, so a number
                // keeps a dot decimal.
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            // All other types go through Convert.ChangeType with the invariant culture, so "12.50"
            // is read with a dot decimal whatever the server culture. A value that cannot convert
            // throws and stops the whole conversion.
            return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }

        #endregion
    }
}
