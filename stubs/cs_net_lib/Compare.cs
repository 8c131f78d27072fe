// Stand-in for cs_net_lib, the maker's helper library, which no registry serves: only what the
// program calls.
using System;

namespace cs_net_lib
{
    /// <summary>
    /// Compares doubles with a small tolerance, so values that differ by less than it are equal.
    /// </summary>
    public static class Compare
    {
        private const double TOLERANCE = 0.0001;  //!< largest difference that still counts as equal

        public static bool EQ(double first, double second)
        {
            return Math.Abs(first - second) < TOLERANCE;
        }

        public static bool NE(double first, double second)
        {
            return !EQ(first, second);
        }

        public static bool GT(double first, double second)
        {
            return first - second >= TOLERANCE;
        }

        public static bool GE(double first, double second)
        {
            return !LT(first, second);
        }

        public static bool LT(double first, double second)
        {
            return second - first >= TOLERANCE;
        }

        public static bool LE(double first, double second)
        {
            return !GT(first, second);
        }
    }
}
