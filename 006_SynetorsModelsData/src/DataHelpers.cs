namespace Synetors.Models.Data
{
    internal static class DataHelpers
    {
        /// <summary>
        /// Returns the smallest prime number that is not less than <paramref name="min"/>, used as a
        /// hash table size.
        /// </summary>
        public static int GetPrime(int min)
        {
            for (int candidate = min < 2 ? 2 : min; ; candidate++)
            {
                if (IsPrime(candidate))
                    return candidate;
            }
        }

        private static bool IsPrime(int value)
        {
            if (value < 4)
                return value >= 2;

            if (value % 2 == 0)
                return false;

            for (int divisor = 3; divisor <= value / divisor; divisor += 2)
            {
                if (value % divisor == 0)
                    return false;
            }

            return true;
        }
    }
}
