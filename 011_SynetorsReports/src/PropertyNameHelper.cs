using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;

namespace Synetors.Reports
{
    /// <summary>
    /// Helper class that escapes a set property names of properties that should
    /// not be used without escaping and keeps track of duplicate names.
    /// </summary>
    internal class PropertyNameHelper
    {
        /// <summary>
        /// Keyed by escaped name; each list holds every source name that escaped to it, so a list
        /// longer than one marks a collision.
        /// </summary>
        private readonly IDictionary<string, List<string>> _propertyNames;
        /// <summary>
        /// Caches source name to escaped name so EscapeName runs once per distinct source name.
        /// </summary>
        private readonly IDictionary<string, string> _escapedPropertyNames;

        internal static string EscapeName(string propertyName)
        {
            // Escaping step 1: Ignore all whitespace
            StringBuilder newPropertyName = new StringBuilder();
            int position = 1;
            // Position counts only non-whitespace characters, so a leading space does not make the
            // first real character be judged as a start character.
            foreach (char c in propertyName.Where((c) => !char.IsWhiteSpace(c)))
            {
                // A digit is allowed only after the first position, so "1st Qtr" becomes "_stQtr".
                bool isValidName = (position == 1) ? IsValidStartCharacter(c) : IsValidPartCharacter(c);
                newPropertyName.Append(isValidName ? c : '_');
                ++position;
            }
            // An empty or all-whitespace name yields "Property" rather than an empty identifier.
            return (newPropertyName.Length > 0) ? newPropertyName.ToString() : "Property";
        }

        /// <summary>
        /// Validates that all chars in the given string are valid as an identifier.
        /// </summary>
        /// <param name="propertyName">Name of the property to evaluate.</param>
        /// <returns>True, if the given string can be used as an identifier without being escaped.</returns>
        internal static bool IsValidPropertyName(string propertyName)
        {
            // An empty string passes because the loop never runs.
            int position = 1;
            foreach (char c in propertyName)
            {
                if ((position == 1) ? !IsValidStartCharacter(c) : !IsValidPartCharacter(c))
                {
                    return false;
                }
                ++position;
            }

            return true;
        }

        internal PropertyNameHelper()
        {
            _propertyNames = new Dictionary<string, List<string>>();
            _escapedPropertyNames = new Dictionary<string, string>();
        }

        internal string GetEscapedName(string unescapedPropertyName)
        {
            return GetEscapedName(unescapedPropertyName, true);
        }

        internal string GetEscapedName(string unescapedPropertyName, bool addToDuplicatesList)
        {
            // See if we have seen this name before...
            string escapedName;
            if (_escapedPropertyNames.TryGetValue(unescapedPropertyName, out escapedName))
            {
                // With addToDuplicatesList false, a name already seen is returned without being
                // recorded again; a name not yet seen is still recorded once.
                if (!addToDuplicatesList)
                {
                    return escapedName;
                }
            }
            else
            {
                escapedName = EscapeName(unescapedPropertyName);
                _escapedPropertyNames[unescapedPropertyName] = escapedName;
            }


            // Add this name to our dictionary that keeps track of all unescaped property names that
            // map to this escaped property name.
            List<string> unescapedPropertyNames;
            if (_propertyNames.TryGetValue(escapedName, out unescapedPropertyNames))
            {
                // With addToDuplicatesList true, repeating the same source name also adds it
                // again, so one name asked for twice is later reported as a duplicate of itself.
                unescapedPropertyNames.Add(unescapedPropertyName);

                return escapedName;
            }

            // NOTE: We do this even if the escaped property name is the same as the given
            // name to avoid having to call EscapeName above in calls to IsValidPropertySet.
            unescapedPropertyNames = new List<string> { unescapedPropertyName };
            _propertyNames[escapedName] = unescapedPropertyNames;

            return escapedName;
        }

        internal bool IsValidPropertySet(out string duplicateProperties)
        {
            IEnumerable<string> dupes;
            if (!IsValidPropertySet(out dupes))
            {
                StringBuilder sb = new StringBuilder();
                bool first = true;
                // Joins the colliding source names with ", ", e.g. "a b, ab" when both map to
                // "ab".
                foreach(string str in dupes)
                {
                    if (!first)
                    {
                        sb.Append(", ");
                    }
                    sb.Append(str);
                    first = false;
                }
                duplicateProperties = sb.ToString();

                return false;
            }
            else
            {
                duplicateProperties = string.Empty;
                return true;
            }
        }

        internal bool IsValidPropertySet(out IEnumerable<string> duplicateProperties)
        {
            bool isValidSet = true;
            List<string> dupes = new List<string>();
            // Only escaped names claimed by more than one source entry count; names from every
            // colliding group are listed together in one flat sequence.
            foreach (List<string> unescapedPropertyNames in _propertyNames.Values.Where((pl) => pl.Count > 1))
            {
                dupes.AddRange(unescapedPropertyNames);
                isValidSet = false;
            }

            duplicateProperties = isValidSet ? Enumerable.Empty<string>() : dupes;

            return isValidSet;
        }

        /// <summary>
        /// A start character must be a letter, a letter-number or an underscore.
        /// </summary>
        private static bool IsValidStartCharacter(char c)
        {
            UnicodeCategory cat = char.GetUnicodeCategory(c);
            return ((cat == UnicodeCategory.UppercaseLetter) ||
            (cat == UnicodeCategory.LowercaseLetter) ||
            (cat == UnicodeCategory.TitlecaseLetter) ||
            (cat == UnicodeCategory.ModifierLetter) ||
            (cat == UnicodeCategory.OtherLetter) ||
            (cat == UnicodeCategory.LetterNumber) ||
            (c == '_'));
        }

        /// <summary>
        /// Part characters add digits, connector punctuation such as '_', combining marks and
        /// format characters to the start set.
        /// </summary>
        private static bool IsValidPartCharacter(char c)
        {
            UnicodeCategory cat = char.GetUnicodeCategory(c);
            return ((cat == UnicodeCategory.UppercaseLetter) ||
            (cat == UnicodeCategory.LowercaseLetter) ||
            (cat == UnicodeCategory.TitlecaseLetter) ||
            (cat == UnicodeCategory.ModifierLetter) ||
            (cat == UnicodeCategory.OtherLetter) ||
            (cat == UnicodeCategory.LetterNumber) ||
            (cat == UnicodeCategory.DecimalDigitNumber) ||
            (cat == UnicodeCategory.ConnectorPunctuation) ||
            (cat == UnicodeCategory.SpacingCombiningMark) ||
            (cat == UnicodeCategory.NonSpacingMark) ||
            (cat == UnicodeCategory.Format));
        }
    }
}
