/*
 * Converts Keys values to short display names and back. A fixed table covers keys whose enum names
 * read poorly, and Keys.ToString or a shared KeysConverter handles the rest. StringToKey accepts
 * the names KeyToString produces for shift, alt, Caps Lock and the OEM keys, plus a few extra
 * spellings. Two helpers insert spaces into PascalCase names for display.
 */
using System;
using System.Windows.Forms;

namespace Obberen.Util
{
    class KeyConvert
    {
        /// <summary>
        /// One converter instance, shared by every StringToKey call that falls past the table.
        /// </summary>
        static KeysConverter kc = new KeysConverter();

        internal static string KeyToString(Keys key)
        {
            switch (key)
            {
                case Keys.LWin: return "LWin";
                case Keys.RWin: return "RWin";
                case Keys.Capital: return "Caps Lock";
                case Keys.D0: case Keys.D1: case Keys.D2:
                case Keys.D3: case Keys.D4: case Keys.D5:
                case Keys.D6: case Keys.D7: case Keys.D8: case Keys.D9:
                    // D0 through D9 print as the bare digit, so Keys.D7 becomes "7".
                    return key.ToString().Replace("D", "");
                case Keys.LShiftKey: return "LShift";
                case Keys.RShiftKey: return "RShift";
                case Keys.RControlKey: return "RCtrl";
                case Keys.LControlKey: return "LCrtl";
                case Keys.LMenu: return "LAlt";
                case Keys.RMenu: return "RAlt";
                case Keys.OemSemicolon: return "Semicolon";
                case Keys.OemQuestion: return "Question";
                case Keys.Oemtilde: return "Tilde";
                case Keys.OemOpenBrackets: return "Open Brackets";
                case Keys.OemPipe: return "Pipe";
                case Keys.OemCloseBrackets: return "Close Brackets";
                case Keys.OemQuotes: return "Quotes";
                case Keys.Oem8: return "Backslash";
                case Keys.OemMinus: return "Minus";
                case Keys.OemPeriod: return "Period";
                case Keys.Oemcomma: return "Comma";
                // Oemplus and any key not listed use the enum name unchanged, so Keys.F5 gives
                // "F5".
                case Keys.Oemplus:
                default:
                    return key.ToString();
            }
        }

        internal static Keys StringToKey(string str)
        {
            switch (str)
            {
                case "LShift": return Keys.LShiftKey;
                case "RShift": return Keys.RShiftKey;
                case "Semicolon": return Keys.OemSemicolon;
                case "Question": return Keys.OemQuestion;
                case "Tilde": return Keys.Oemtilde;
                case "Open Brackets": return Keys.OemOpenBrackets;
                case "Pipe": return Keys.OemPipe;
                case "Close Brackets": return Keys.OemCloseBrackets;
                case "Quotes": return Keys.OemQuotes;
                case "Backlash":
                case "Backslash": return Keys.Oem8;
                case "LAlt": return Keys.LMenu;
                case "RAlt": return Keys.RMenu;
                case "Caps Lock": return Keys.Capital;
                // A literal backtick is read as the same key that KeyToString prints as "Tilde".
                case "`": return Keys.Oemtilde;
                default:
                    // Other text, such as "LWin" or a digit string, is parsed by KeysConverter and
                    // the result is cast to Keys. How unknown text is handled is up to that
                    // converter.
                    return (Keys)kc.ConvertFromString(str);
            }
        }

        /// <summary>
        /// Builds a new string with a space before each uppercase character after the first, so
        /// "GoogleImages" becomes "Google Images". A run of capitals is split at every letter, so
        /// "IMDB" becomes "I M D B".
        /// </summary>
        internal static string SpaceCombined(string str)
        {
            string ret = "";
            for(int i=0; i < str.Length; i++)
            {
                var c = str[i];

                if (i > 0 && char.IsLetterOrDigit(c) && char.IsUpper(c))
                {
                    ret += " ";
                }

                ret += c;
            }
            return ret;
        }

        /// <summary>
        /// Only names containing "Google" are spaced, so "GoogleMaps" becomes "Google Maps" while
        /// "YouTube" and "LinkedIn" stay whole. str must not be null, because Contains is called on
        /// it.
        /// </summary>
        internal static string SpaceInstantSearchType(string str)
        {
            if (!str.Contains("Google"))
            {
                return str;
            }
            return SpaceCombined(str);
        }
    }
}
