/*
 * Cleans folder names and folder paths. Folder names go to the shared NameHelper cleaners. The two
 * path methods treat '/' and '\\' as separators instead of dropping them, and they write '/'
 * between segments. CleanFolderPathEdit works character by character: it trims spaces and
 * separators before writing a separator and won't write a space right after one, so a trailing
 * space or separator can survive. CleanFolderPath holds each gap back until the next kept
 * character and lets a separator win over a space, so nothing is left at the start or end. Both
 * keep only characters that NameHelper.IsAllowed accepts, and neither leaves an empty segment.
 */
using Linker.Storage.Contract.Constant;
using WelmeLio.Core.Text.Extensions;
using System;
using System.Linq;
using System.Text;
namespace Linker.Storage.Contract.Common
{
    public static class FolderHelper
    {
        public static string CleanFolderNameEdit(string nameClean)
        {
            return NameHelper.CleanNameNameEdit(nameClean);
        }
        public static string CleanFolderName(string nameClean)
        {
            return NameHelper.CleanNameName(nameClean);
        }
        /// <summary>
        /// There is no null or empty check, so a null strPath throws. For example, "a \\ b/ /c "
        /// becomes "a/b/c ", with the trailing space kept.
        /// </summary>
        public static string CleanFolderPathEdit(string strPath)
        {
            StringBuilder stringBuilder = new StringBuilder();
            for (int i = 0; i < strPath.Length; i++)
            {
                char c = strPath[i];
                if (c == '/' || c == '\\')
                {
                    // Trimming trailing spaces and separators first turns a run like " / / " into
                    // a single '/'. A separator on an empty builder, as at the start of the path,
                    // writes nothing.
                    stringBuilder.RTrim(new Func<char, bool>(FolderHelper.IsSeperatorOrSpace));
                    if (stringBuilder.Length > 0)
                    {
                        stringBuilder.Append('/');
                    }
                }
                else if (char.IsWhiteSpace(c))
                {
                    // A space is never written directly after '/' or after another space, so
                    // spaces at the start of a segment are dropped and runs of spaces collapse.
                    if (!stringBuilder.EndsWithAny(new Predicate<char>(FolderHelper.IsSeperatorOrSpace)))
                    {
                        stringBuilder.Append(' ');
                    }
                }
                else if (NameHelper.IsAllowed(c))
                {
                    stringBuilder.Append(c);
                }
            }
            return stringBuilder.ToString();
        }
        /// <summary>
        /// For example, " a \\ b//c " becomes "a/b/c" and "a  b" becomes "a b". A null strPath
        /// throws.
        /// </summary>
        public static string CleanFolderPath(string strPath)
        {
            StringBuilder stringBuilder = new StringBuilder();
            bool flag = false;
            bool flag2 = false;
            for (int i = 0; i < strPath.Length; i++)
            {
                char c = strPath[i];
                if (c == '/' || c == '\\')
                {
                    flag2 = true;
                }
                else if (char.IsWhiteSpace(c))
                {
                    flag = true;
                }
                else if (NameHelper.IsAllowed(c))
                {
                    // Pending gaps are written only in front of a kept character, so the builder
                    // never ends in a space or separator. Leading and trailing gaps are therefore
                    // lost.
                    if (flag || flag2)
                    {
                        if (stringBuilder.Length > 0 && !stringBuilder.EndsWithAny(new Predicate<char>(FolderHelper.IsSeperatorOrSpace)))
                        {
                            // When both whitespace and a separator were seen since the last kept
                            // character, '/' wins, so "a / b" gives "a/b".
                            stringBuilder.Append(flag2 ? '/' : ' ');
                        }
                        flag2 = false;
                        flag = false;
                    }
                    stringBuilder.Append(c);
                }
            }
            return stringBuilder.ToString();
        }
        private static bool IsSeperator(char cPath)
        {
            return cPath == '\\' || cPath == '/';
        }
        private static bool IsSeperatorOrSpace(char cPath)
        {
            return cPath == '\\' || cPath == '/' || char.IsWhiteSpace(cPath);
        }
    }
}
