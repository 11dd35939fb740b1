using System;

namespace ReadyNasMonitor.Logic.Utils
{
    /// <summary>
    /// Compares and rounds doubles without being misled by tiny representation errors.
    /// </summary>
    public static class DoubleUtil
    {
        /// <summary>
        /// Relative difference under which two doubles are taken as equal
        /// </summary>
        private const double Epsilon = 1e-10;

        /// <summary>
        /// Returns true when both values are equal or nearly so
        /// </summary>
        public static bool AreClose(this double value1, double value2)
        {
            if (value1 == value2)
            {
                return true;
            }

            double scale = Math.Max(1.0, Math.Max(Math.Abs(value1), Math.Abs(value2)));
            return Math.Abs(value1 - value2) <= Epsilon * scale;
        }

        /// <summary>
        /// Returns the value rounded to the given number of decimals
        /// </summary>
        public static double Clean(this double value, int decimals)
        {
            return Math.Round(value, decimals, MidpointRounding.AwayFromZero);
        }

        public static bool LessThan(this double value1, double value2)
        {
            return value1 < value2 && !AreClose(value1, value2);
        }

        public static bool GreaterThan(this double value1, double value2)
        {
            return value1 > value2 && !AreClose(value1, value2);
        }

        public static bool LessThanOrClose(this double value1, double value2)
        {
            return value1 < value2 || AreClose(value1, value2);
        }

        public static bool GreaterThanOrClose(this double value1, double value2)
        {
            return value1 > value2 || AreClose(value1, value2);
        }
    }
}
