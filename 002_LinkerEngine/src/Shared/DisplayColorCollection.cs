/*
 * Provides one shared, lazily built list of every named WPF Colors property as a DisplayColor. The
 * list is ordered by hue, then saturation, then luminosity through ColorHueComparer, and random
 * picks can be drawn from it. Every public member calls UpdateList first, so the list is built by
 * reflection on first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Media;
using WelmeLio.Core.Rendering.ColorControl.ColorWheel;

namespace Linker.Engine.Shared
{
   public class ColorHueComparer :
      IComparer<DisplayColor>
   {
      #region Methods...

      /// <summary>
      /// Unpacks each int into an HSLColor, using named arguments because the parameter order is b,
      /// g, r. The hue difference decides the order; saturation breaks a tie, then luminosity.
      /// </summary>
      public int Compare(DisplayColor x, DisplayColor y)
      {
         int intHueDiff;
         HSLColor hslColorX = new HSLColor
            (
            b: (byte)(x.ColorValue >> 0 & 0xFF),
            g: (byte)(x.ColorValue >> 8 & 0xFF),
            r: (byte)(x.ColorValue >> 16 & 0xFF)
            );
         HSLColor hslColorY = new HSLColor
            (
            b: (byte)(y.ColorValue >> 0 & 0xFF),
            g: (byte)(y.ColorValue >> 8 & 0xFF),
            r: (byte)(y.ColorValue >> 16 & 0xFF)
            );
         intHueDiff = Diff(hslColorX.Hue - hslColorY.Hue);
         if (intHueDiff == 0)
         {
            intHueDiff = Diff(hslColorX.Saturation - hslColorY.Saturation);
         }
         if (intHueDiff == 0)
         {
            intHueDiff = Diff(hslColorX.Luminosity - hslColorY.Luminosity);
         }
         return intHueDiff;
      }

      /// <summary>
      /// Reduces a double difference to -1, 0 or 1. A cast to int would truncate 0.4 to 0, but this
      /// returns 1, so small fractional differences still order the colours.
      /// </summary>
      private int Diff(double dblValue)
      {
         if (dblValue < 0)
         {
            return -1;
         }
         if (dblValue > 0)
         {
            return 1;
         }
         return 0;
      }

      #endregion Methods...
   }

   public class DisplayColorCollection :
      IEnumerable<DisplayColor>
   {
      #region Property declarations...

      private List<DisplayColor> _lstColors;
      private static DisplayColorCollection s_colorCollection;
      private Random _randomColor = new Random();

      #endregion Property declarations...

      #region Constructors...

      private DisplayColorCollection()
      {
      }

      #endregion Constructors...

      #region Property definitions...

      /// <summary>
      /// Created on first access and then reused for the life of the process.
      /// </summary>
      public static DisplayColorCollection Instance
      {
         get
         {
            if (s_colorCollection == null)
            {
               s_colorCollection = new DisplayColorCollection();
            }
            return s_colorCollection; 
         }
      }

      public DisplayColor this[int intIndex]
      {
         get
         {
            this.UpdateList();
            return _lstColors[intIndex];
         }
      }

      public int Count
      {
         get
         {
            this.UpdateList();
            return _lstColors.Count;
         }
      }

      #endregion Property definitions...

      #region Methods...

      public IEnumerator<DisplayColor> GetEnumerator()
      {
         this.UpdateList();
         return _lstColors.GetEnumerator();
      }

      System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
      {
         this.UpdateList();
         return _lstColors.GetEnumerator();
      }

      /// <summary>
      /// Next(Count) yields an index from 0 to Count - 1, so any entry can be returned.
      /// </summary>
      public DisplayColor GetRandom()
      {
         this.UpdateList();
         int intIndex = _randomColor.Next(_lstColors.Count);
         return _lstColors[intIndex];
      }

      public int GetRandomColor()
      {
         return this.GetRandom().ColorValue;
      }

      /// <summary>
      /// Reads every public static property of Colors, passing null to GetValue because the
      /// properties are static. The list is re-sorted after each add, so once the loop ends it is
      /// in the comparer's order.
      /// </summary>
      private void UpdateList()
      {
         if (_lstColors == null)
         {
            _lstColors = new List<DisplayColor>();
            foreach (PropertyInfo info in typeof(Colors).GetProperties())
            {
               Color color = (Color)info.GetValue(null);
               _lstColors.Add(new DisplayColor(DisplayColor.ColorToInt(color), info.Name));
               _lstColors.Sort(new ColorHueComparer());
            }
         }
      }

      #endregion Methods...
   }
}
