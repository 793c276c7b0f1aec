/*
 * Chooses an image for a SourceSelection by its view type, and for the Open view by its open type
 * as well. The Open-type image names match ViewToImageConverter. Any value that isn't a
 * SourceSelection, or that matches no case, leaves the name empty and yields null.
 */
using System;
using System.Windows.Media;
using System.Windows;
using System.Windows.Data;

using System.Globalization;

using Linker.WPFGUI.Constant;
using Linker.Engine.Navigation;
using Linker.Storage.Contract.Interface.Storage;

namespace Linker.WPFGUI.Converters
{
  [ValueConversion(typeof(SourceType), typeof(ImageSource))]
  public class LocationToImageConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      ImageSource imgResult = null;
      string strSource = string.Empty;

      // Get local source value
      Linker.Engine.Model.SourceSelection entitySource = value as Linker.Engine.Model.SourceSelection;
      if (entitySource != null)
      {
        // Switch on the source type
        ViewType enSource = entitySource.SourceType;
        switch (enSource)
        {
          case ViewType.Construct: strSource = "imageHelicopter"; break;
          case ViewType.Folder:
            // The Home known folder gets its own image and every other folder shares the folder
            // image; the break after the else runs for both branches.
            if (entitySource.Folder.ID == Storage.Contract.Constant.KnownFolder.Home)
              strSource = "imageHome";
            else
              strSource = "imageFolder"; break;
          case ViewType.Tags: strSource = "imageTag"; break;
          case ViewType.Open:
            // Open views branch on a second enum; an unlisted OpenType leaves the name empty.
            switch (entitySource.OpenType)
            {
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
            break;
        }
      }

      // If we have a valid resource
      if (string.IsNullOrEmpty(strSource) == false)
      {
        // FindResource throws if a named key is missing from the application resources, unlike the
        // TryFindResource lookups used by some other converters here.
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
