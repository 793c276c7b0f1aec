using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace WelmeLio.Core.WEB.Text.Parser
{
    /// <summary>
    /// Finds web addresses in free text: addresses with an http, https or ftp scheme and addresses
    /// starting with "www.". Punctuation that ends a sentence is not taken into an address. With
    /// bLineIsLink every non-blank line is taken as one address instead.
    /// </summary>
    public class TextUrlParser
    {
        #region Fields

        private static readonly Regex _regexURL = new Regex(
            @"\b(?:(?:https?|ftp)://|www\.)[^\s<>""'`{}|\\^]+",
            RegexOptions.IgnoreCase | RegexOptions.Compiled);

        private static readonly char[] _achTrailing = { '.', ',', ';', ':', '!', '?', ')', ']', '}', '\'', '"' };

        private readonly bool _bLineIsLink;

        #endregion

        #region Constructors

        public TextUrlParser(bool bLineIsLink)
        {
            _bLineIsLink = bLineIsLink;
        }

        #endregion

        #region Methods

        /// <summary>
        /// The addresses in reading order; funcKeepGoing is asked before each line
        /// </summary>
        public IEnumerable<string> ProcessSource(TextReader textReader, Func<bool> funcKeepGoing)
        {
            string strLine;
            while ((funcKeepGoing == null || funcKeepGoing()) && (strLine = textReader.ReadLine()) != null)
            {
                if (_bLineIsLink)
                {
                    string strTrim = strLine.Trim();
                    if (strTrim.Length > 0)
                    {
                        yield return strTrim;
                    }
                    continue;
                }
                foreach (Match match in _regexURL.Matches(strLine))
                {
                    string strURL = TrimTrailing(match.Value);
                    if (strURL.Length > 4)
                    {
                        yield return strURL;
                    }
                }
            }
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Drops sentence punctuation from the end; a closing bracket stays when the address
        /// opened one
        /// </summary>
        private static string TrimTrailing(string strURL)
        {
            while (strURL.Length > 0 && Array.IndexOf(_achTrailing, strURL[strURL.Length - 1]) >= 0)
            {
                char chLast = strURL[strURL.Length - 1];
                if (chLast == ')' && strURL.IndexOf('(') >= 0 && Count(strURL, '(') >= Count(strURL, ')'))
                {
                    break;
                }
                strURL = strURL.Substring(0, strURL.Length - 1);
            }
            return strURL;
        }

        private static int Count(string strText, char ch)
        {
            int iCount = 0;
            foreach (char chText in strText)
            {
                if (chText == ch)
                {
                    iCount++;
                }
            }
            return iCount;
        }

        #endregion
    }
}
