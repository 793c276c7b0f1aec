/*
 * Adds auto-filer entries to a CheckAutoFilerCollection by name. Names are matched
 * case-insensitively under the current culture, so two entries never differ only by case.
 * AddNextName picks a free name by adding a counter and then adds that name through AddName.
 */
using System;
using Linker.WPFGUI.Model.Collection;
using Linker.Storage.Contract.Model;

namespace Linker.WPFGUI.Model.Helper
{
	public static class AutoFileCollectionHelper
	{
		//Helper Extentions
		//-----------------

		public static AutoFilerEntry AddName(this CheckAutoFilerCollection collection, string strName)
		{
			// If an entry with this name already exists, it is returned instead of adding a
			// duplicate.
			AutoFilerEntry queryExisting = collection._FindByName(strName);
			if (queryExisting != null)
				return queryExisting;

			AutoFilerEntry existing = AutoFilerEntry.Create(strName);
			collection.Add(existing);
			return existing;
		}

		public static AutoFilerEntry AddNextName(this CheckAutoFilerCollection collection, string strName)
		{
			// The name returned by _FindNextName is not yet in the collection, so AddName always
			// creates a new entry here.
			return collection.AddName(collection._FindNextName(strName, true));
		}

		public static bool ContainsName(this CheckAutoFilerCollection collection, string strName)
		{
			return collection._IndexByName(strName) != -1;
		}

		//Helpers
		//-------

		private static AutoFilerEntry _FindByName(this CheckAutoFilerCollection collection, string strName)
		{
			return collection.Find(o => string.Compare(strName, o.Name, StringComparison.CurrentCultureIgnoreCase) == 0);
		}

		private static int _IndexByName(this CheckAutoFilerCollection collection, string strName)
		{
			return collection.IndexOf(o => string.Compare(strName, o.Name, StringComparison.CurrentCultureIgnoreCase) == 0);
		}

		private static string _FindNextName(this CheckAutoFilerCollection collection, string strName, bool bTryOrigional)
		{
			// Example: with Work and Work 2 present and bTryOrigional true, Work is checked, then
			// Work 2, and Work 3 is returned. With bTryOrigional false, the first candidate is
			// Work 1.
			int iCount = bTryOrigional ? 2 : 1;

			string strTryName = bTryOrigional ? strName : string.Format("{0} {1}", strName, iCount++);
			while (collection.ContainsName(strTryName))
			{
				strTryName = string.Format("{0} {1}", strName, iCount++);
			}

			return strTryName;
		}
	}
}
