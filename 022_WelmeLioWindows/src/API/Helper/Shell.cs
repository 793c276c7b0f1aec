using System;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;

namespace WelmeLio.Windows.API.Helper
{
    /// <summary>
    /// Helpers over the Windows shell.
    /// </summary>
    public static class Shell
    {
        #region Native

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern uint ExtractIconEx(string lpszFile, int nIconIndex, IntPtr[] phiconLarge, IntPtr[] phiconSmall, uint nIcons);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool DestroyIcon(IntPtr hIcon);

        #endregion

        #region Methods

        /// <summary>
        /// Extracts an icon from an icon location as the registry gives it ("file" or "file,index";
        /// environment variables are expanded).
        /// </summary>
        /// <param name="strIconPath">The icon location</param>
        /// <param name="bLarge">True for the large icon, false for the small one</param>
        /// <returns>The icon, which the caller disposes; null when the file holds no such icon</returns>
        public static Icon ExtractIcon(string strIconPath, bool bLarge)
        {
            string strFile = Environment.ExpandEnvironmentVariables(strIconPath ?? string.Empty);
            int nIndex = 0;
            int nComma = strFile.LastIndexOf(',');
            if (nComma > 0 && int.TryParse(strFile.Substring(nComma + 1).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int nParsed))
            {
                nIndex = nParsed;
                strFile = strFile.Substring(0, nComma);
            }
            strFile = strFile.Trim().Trim('"');

            IntPtr[] ahLarge = new IntPtr[1];
            IntPtr[] ahSmall = new IntPtr[1];
            if (ExtractIconEx(strFile, nIndex, ahLarge, ahSmall, 1) == 0)
            {
                return null;
            }

            IntPtr hIcon = bLarge ? ahLarge[0] : ahSmall[0];
            IntPtr hOther = bLarge ? ahSmall[0] : ahLarge[0];
            if (hOther != IntPtr.Zero)
            {
                DestroyIcon(hOther);
            }
            if (hIcon == IntPtr.Zero)
            {
                return null;
            }

            // The clone owns its own handle, so the extracted one is released here.
            using (Icon iconShared = Icon.FromHandle(hIcon))
            {
                Icon icon = (Icon)iconShared.Clone();
                DestroyIcon(hIcon);
                return icon;
            }
        }

        #endregion
    }
}
