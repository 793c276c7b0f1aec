/*
 * Holds the core cleaners for single names, shared by the tag, bucket, folder-name and auto-filer
 * helpers. Both cleaners drop '/' and '\\' outright, drop every character IsAllowed rejects, and
 * collapse each run of whitespace into one space. The Edit variant writes a space as soon as
 * whitespace arrives, so a trailing space survives. The other variant writes a pending space only
 * before the next kept character, so its result has no leading or trailing space. Null or empty
 * input gives an empty string.
 */
using Linker.Storage.Contract.Constant;
using WelmeLio.Core.Text.Extensions;
using System;
using System.Linq;
using System.Text;
namespace Linker.Storage.Contract.Common
{
    internal static class NameHelper
    {
        internal static string CleanNameNameEdit(string nameClean)
        {
            if (string.IsNullOrEmpty(nameClean))
            {
                return string.Empty;
            }
            StringBuilder stringBuilder = new StringBuilder();
            for (int i = 0; i < nameClean.Length; i++)
            {
                char c = nameClean[i];
                // Separators are skipped without counting as whitespace, so "a/b" becomes "ab"
                // while "a /b" becomes "a b".
                if (c != '/' && c != '\\')
                {
                    if (char.IsWhiteSpace(c))
                    {
                        // Only the builder's last character is checked, so a mixed run of spaces,
                        // tabs and newlines becomes one ' '. Dropped characters inside the run
                        // don't break it, so "a # b" gives "a b".
                        if (!stringBuilder.EndsWithAny(new Predicate<char>(NameHelper.IsSpace)))
                        {
                            stringBuilder.Append(' ');
                        }
                    }
                    else if (NameHelper.IsAllowed(c))
                    {
                        stringBuilder.Append(c);
                    }
                }
            }
            return stringBuilder.ToString();
        }
        internal static string CleanNameName(string nameClean)
        {
            if (string.IsNullOrEmpty(nameClean))
            {
                return string.Empty;
            }
            StringBuilder stringBuilder = new StringBuilder();
            bool flag = false;
            for (int i = 0; i < nameClean.Length; i++)
            {
                char c = nameClean[i];
                if (c != '/' && c != '\\')
                {
                    if (char.IsWhiteSpace(c))
                    {
                        // Whitespace is only remembered here; nothing is written until an allowed
                        // character follows, which is how leading and trailing whitespace
                        // disappear.
                        flag = true;
                    }
                    else if (NameHelper.IsAllowed(c))
                    {
                        if (flag)
                        {
                            // For example, "  tag   name  " gives "tag name". The leading flag is
                            // cleared at 't' without writing a space because the builder is still
                            // empty. The trailing flag is never acted on.
                            if (stringBuilder.Length > 0 && !stringBuilder.EndsWithAny(new Predicate<char>(NameHelper.IsSpace)))
                            {
                                stringBuilder.Append(' ');
                            }
                            flag = false;
                        }
                        stringBuilder.Append(c);
                    }
                }
            }
            return stringBuilder.ToString();
        }
        internal static bool IsSpace(char cPath)
        {
            return char.IsWhiteSpace(cPath);
        }
        /// <summary>
        /// Rejects everything in CharacterClass.PathCharacters, even though those characters count
        /// as punctuation or symbols. Otherwise it keeps letters, digits, punctuation and symbols,
        /// so '-' and '.' stay. Control characters and combining marks fail all three tests and are
        /// dropped.
        /// </summary>
        internal static bool IsAllowed(char cPath)
        {
            return !CharacterClass.PathCharacters.Contains(cPath) && (char.IsLetterOrDigit(cPath) || char.IsPunctuation(cPath) || char.IsSymbol(cPath));
        }
    }
}
