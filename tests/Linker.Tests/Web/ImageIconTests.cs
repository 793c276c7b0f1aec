/*
 * Icons are parsed from link attributes and ordered by how well their sizes fit a target.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using WelmeLio.Core.WEB.Common;
using WelmeLio.Core.WEB.Common.ImageIcons;
using Xunit;

namespace Linker.Tests.Web
{
    public class ImageIconTests
    {
        private static ImageIcon Icon(string strHref, string strSizes)
        {
            ParameterBag bagLink = new ParameterBag();
            bagLink["HREF"] = strHref;
            if (strSizes != null)
            {
                bagLink["sizes"] = strSizes;
            }
            // One link element gives one icon even when "sizes" lists two sizes, as with "16x16
            // 48x48".
            return ImageIconParser.ParseElement(bagLink).Single();
        }

        [Fact]
        public void IconNearestAboveTheTargetSizeComesFirst()
        {
            List<ImageIcon> lstIcons = new List<ImageIcon> { Icon("plain.ico", null), Icon("small.png", "16x16"), Icon("big.png", "192x192"), Icon("multi.ico", "16x16 48x48") };
            // For a 32x32 target, multi.ico (with 48x48) is nearest above it, then big.png
            // (192x192), then small.png (16x16). plain.ico, which has no sizes, comes last.
            lstIcons.Sort(new ImageIconComparer(new Size(32, 32)));
            Assert.Equal(new[] { "multi.ico", "big.png", "small.png", "plain.ico" }, lstIcons.Select(i => i.Location));

            // A bag with no HREF gives no icons.
            Assert.Empty(ImageIconParser.ParseElement(new ParameterBag()));
        }
    }
}
