/*
 * Replaces an inspection date string with an expiry notice when the date is more than one year
 * before today.
 */
using System;
using System.Globalization;

namespace JalsaVex.Helpers
{
    public static class OldControls
    {
        public static string MaskOldControl(string date)
        {
            DateTime lastControlDate;
            DateTime limitDateControl = DateTime.Today.AddYears(-1);
            // Parses the last 10 characters in the French day-first format. An unparsable tail
            // leaves MinValue, so it also yields the notice.
            DateTime.TryParse(date.Substring((date.Length - 10)), new CultureInfo("fr-FR"), DateTimeStyles.None, out lastControlDate);
            if (lastControlDate < limitDateControl)
            {
                return "Contrôle dépassé";
            }
            return date;
        }
    }
}
