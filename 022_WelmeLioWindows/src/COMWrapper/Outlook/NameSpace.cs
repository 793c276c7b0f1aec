/*
 * Holds one Outlook namespace, as Application.GetNamespace returns it, until Dispose releases its
 * COM reference.
 */
using System;
using System.Runtime.InteropServices;
using OL = Microsoft.Office.Interop.Outlook;

namespace WelmeLio.Windows.COMWrapper.Outlook
{
    /// <summary>
    /// A data source of Outlook; Dispose releases its COM reference.
    /// </summary>
    public class NameSpace : IDisposable
    {
        #region Members

        private OL.NameSpace _olNameSpace;

        #endregion

        #region Constructor

        internal NameSpace(OL.NameSpace olNameSpace)
        {
            _olNameSpace = olNameSpace;
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            if (_olNameSpace != null)
            {
                // Released once; the field is then nulled, so a second Dispose call does nothing.
                if (Marshal.IsComObject(_olNameSpace))
                    Marshal.ReleaseComObject(_olNameSpace);
                _olNameSpace = null;
            }
        }

        #endregion
    }
}
