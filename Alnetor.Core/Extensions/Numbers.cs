/*
 * Rounding and percentage helpers for decimals, plus zero-padding for small integers.
 */
using System;

namespace Alnetor.Core.Extensions
{
    public static class Numbers
    {
        public static int ToRoundedInt(this decimal d)
        {
            // Midpoints round away from zero: 2.5 gives 3 and -2.5 gives -3.
            return (int) Math.Round(d, 0, MidpointRounding.AwayFromZero);
        }

        public static int FracToIntegerPerc(this decimal d)
        {
            // Rounds to a whole percent before the cast, so 0.125 gives 13.
            return (int) d.FracToDecimalPerc(0);
        }

        public static decimal FracToDecimalPerc(this decimal d, int decimals)
        {
            // Scales a fraction to percent, then rounds: 0.1234 with 1 decimal gives 12.3.
            return Math.Round(d*100, decimals, MidpointRounding.AwayFromZero);
        }

        public static string ToMisNumber(this int i)
        {
            // 0 to 999 pad to four digits, so 42 becomes "0042"; negatives and 1000 or more are
            // left unpadded.
            if (i < 1000 && i >= 0)
            {
                return i.ToString().PadLeft(4, '0');
            }

            return i.ToString();
        }
    }
}
