using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using Microsoft.Win32;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.ApplicationCore.Boot.Services;
using WelmeLio.ApplicationCore.WPF.Areas.About.Messages;
using WelmeLio.ApplicationCore.WPF.Areas.CheckLicense.Messages;
using WelmeLio.ApplicationCore.WPF.Areas.CheckVersion.Messages;
using WelmeLio.ApplicationCore.WPF.Areas.ManageLicense.Messages;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.WPFGUI.Areas.Confirmation.Messages;
using WelmeLio.Core.WPFGUI.Messages;

namespace WelmeLio.ApplicationCore.WPF.Areas
{
  /// <summary>
  /// The application's answers to the messages its view models send: message boxes, questions,
  /// file and folder dialogs, links, and the about, version and licence areas. Each returns true
  /// when it handled the message.
  /// </summary>
  public static class AreaMessageHandlers
  {
    #region Constants
    private const int MAX_LISTED_ITEMS = 20;
    #endregion

    #region Messages and Questions
    /// <summary>
    /// Shows the message.
    /// </summary>
    public static bool ShowMessage(object sender, MsgShowMessage message)
    {
      ShowBox(message.Message, message.Name, MessageBoxButton.OK, MessageBoxImage.Information);
      return true;
    }

    /// <summary>
    /// Asks the question: yes proceeds, cancel (when offered) cancels.
    /// </summary>
    public static bool ConfirmSingle(object sender, MsgActionConfirmSingle message)
    {
      MessageBoxResult result = ShowBox(message.Message, message.Name, message.ShowCancel ? MessageBoxButton.YesNoCancel : MessageBoxButton.YesNo, MessageBoxImage.Question);
      message.Proceed = result == MessageBoxResult.Yes;
      message.Cancelled = result == MessageBoxResult.Cancel;
      return true;
    }

