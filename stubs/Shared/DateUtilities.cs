// Stand-in for the shared SharedKernel library: the date helper the DAL calls.
using System;
using System.Globalization;

namespace SharedKernel.Global.Helper
{
    public static class DateUtilities
    {
        /// <summary>The Um al-Qura (Hijri) date as yyyy/MM/dd.</summary>
        public static string ConvertDateToHijri(DateTime date)
        {
            var calendar = new UmAlQuraCalendar();
            return $"{calendar.GetYear(date):0000}/{calendar.GetMonth(date):00}/{calendar.GetDayOfMonth(date):00}";
        }
    }
}
