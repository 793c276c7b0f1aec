/*
 * Holds the user's note and its modification date for one link. Identity comes from a LinkURL
 * built in the constructor. Name and Note raise change notifications. The Note setter also
 * announces the derived HaveNote, but only when the value really changed. Equality and hashing go
 * to the LinkURL, so edits to the note never change how an instance compares.
 */
using Linker.Storage.Contract.Interface.Common;
using Linker.Storage.Contract.Structure;
using WelmeLio.Core.Common;
using System;
using System.ComponentModel;
namespace Linker.Storage.Contract.Model.Composite
{
    public class LinkNote : NotificationObject, IEquatable<ILinkIDEquate>, INotifyPropertyChanged, ILinkIDEquate, ILinkID, ISiteID
    {
        private readonly LinkURL _linkUrl;
        private string _strName;
        private string _strNote;
        private DateTime? _dateModified;
        public string URL
        {
            get
            {
                return this._linkUrl.URL;
            }
        }
        public long SiteID
        {
            get
            {
                return this._linkUrl.SiteID;
            }
        }
        public string SitePath
        {
            get
            {
                return this._linkUrl.SitePath;
            }
        }
        public long PageID
        {
            get
            {
                return this._linkUrl.PageID;
            }
        }
        public string PagePath
        {
            get
            {
                return this._linkUrl.PagePath;
            }
        }
        /// <summary>
        /// Falls back to URL when the stored name is null or empty, so the displayed name is never
        /// blank while the URL isn't.
        /// </summary>
        public string Name
        {
            get
            {
                if (string.IsNullOrEmpty(this._strName))
                {
                    return this.URL;
                }
                return this._strName;
            }
            set
            {
                this.SetAndNotify(ref this._strName, value, "Name");
            }
        }
        public string Note
        {
            get
            {
                return this._strNote;
            }
            set
            {
                // Null becomes "", so after the first assignment Note is never null.
                value = (value ?? string.Empty);
                // HaveNote is announced only when SetAndNotify reports a real change, so assigning
                // the same text twice raises nothing.
                if (this.SetAndNotify(ref this._strNote, value, "Note"))
                {
                    base.RaisePropertyChanged("HaveNote");
                }
            }
        }
        /// <summary>
        /// This is independent of Note: changing the note does not update it here.
        /// </summary>
        public DateTime? DateModified
        {
            get
            {
                return this._dateModified;
            }
            set
            {
                this.SetAndNotify(ref this._dateModified, value, "DateModified");
            }
        }
        /// <summary>
        /// Derived from the stored note on each read; before any assignment the field is null, so
        /// this is false.
        /// </summary>
        public bool HaveNote
        {
            get
            {
                return !string.IsNullOrEmpty(this._strNote);
            }
        }
        public LinkNote(ILinkID linkId)
        {
            this._linkUrl = new LinkURL(linkId);
        }
        /// <summary>
        /// Both Equals overloads and GetHashCode pass to the LinkURL, ignoring Name, Note and
        /// DateModified.
        /// </summary>
        public bool Equals(ILinkIDEquate other)
        {
            return this._linkUrl.Equals(other);
        }
        public override bool Equals(object obj)
        {
            return this._linkUrl.Equals(obj);
        }
        public override int GetHashCode()
        {
            return this._linkUrl.GetHashCode();
        }
    }
}