    /// <summary>
    /// Asks the question, listing the items it concerns: yes proceeds.
    /// </summary>
    public static bool ConfirmMultiple(object sender, MsgActionConfirmMultiple message)
    {
      StringBuilder sbText = new StringBuilder(message.Message);
      object[] aobjItems = message.Items?.Cast<object>().ToArray() ?? Array.Empty<object>();
      if (aobjItems.Length > 0)
        sbText.AppendLine().AppendLine();
      foreach (object objItem in aobjItems.Take(MAX_LISTED_ITEMS))
        sbText.AppendLine(objItem?.ToString());
      if (aobjItems.Length > MAX_LISTED_ITEMS)
        sbText.AppendLine(string.Format("... and {0} more", aobjItems.Length - MAX_LISTED_ITEMS));

      message.Proceed = ShowBox(sbText.ToString(), message.Name, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
      return true;
    }
    #endregion

    #region Dialogs and Links
    /// <summary>
    /// Asks for a file to open.
    /// </summary>
    public static bool ShowOpenFile(object sender, MsgShowOpenFile message)
    {
      OpenFileDialog dialog = new OpenFileDialog { Multiselect = message.Multiselect };
      ShowFileDialog(dialog, message);
      if (message.Proceed)
        message.FileNames = dialog.FileNames;
      return true;
    }

    /// <summary>
    /// Asks for a file to write.
    /// </summary>
    public static bool ShowSaveFile(object sender, MsgShowSaveFile message)
    {
      SaveFileDialog dialog = new SaveFileDialog { OverwritePrompt = message.OverwritePrompt };
      return ShowFileDialog(dialog, message);
    }

    /// <summary>
    /// Asks for a folder.
    /// </summary>
    public static bool ShowOpenFolder(object sender, MsgShowOpenFolder message)
    {
      OpenFolderDialog dialog = new OpenFolderDialog
      {
        Title = message.Description,
        InitialDirectory = message.SelectedPath
      };
      message.Proceed = dialog.ShowDialog(ActiveWindow()) == true;
      if (message.Proceed)
        message.SelectedPath = dialog.FolderName;
      return true;
    }

    /// <summary>
    /// Opens the address with the system's browser.
    /// </summary>
    public static bool OpenLink(object sender, MsgOpenLink message)
    {
      if (string.IsNullOrEmpty(message.Link))
        return false;

      Process.Start(new ProcessStartInfo(message.Link) { UseShellExecute = true });
      return true;
    }
    #endregion

    #region Areas
    /// <summary>
    /// Shows the product, its version and its about text.
    /// </summary>
    public static bool ShowAbout(object sender, MsgShowAbout message)
    {
      string strAbout = (ZoneApplication.Current.Services.FindFirst<IAppProductService>() as AppProductService)?.GetAboutText() ?? string.Empty;
      ShowBox(ProductTitle() + Environment.NewLine + Environment.NewLine + PlainText(strAbout), "About " + ProductName(), MessageBoxButton.OK, MessageBoxImage.Information);
      return true;
    }

    /// <summary>
    /// Shows the version running; there is no update service to ask for a newer one.
    /// </summary>
    public static bool ShowCheckVersion(object sender, MsgShowCheckVersion message)
    {
      ShowBox(ProductTitle() + Environment.NewLine + "No update service is set up, so no newer version can be looked for.", "Check Version", MessageBoxButton.OK, MessageBoxImage.Information);
      return true;
    }

    /// <summary>
    /// Reports the licence state: no licence is held.
    /// </summary>
    public static bool ShowCheckLicense(object sender, MsgShowCheckLicense message)
    {
      ShowBox(NoLicenceText(), "Check Licence", MessageBoxButton.OK, MessageBoxImage.Information);
      return true;
    }

    /// <summary>
    /// Reports the installed licences: none, and none can be added.
    /// </summary>
    public static bool ShowManageLicenses(object sender, MsgShowManageLicenses message)
    {
      ShowBox(NoLicenceText(), "Manage Licences", MessageBoxButton.OK, MessageBoxImage.Information);
      return true;
    }
    #endregion

    #region Private Functions
    private static Window ActiveWindow()
    {
      return Application.Current?.Windows.OfType<Window>().FirstOrDefault(window => window.IsActive);
    }

    private static MessageBoxResult ShowBox(string strText, string strCaption, MessageBoxButton button, MessageBoxImage image)
    {
      Window windowOwner = ActiveWindow();
      return windowOwner != null
        ? MessageBox.Show(windowOwner, strText ?? string.Empty, strCaption ?? string.Empty, button, image)
        : MessageBox.Show(strText ?? string.Empty, strCaption ?? string.Empty, button, image);
    }

    private static bool ShowFileDialog(FileDialog dialog, MsgShowFileDialog message)
    {
      dialog.Title = message.Title;
      dialog.Filter = message.Filter;
      dialog.InitialDirectory = message.InitialDirectory;
      dialog.FileName = message.FileName;
      dialog.CheckFileExists = message.CheckFileExists;
      dialog.CheckPathExists = message.CheckPathExists;
      dialog.ValidateNames = message.ValidateNames;

      message.Proceed = dialog.ShowDialog(ActiveWindow()) == true;
      if (message.Proceed)
        message.FileName = dialog.FileName;
      return true;
    }

    private static string ProductName()
    {
      Assembly assembly = Assembly.GetEntryAssembly();
      return assembly?.GetCustomAttribute<AssemblyProductAttribute>()?.Product ?? assembly?.GetName().Name ?? string.Empty;
    }

    private static string ProductTitle()
    {
      return ProductName() + " " + Assembly.GetEntryAssembly()?.GetName().Version;
    }

    private static string NoLicenceText()
    {
      return "No licence is installed: " + ProductName() + " runs as the free edition.";
    }

    /// <summary>
    /// The about text is inline markup with <%Name%> fields: line breaks kept, tags dropped, the
    /// product and company fields filled.
    /// </summary>
    private static string PlainText(string strMarkup)
    {
      Assembly assembly = Assembly.GetEntryAssembly();
      string strText = Regex.Replace(strMarkup, @"<LineBreak\s*/>", Environment.NewLine);
      strText = strText.Replace("<%ProductName%>", ProductName())
        .Replace("<%CompanyName%>", assembly?.GetCustomAttribute<AssemblyCompanyAttribute>()?.Company ?? string.Empty);
      strText = Regex.Replace(strText, @"<%[^%]*%>", string.Empty);
      return System.Net.WebUtility.HtmlDecode(Regex.Replace(strText, @"<[^>]*>", string.Empty));
    }
    #endregion
  }
}
