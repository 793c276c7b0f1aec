using System;
using System.Collections.Generic;
using System.Drawing;

namespace WelmeLio.Core.WEB.Common.ImageIcons
{
    /// <summary>
    /// Reads the icon of a link tag (rel="icon" href="..." sizes="16x16 32x32")
    /// </summary>
    public static class ImageIconParser
    {
        /// <summary>
        /// The icon named by the attributes, none when there is no href
        /// </summary>
        public static IEnumerable<ImageIcon> ParseElement(ParameterBag linkAttributes)
        {
            string strHref = linkAttributes["href"].Trim();
            if (strHref.Length == 0)
            {
                yield break;
            }
            ImageIcon icon = new ImageIcon(strHref);
            foreach (string strSize in linkAttributes["sizes"].Split(new[] { ' ', ',', '\t' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (string.Equals(strSize, "any", StringComparison.OrdinalIgnoreCase))
                {
                    icon.Scalable = true;
                    continue;
                }
                string[] astrParts = strSize.ToLowerInvariant().Split('x');
                int iWidth, iHeight;
                if (astrParts.Length == 2 && int.TryParse(astrParts[0], out iWidth) && int.TryParse(astrParts[1], out iHeight))
                {
                    icon.Sizes.Add(new Size(iWidth, iHeight));
                }
            }
            yield return icon;
        }
    }
}
