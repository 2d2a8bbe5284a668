using System;
using System.ComponentModel;
using System.Windows.Forms.Design;

namespace Galrotro.Platform
{
    /// <summary>
    /// ImageFileNameEditorHelper
    /// </summary>
  public class ImageFileNameEditorHelper : FileNameEditor
  {
    #region C'tor

    /// <summary>
    /// Initializes a new instance of the <see cref="ImageFileNameEditorHelper"/> class.
    /// </summary>
    public ImageFileNameEditorHelper()
    { }

    #endregion

    #region FileNameEditor

    /// <summary>
    /// Initializes the default OpenFileDialog.
    /// </summary>
    /// <param name="openFileDialog">An OpenFileDialog.</param>
    protected override void InitializeDialog(System.Windows.Forms.OpenFileDialog openFileDialog)
    {
      base.InitializeDialog(openFileDialog);
      // Only existing files can be chosen; the filter offers the common image types and all files.
      openFileDialog.CheckFileExists = true;
      openFileDialog.ShowReadOnly = false;
      openFileDialog.Title = "Please select an image";
      openFileDialog.Filter = "BMP (*.bmp)|*.bmp|JPG (*.jpg)|*.jpg|PNG (*.png)|*.png|GIF (*.gif)|*.gif|All files (*.*)|*.*";
      openFileDialog.DefaultExt = string.Empty;
      // Adds the handler every time the dialog is initialized; the handler only casts the sender
      // and takes no further action.
      openFileDialog.FileOk += FileSelected;
    }

    #endregion

    #region EventHandler

    /// <summary>
    /// Handles the FileOk event of the openFileDialog control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.ComponentModel.CancelEventArgs"/> instance containing the event data.</param>
    private void FileSelected(object sender, CancelEventArgs e)
    {
      System.Windows.Forms.OpenFileDialog openFileDialog = sender as System.Windows.Forms.OpenFileDialog;
    }

    #endregion
  }
}
