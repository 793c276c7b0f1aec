/*
 * Looks up the image for an OpenType in the application resources for one-way bindings, using the
 * same names LocationToImageConverter uses for its Open view.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

using Linker.WPFGUI.Constant;
using Linker.Storage.Contract.Interface.Storage;

namespace Linker.WPFGUI.Converters
{
  /// <summary>
  /// Converts a <see cref="OpenType"/> value to an associated <see cref="ImageSource"/>.
  /// </summary>
  [ValueConversion(typeof(OpenType), typeof(ImageSource))]
  public class ViewToImageConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      ImageSource imgResult = null;
      string strSource = string.Empty;

      // Null or a value of another type skips the switch, leaving the name empty.
      if (value is OpenType)
      {
        switch ((OpenType)value)
        {
          // No_Folders and Other both show the same document-folder image.
          case OpenType.No_Folders: strSource = "imageFolderDocument2"; break;
          case OpenType.Garbage: strSource = "imageFolderGray"; break;
          case OpenType.No_Tags: strSource = "imageTagGray"; break;
          case OpenType.Deleted: strSource = "imageGarbage"; break;
          case OpenType.All: strSource = "imageTextTree"; break;

          case OpenType.Expired: strSource = "imageCloudRefresh"; break;
          case OpenType.Missing: strSource = "imageLinkBroken"; break;
          case OpenType.DeletedLibrary: strSource = "imageLinkError"; break;
          case OpenType.New: strSource = "imageHourGlass"; break;
          case OpenType.Other: strSource = "imageFolderDocument2"; break;
        }
      }

      // If we have a valid resource
      if (string.IsNullOrEmpty(strSource) == false)
      {
        // Only non-empty names are looked up; FindResource throws if such a key is missing, so
        // every name above must exist as an application resource.
        imgResult = ((ImageSource)Application.Current.FindResource(strSource));
      }

      return imgResult;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
