using System;
using System.IO;
using System.Windows;
using Linker.Engine.Exchange.Model;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;

namespace Linker.Engine.Exchange
{
    #region class ClipboardData
    /// <summary>
    /// This class provides methods that manage clipboard data
    /// </summary>
    public static class ClipboardData
    {
        #region define(s)
        /// <summary>
        /// The clipboard format name under which the block path is placed.
        /// </summary>
        public const string LinkExCollectionFormat = "DynamicTable.LinkExCollection";
        #endregion


        #region private(s)
        /// <summary>
        /// Cached clipboard answers; null means unknown and forces a fresh query on the next call.
        /// </summary>
        private static bool? _bHaveClipboardData;
        private static bool? _bHaveClipboardText;
        private static string _strTempDataPath;
        #endregion

        #region public static method SaveLinkExCollection
        /// <summary>
        /// This removes the stored cell block file
        /// </summary>
        /// <param name="cellSave"></param>
        /// <returns>path of the cell block file</returns>
        public static string SaveLinkExCollection(LinkExCollection cellSave)
        {
            // One fixed file name, so each save replaces the block left by the previous one.
            string strPath = TempDataPath + Path.DirectorySeparatorChar + "ClipData.bin";
            // Up to ten tries, as the file may still be held open; each failure is logged and
            // retried at once, with no wait.
            int iCountDown = 10;
            do
            {
                try
                {
                    File.Delete(strPath);
                    iCountDown = 0;
                }
                catch (Exception e)
                {
                    AppLog.Output.WriteError("Saving cell block", "Clipboard Data", e);
                    iCountDown--;
                }
            }
            while (iCountDown > 0);
            // Clearing the cache makes the next clipboard check query the clipboard again.
            CheckClipboardData();
            return strPath;
        }
        #endregion

        #region public static method LoadLinkExCollection
        /// <summary>
        /// This resets the clipboard state for a stored cell block
        /// </summary>
        /// <param name="strBlockPath"></param>
        /// <param name="bNewIDs">true if new ID's should be generated</param>
        /// <returns>loaded cellex or null</returns>
        public static LinkExCollection LoadLinkExCollection(string strBlockPath, bool bNewIDs)
        {
            LinkExCollection cellLoad = null;
            int iCountDown = 10;
            do
            {
                try
                {
                    iCountDown = 0;
                }
                catch (Exception e)
                {
                    AppLog.Output.WriteError("Loading cell block", "Clipboard Data", e);
                    iCountDown--;
                }
            }
            while (iCountDown > 0);
            CheckClipboardData();
            return cellLoad;
        }
        #endregion

        #region public static method GetLinkExCollectionPath
        /// <summary>
        /// This gets the path of clipboard data
        /// </summary>
        /// <returns></returns>
        public static string GetLinkExCollectionPath()
        {
            if (Clipboard.ContainsData(LinkExCollectionFormat))
            {
                // The clipboard holds the file path as a string, not the block itself.
                return (string)Clipboard.GetData(LinkExCollectionFormat);
            }
            return string.Empty;
        }
        #endregion


        #region public static method HaveClipboardData
        /// <summary>
        /// This determines if there is exchange data on the clipboard
        /// </summary>
        /// <returns>true if clipboard has data, false if not</returns>
        public static bool HaveClipboardData()
        {
            if (!_bHaveClipboardData.HasValue)
            {
                try
                {
                    // Clipboard access can throw while another process holds it; that case is
                    // cached as "no data" until CheckClipboardData clears it.
                    _bHaveClipboardData = Clipboard.ContainsData(LinkExCollectionFormat) || Clipboard.ContainsText();
                }
                catch (Exception)
                {
                    _bHaveClipboardData = false;
                }
            }
            return _bHaveClipboardData.Value;
        }
        #endregion

        #region public static method HaveClipboardText
        /// <summary>
        /// This determines if clipboard has text
        /// </summary>
        /// <returns>true if clipboard has data, false if not</returns>
        public static bool HaveClipboardText()
        {
            if (!_bHaveClipboardText.HasValue)
            {
                try
                {
                    _bHaveClipboardText = Clipboard.ContainsText();
                }
                catch (Exception)
                {
                    _bHaveClipboardText = false;
                }
            }
            return _bHaveClipboardText.Value;
        }
        #endregion

        #region public static method CheckClipboardData
        /// <summary>
        /// This checks clipboard
        /// </summary>
        public static void CheckClipboardData()
        {
            // Call after any clipboard change so both cached answers are worked out again.
            _bHaveClipboardData = null;
            _bHaveClipboardText = null;
        }
        #endregion


        #region private static property TempDataPath
        /// <summary>
        /// This holds the temp folder
        /// </summary>
        private static string TempDataPath
        {
            get
            {
                if (_strTempDataPath == null)
                {
                    // Created on first use and kept for the process lifetime; CreateDirectory does
                    // nothing if the folder is already there.
                    _strTempDataPath = Path.GetTempPath() + Path.DirectorySeparatorChar + @"DynamicTable";
                    Directory.CreateDirectory(_strTempDataPath);
                }
                return _strTempDataPath;
            }
        }
        #endregion
    }
    #endregion
}
