using System;
using System.Windows;
using System.Windows.Controls;
using Linker.Engine.Document;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Windows.API.Helper;


namespace Linker.WPFGUI.Model.DataBind
{
	/// <summary>
	/// Base for view models bound to one document; subclasses release resources in DisposeObject.
	/// </summary>
	public abstract class DocumentSource : IDisposable
	{
		#region IDispose

		private bool _bDisposed = false;

		protected DocumentSource()
		{
		}

		protected virtual void DisposeObject()
		{
		}

		protected bool Disposed
		{
			get { return _bDisposed; }
		}

		protected void _CheckDisposed()
		{
			if (_bDisposed)
				throw new ObjectDisposedException(this.GetType().FullName);
		}

		private void Dispose(bool bDisposing)
		{
			// Check to see if Dispose has already been called.
			if ((bDisposing) && (_bDisposed == false))
				DisposeObject();

			_bDisposed = true;
		}

		public void Dispose()
		{
			// Dispose of unmanaged resources.
			Dispose(true);

			// Suppress finalization.
			GC.SuppressFinalize(this);
		}

		//Send this destructor as protected instead of virtual as inheritors 
		//should not implement a destructor or end up calling the destructor twice.
		~DocumentSource()
		{
			// Do not re-create Dispose clean-up code here.
			// Calling Dispose(false) is optimal for readability and maintainability
			Dispose(false);
		}

		#endregion

		private LinkerDocument _linkerDocument;

		//-----------------

		protected bool HaveDocument
		{
			get { return _linkerDocument != null; }
		}

		public LinkerDocument LinkerDocument
		{
			get { return _linkerDocument; }
			set
			{
				// Setting the same document again does nothing, so the change hooks run only on a
				// real change.
				if (object.Equals(_linkerDocument, value) == false)
				{
					// Subclasses see the old document here, so they can detach from it before it
					// is replaced.
					OnDocumentChanging();
					_linkerDocument = value;

					OnDocumentChanged();
				}
			}
		}

		protected virtual void OnDocumentChanging()
		{
		}

		protected virtual void OnDocumentChanged()
		{
		}
	}
}
