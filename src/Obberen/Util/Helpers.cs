/*
 * Small shared helpers: turning keys into display text, joining arrays, and picking a random
 * color.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Obberen;

namespace Obberen.Util
{
    public static class Helpers
    {
        private static Random random = new Random();
        /// <summary>
        /// Starts from the characters GetCharsFromKeys returns and falls back to the Keys name when
        /// none come back or the first is neither punctuation, letter nor digit; a single letter is
        /// upper-cased, and Oemplus and Capital get fixed labels. If the lookup gives "a" the
        /// result is "A"; if it gives a space the result is "Space".
        /// </summary>
        public static string RawKeyToString(Keys key)
        {
            string chars = User32.Functions.GetCharsFromKeys(key, false, false);
            if (string.IsNullOrEmpty(chars))
            {
                chars = key.ToString();
            }
            if (chars.Length == 1 && char.IsLetter(chars[0]))
            {
                chars = chars.ToUpper();
            }
            if(!char.IsPunctuation(chars[0]) && !char.IsLetterOrDigit(chars[0]))
            {
                chars = key.ToString();
            }
            if (key == Keys.Oemplus)
            {
                chars = "+";
            }
            if (key == Keys.Capital)
            {
                chars = "Caps Lock";
            }
            return chars;
        }

        public static List<string> RawKeysToList(Keys[] keys)
        {
            List<string> ret = new List<string>();
            foreach (var k in keys)
            {
                ret.Add(RawKeyToString(k));
            }
            return ret;
        }

        internal static T[] MergeArrays<T>(params T[][] arrays)
        {
            List<T> merged = new List<T>();
            foreach (var array in arrays)
            {
                // Elements keep the order of the arrays as passed.
                merged.AddRange(array);
            }
            return merged.ToArray();
        }

        internal static Color GetRandomColor()
        {
            // Each channel is drawn from 0 to 254, since Next excludes its upper bound; alpha is
            // left at full.
            return Color.FromArgb(random.Next(0, 255), random.Next(0, 255), random.Next(0, 255));
        }
    }
}
