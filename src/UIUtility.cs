using System;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;

namespace CasinoGames
{
    public static class UIUtility
    {
        /// <summary>
        /// An amount as text: whole amounts without decimals ("250"), others with two ("12.50").
        /// The amount is rounded to cents first, so 49.999 shows as "50".
        /// </summary>
        public static string MakeString(double amount)
        {
            double rounded = Math.Round(amount, 2);
            if (rounded == Math.Floor(rounded))
            {
                return rounded.ToString("0", CultureInfo.InvariantCulture);
            }
            return rounded.ToString("0.00", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Exactly ten digits.
        /// </summary>
        public static bool IsValidMobileNo(string mobileNo)
        {
            return !string.IsNullOrEmpty(mobileNo) && Regex.IsMatch(mobileNo, "^[0-9]{10}$");
        }

        /// <summary>
        /// A readable copy of the texture, the same size and pixels, that can be encoded to PNG.
        /// </summary>
        public static Texture2D DuplicateTexture(Texture2D source)
        {
            Texture2D copy = new Texture2D(source.width, source.height);
            copy.SetPixels32(source.GetPixels32());
            copy.Apply();
            return copy;
        }
    }
}
