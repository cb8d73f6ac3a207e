/*
 * Builds a string of the requested length from random digits, each drawn from a new generator
 * seeded by a new GUID hash; zero or negative length gives an empty string.
 */
using System;

namespace JalveRen.String
{
    public class StringHelper
    {
        public static string GetRandomNumber(int length)
        {
            string result = string.Empty;

            for (int i = 1; i <= length; i++)
            {
                Random random = new Random(Guid.NewGuid().GetHashCode());
                result += random.Next(9);
            }

            return result;
        }
    }
}
