/*
 * Integer helpers that test whether a value lies strictly between two borders, and that clamp a
 * position into an inclusive range.
 */
using System;
using System.Linq;

namespace Synetors.Reports.Engine.Data
{
    internal static class IntRangeExtensions
    {
        public static bool Between(this int value, int leftBorder, int rightBorder)
        {
            // Both borders are excluded, so 0.Between(0, 10) is false.
            return leftBorder < value && value < rightBorder;
        }

        public static int MoveTo(this int value, int position, int leftBorder, int rightBorder)
        {
            DataContract.NotNull(value, "value");

            // Only position is clamped; the starting value does not affect the result.
            return Checked(position, leftBorder, rightBorder);
        }

        public static int MoveBy(this int value, int amount, int leftBorder, int rightBorder)
        {
            return Checked(value + amount, leftBorder, rightBorder);
        }

        public static int Checked(this int value, int leftBorder, int rightBorder)
        {
            // The clamp is inclusive: 15 with borders 0 and 10 gives 10. If leftBorder exceeds
            // rightBorder, the result is rightBorder.
            return Math.Min(rightBorder, Math.Max(leftBorder, value));
        }
    }
}
