/*
 * Pairs a colour packed as 0xRRGGBB in an int with a name, and converts between that packing and
 * WPF Color, which carries the alpha the packing lacks.
 */
using System.Windows.Media;

namespace Linker.Engine.Shared
{
   public class DisplayColor
   {
      #region Property declarations...

      private readonly int _intColor;
      private readonly string _strName;

      #endregion Property declarations...

      #region Constructors...

      public DisplayColor(int intColor, string name)
      {
         _intColor = intColor;
         _strName = name;
      }

      #endregion Constructors...

      #region Property definitions...

      public int ColorValue
      {
         get
         {
            return _intColor;
         }
      }

      public string Name
      {
         get
         {
            return _strName;
         }
      }

      #endregion Property definitions...

      #region Methods...

      /// <summary>
      /// Null maps to transparent. Bits above the low 24 are ignored and FromRgb makes the result
      /// opaque; for example 0x336699 gives R 51, G 102, B 153.
      /// </summary>
      public static Color IntToColor(int? intColor)
      {
         if (intColor != null)
         {
            byte bRed = (byte)(intColor >> 16 & 0xFF);
            byte bGreen = (byte)(intColor >> 8 & 0xFF);
            byte bBlue = (byte)(intColor & 0xFF);
            return Color.FromRgb(bRed, bGreen, bBlue);
         }
         return Colors.Transparent;
      }

      /// <summary>
      /// Alpha is dropped, so colours that differ only in alpha pack to the same int.
      /// </summary>
      public static int ColorToInt(Color color)
      {
         return (color.R << 16) | (color.G << 8) | (color.B << 0);
      }

      #endregion Methods...
   }
}
