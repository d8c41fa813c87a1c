using Gtk;
using GarraRio.GTK.DialogService;
using GarraRioViews;

namespace GarraRio.GTK.Dialogs.FileDialogs
{
  /// <summary>
  /// Directory Dialog View - Provides dialog for choosing a folder/directory,
  /// </summary>
  public class DirectoryDialogView : DialogView, IPathChooser
  {
    /// <summary>
    /// Chosen file/folder path
    /// </summary>
    public string ChosenPath { get; protected set; }
  }
}
