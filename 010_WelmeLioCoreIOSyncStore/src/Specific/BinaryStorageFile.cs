/*
 * Stores files on the local file system in one directory made by combining the root directory and
 * root path. Open, delete and exists calls first create that directory if needed and then resolve
 * the name inside it, while List and Empty enumerate it without that step.
 */
using System.IO;
using System.Collections.Generic;
using System.Linq;
using WelmeLio.Core.IO.SyncStore.Engine;
using WelmeLio.Core.IO.SyncStore.Contract.Interface;

namespace WelmeLio.Core.IO.SyncStore.Specific
{
	/// <summary>
	/// Implementation that stores data as local files.
	/// </summary>
	public class BinaryStorageFile : IBinaryStorage
	{
		#region Fields

		private readonly string _rootDirectory;
		private readonly string _rootPath;

		#endregion

		#region Construction

		public BinaryStorageFile(string rootDirectory,  string rootPath)
		{
			this._rootDirectory = rootDirectory;
			this._rootPath = rootPath;
		}

		#endregion

		#region Public Properties
		
		/// <summary>
		/// Return the full resource path.
		/// </summary>
		public string ResourcePath
		{
			get
			{
				return Path.Combine(this._rootDirectory, this._rootPath);
			}
		}

		#endregion

		#region Public Methods

		public Stream OpenRead(string fileName, bool lockFile)
		{
			try
			{
				// With lockFile no other handle may open the file meanwhile; otherwise other
				// readers may share it but writers may not.
				FileShare fileShare = lockFile ? FileShare.None : FileShare.Read;
				this.CheckPath();
				fileName = this.ResolvePath(fileName);
				Stream file = new FileStream(fileName, FileMode.Open, FileAccess.Read, fileShare);

				return file;
			}
			catch (FileNotFoundException)
			{
				// A missing file returns null instead of throwing, so callers must check for null.
				return null;
			}
		}

        public Stream OpenWrite(string fileName)
		{
			this.CheckPath();
			fileName = this.ResolvePath(fileName);
			// FileMode.Create truncates an existing file of the same name.
			Stream file = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None);

			return file;
		}

		public void Delete(string fileName)
		{
			this.CheckPath();
			fileName = this.ResolvePath(fileName);
			File.Delete(fileName);
		}

		/// <summary>
		/// Return a list of live files
		/// </summary>
		public IEnumerable<string> List(string filePrefix)
		{
			// The prefix becomes a wildcard pattern, so "data" matches "data1"; only file names,
			// not full paths, are yielded.
			foreach (string filePath in Directory.EnumerateFiles(this.ResourcePath, filePrefix + "*"))
			{
				yield return Path.GetFileName(filePath);
			}
		}

		/// <summary>
		/// Empty the resource - usually on a Reset command
		/// </summary>
		public void Empty()
		{
			// ToList snapshots the names before deleting; only files at the top level are removed.
			foreach (string filePath in Directory.EnumerateFiles(this.ResourcePath).ToList())
			{
				File.Delete(filePath);
			}
		}

		public bool FileExists(string fileName)
		{
			this.CheckPath();
			fileName = this.ResolvePath(fileName);

			return File.Exists(fileName);
		}
		#endregion

		#region Helpers

		private void CheckPath()
		{
			Directory.CreateDirectory(this.ResourcePath);
		}

		private string ResolvePath(string resourceName)
		{
			return Path.Combine(this.ResourcePath, resourceName);
		}

		#endregion

	}
}
