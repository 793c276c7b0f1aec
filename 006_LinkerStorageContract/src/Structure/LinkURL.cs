/*
 * Splits a URL into a site part and a page part and gives each a 64-bit ID from an FNV-1a hash,
 * and links are compared by these IDs. Parsing happens either in the string constructor, which
 * throws on failure, or in TryParse, which returns null instead; the other constructors copy
 * values that were already parsed. Equality and hashing use only the two IDs and match any
 * ILinkIDEquate, with the same hash formula as LinkEdit.
 */
using System;
using Linker.Storage.Contract.Interface.Common;
using WelmeLio.Core.Encrypt.Hash.FNV;
using WelmeLio.Core.WEB.Location;


namespace Linker.Storage.Contract.Structure
{
	public class LinkURL : ILinkIDEquate, IEquatable<ILinkIDEquate>
	{
		private string _strSitePath;
		private long _lngSiteID;
		
		private string _strPagePath;
		private long _lngPageID;
		
		
		private LinkURL()
		{ }
		
		public LinkURL(string strURL)
		{
			if (false == ParseLink(strURL))
				throw new FormatException("URL '" + strURL + "' cannot be parsed.");
		}
		
		public LinkURL(ILinkID linkUrlCopy)
		{
			_strSitePath = linkUrlCopy.SitePath;
			_lngSiteID = linkUrlCopy.SiteID;
			
			_strPagePath = linkUrlCopy.PagePath;
			_lngPageID = linkUrlCopy.PageID;
		}
		
		public LinkURL(LinkURL linkUrlCopy)
		{
			_strSitePath = linkUrlCopy._strSitePath;
			_lngSiteID = linkUrlCopy._lngSiteID;
			
			_strPagePath = linkUrlCopy._strPagePath;
			_lngPageID = linkUrlCopy._lngPageID;
		}
		
		
		public long SiteID
		{
			get => _lngSiteID;
			
			private set => _lngSiteID = value;
		}
		
		public string SitePath
		{
			get => _strSitePath;
			
			private set => _strSitePath = value;
		}
		
		public long PageID
		{
			get => _lngPageID;
			
			private set => _lngPageID = value;
		}
		
		public string PagePath
		{
			get => _strPagePath;
			
			private set => _strPagePath = value;
		}
		
		public string URL => _strSitePath + _strPagePath;
		
		
		public LinkURL Clone()
		{
			return new LinkURL(this);
		}
		
		public bool Equals(ILinkIDEquate other)
		{
			return (_lngSiteID == other.SiteID)
				&& (_lngPageID == other.PageID);
		}
		
		public override bool Equals(object obj)
		{
			if (obj == null) return false;
			if (ReferenceEquals(this, obj)) return true;
			
			return obj is ILinkIDEquate objIdEquate
				? Equals(objIdEquate)
				: false;
		}
		
		public override int GetHashCode()
		{
			unchecked
			{
				return (_lngSiteID.GetHashCode() * 397)
					^ _lngPageID.GetHashCode();
			}
		}
		
		
		public static LinkURL TryParse(string strURL)
		{
			if (string.IsNullOrEmpty(strURL)) return null;
			
			// The private constructor leaves every field unset, so the instance is returned only
			// when ParseLink succeeds.
			var cLinkURL = new LinkURL();
			return cLinkURL.ParseLink(strURL)
				? cLinkURL
				: null;
		}
		
		
		private bool ParseLink(string strURL)
		{
			const string DEFAULT_SITE_SCHEMA = "http";
			
			var urlPage = new Url(strURL, DEFAULT_SITE_SCHEMA);
			if (urlPage.IsAbsolute(false))
			{
				_strSitePath = urlPage.SchemaAndDomain();
				_lngSiteID = GetInt64HashCode(_strSitePath);
				
				_strPagePath = urlPage.PathAndQuery();
				// The page ID hashes the whole URL text, not only PagePath, so the same path on
				// two sites normally gets different IDs.
				_lngPageID = GetInt64HashCode(urlPage.ToString());
				
				return true;
			}
			
			return false;
		}
		
		private long GetInt64HashCode(string strText)
		{
			long lngHash = 0;
			if (false == string.IsNullOrEmpty(strText))
			{
				// Hashes the UTF-16 bytes of the text and reads the first eight bytes of the
				// digest as an Int64 in machine byte order. Null or empty text yields 0.
				var hash = new FNV1a(64);
				var arBuffer = System.Text.Encoding.Unicode.GetBytes(strText);
				lngHash = BitConverter.ToInt64(
					hash.ComputeHash(arBuffer), 0);
			}
			return lngHash;
		}
	}
}
