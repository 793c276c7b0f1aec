/*
 * Adds BucketItem entries to a SelectBucketsCollection by name, matching names case-insensitively
 * under the current culture. AddNextName finds the first free name in the sequence Name, Name 2,
 * Name 3 and then adds it.
 */
using System;
using Linker.WPFGUI.Model.Collection;
using Linker.WPFGUI.Model.Online;

namespace Linker.WPFGUI.Model.Helper
{
	public static class BucketCollectionHelper
	{
		//Helper Extentions
		//-----------------

		public static BucketItem AddName(this SelectBucketsCollection collection, string strName)
		{
			BucketItem queryExisting = collection._FindByName(strName);
			if (queryExisting != null)
				return queryExisting;

			// Guid.Empty is the ID that BucketItem.IsNew checks for. The Name setter also passes
			// the text through BucketHelper.CleanBucketName before storing it.
			BucketItem existing = new BucketItem() { ID = System.Guid.Empty, Name = strName };
			collection.Add(existing);
			return existing;
		}

		public static BucketItem AddNextName(this SelectBucketsCollection collection, string strName)
		{
			return collection.AddName(collection._FindNextName(strName, true));
		}

		public static bool ContainsName(this SelectBucketsCollection collection, string strName)
		{
			return collection._IndexByName(strName) != -1;
		}

		//Helpers
		//-------

		private static BucketItem _FindByName(this SelectBucketsCollection collection, string strName)
		{
			return collection.Find(o => string.Compare(strName, o.Name, StringComparison.CurrentCultureIgnoreCase) == 0);
		}

		private static int _IndexByName(this SelectBucketsCollection collection, string strName)
		{
			return collection.IndexOf(o => string.Compare(strName, o.Name, StringComparison.CurrentCultureIgnoreCase) == 0);
		}

		private static string _FindNextName(this SelectBucketsCollection collection, string strName, bool bTryOrigional)
		{
			int iCount = bTryOrigional ? 2 : 1;

			// When the bare name is tried first, the counter starts at 2, so the first numbered
			// candidate is Name 2 and not Name 1.
			string strTryName = bTryOrigional ? strName : string.Format("{0} {1}", strName, iCount++);
			while (collection.ContainsName(strTryName))
			{
				strTryName = string.Format("{0} {1}", strName, iCount++);
			}

			return strTryName;
		}
	}
}
