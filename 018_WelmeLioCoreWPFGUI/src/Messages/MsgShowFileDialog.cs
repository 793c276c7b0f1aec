namespace WelmeLio.Core.WPFGUI.Messages
{
  /// <summary>
  /// Asks the user for a file; the handler sets Proceed and FileName.
  /// </summary>
  public abstract class MsgShowFileDialog
  {
    /// <summary>
    /// Title of the dialog.
    /// </summary>
    public string Title { get; set; } = string.Empty;

    /// <summary>
    /// File types offered ("Name (*.ext)|*.ext|...").
    /// </summary>
    public string Filter { get; set; } = string.Empty;

    /// <summary>
    /// Folder the dialog opens in.
    /// </summary>
    public string InitialDirectory { get; set; } = string.Empty;

    /// <summary>
    /// The file proposed, then the file chosen.
    /// </summary>
    public string FileName { get; set; } = string.Empty;

    /// <summary>
    /// Whether the file must exist.
    /// </summary>
    public bool CheckFileExists { get; set; }

    /// <summary>
    /// Whether the folder must exist.
    /// </summary>
    public bool CheckPathExists { get; set; } = true;

    /// <summary>
    /// Whether the name must be a valid file name.
    /// </summary>
    public bool ValidateNames { get; set; } = true;

    /// <summary>
    /// Whether the user chose a file.
    /// </summary>
    public bool Proceed { get; set; }
  }
}
