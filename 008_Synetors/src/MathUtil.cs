/*
 * Min and Max fold their arguments pairwise through Math.Min and Math.Max. Clamp bounds a value
 * between two limits.
 */
using System;

namespace Synetors
{
    /// <summary>
    /// Small numeric helpers of the chart code.
    /// </summary>
    public static class MathUtil
    {
        public static double Min(params double[] values)
        {
            // At least one value is needed: an empty array throws IndexOutOfRangeException here.
            var result = values[0];
            for (int i = 1; i < values.Length; i++)
                result = Math.Min(result, values[i]);
            return result;
        }

        public static double Max(params double[] values)
        {
            var result = values[0];
            for (int i = 1; i < values.Length; i++)
                result = Math.Max(result, values[i]);
            return result;
        }

        public static double Clamp(double value, double minimum, double maximum)
        {
            // The lower limit wins when the limits cross: Clamp(5, 10, 0) gives 10.
            return Math.Max(minimum, Math.Min(maximum, value));
        }
    }
}
