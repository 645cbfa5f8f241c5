/*
 * Formats a duration in seconds as [h:][mm:]ss[.mmm] text, with a minus for negative values and a
 * plus for positive gaps. The short overload leaves out unneeded fields but pads the milliseconds,
 * so 3725.5 gives 1:02:05.500.
 */
using System;

namespace TalsaZo.Utils
{
    class TimingUtil
    {
        public static string timingToString(float seconds, bool isGap)
        {
            return timingToString(seconds, isGap, false, true, true);
        }

        public static string timingToString(float seconds, bool isGap, bool allDigits, bool showMilli, bool padMilli)
        {
            string result;
            // Zero never gets a sign. A negative value gets a minus even as a gap and is made
            // positive before the split below.
            if (isGap && seconds > 0)
            {
                result = "+";
            }
            else if (seconds < 0)
            {
                result = "-";
                seconds = -seconds;
            }
            else
            {
                result = "";
            }

            // Rounding first lets a value such as 59.9996 carry into the minute and read 1:00.000,
            // instead of leaving 1000 milliseconds.
            seconds = (float)Math.Round(seconds, 3);
            int min = (int)(seconds / 60);
            int hour = min / 60;
            min = min % 60;
            // Rounded again to remove float error left by the subtraction before the fraction
            // becomes milliseconds.
            seconds = (float)Math.Round(seconds - (hour * 3600 + min * 60), 3);
            int millis = (int)Math.Round((seconds - Math.Floor(seconds)) * 1000);
            seconds = (int)seconds;

            //hh
            if (allDigits || hour > 0)
            {
                result += hour + ":";
            }
            //mm:
            if (min > 0 || hour > 0)
            {
                // Minutes get a leading zero only when hours are shown or all digits are
                // requested.
                if ((allDigits || hour > 0) && min < 10)
                    result += "0";
                result += min + ":";
            }
            else if (allDigits)
            {
                result += "00:";
            }

            if ((allDigits || hour > 0 || min > 0) && seconds < 10)
            {
                result += "0";
            }
            result += seconds;

            if (showMilli)
            {
                if (allDigits || padMilli)
                {
                    //.mmm
                    result += ".";
                    if (millis < 10)
                    {
                        result += "00";
                    }
                    else if (millis < 100)
                    {
                        result += "0";
                    }
                    result += millis;
                }
                else
                {
                    // Unpadded, only the trailing zeros of the milliseconds are dropped.
                    if (millis > 0)
                    {
                        // With padMilli false, 65.25 gives 250 milliseconds, which is shown as
                        // 1:05.25, and zero milliseconds add nothing at all.
                        result += "." + millis.ToString("000").TrimEnd('0');
                    }
                }
            }

            return result;
        }
    }
}
