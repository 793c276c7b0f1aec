/*
 * Builds a text path from a sequence of tags and adds tags to an ITagCollection by name. Lookups
 * compare names case-insensitively under the current culture. AddNextName finds the first unused
 * numbered name before adding it, so repeated calls with the same base name produce distinct tags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Linker.Storage.Contract.Model;
using Linker.WPFGUI.Model.Interface;
using Linker.Engine.Shared;

namespace Linker.WPFGUI.Model.Helper
{
	public static class TagCollectionHelper
	{
		//Helper Extentions
		//-----------------

		public static string MakeTagPath(this IEnumerable<Tag> enumTags)
		{
			// Example: tags Work and Home give #Work|#Home. An empty sequence gives an empty
			// string, and the separator is placed only between items.
			StringBuilder strBuilder = new StringBuilder();

			foreach (Tag tag in enumTags)
			{
				if (strBuilder.Length > 0)
					strBuilder.Append("|");

				strBuilder.Append("#");
				strBuilder.Append(tag.Name);
			}

			return strBuilder.ToString();
		}
		
		public static Tag AddName(this ITagCollection collection, string strName)
		{
			Tag tagExisting = collection._FindByName(strName);
			if (tagExisting != null)
				return tagExisting;

			// Each new tag gets a random display color from the shared DisplayColorCollection
			// instance.
			Tag tagNew = Tag.Create(strName, DisplayColorCollection.Instance.GetRandomColor());
			collection.Add(tagNew);
			return tagNew;
		}

		public static Tag AddNextName(this ITagCollection collection, string strName)
		{
			return collection.AddName(collection._FindNextName(strName, true));
		}

		public static bool ContainsName(this ITagCollection collection, string strName)
		{
			return collection._IndexByName(strName) != -1;
		}

		//Helpers
		//-------

		private static Tag _FindByName(this ITagCollection collection, string strName)
		{
			return collection.Find(o => string.Compare(strName, o.Name, StringComparison.CurrentCultureIgnoreCase) == 0);
		}

		private static int _IndexByName(this ITagCollection collection, string strName)
		{
			return collection.IndexOf(o => string.Compare(strName, o.Name, StringComparison.CurrentCultureIgnoreCase) == 0);
		}

		private static string _FindNextName(this ITagCollection collection, string strName, bool bTryOrigional)
		{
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
