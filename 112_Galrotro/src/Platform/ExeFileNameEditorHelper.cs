/*
 * Customizes the file-picker dialog of the design-time file name editor so it lists .exe files
 * first, with an all-files fallback, and accepts only existing files.
 */
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Microsoft.Win32;

namespace Galrotro.Platform
{
    /// <summary>
    /// a Windows Forms editor
    /// </summary>
    public class ExeFileNameEditorHelper : FileNameEditor
    {
        #region Ctor

        /// <summary>
        /// specialized ctor
        /// </summary>
        public ExeFileNameEditorHelper()
        {
        }


        #endregion Ctor

        #region Methods

        /// <summary>
        /// overidden in order to have extensions, title etc.
        /// </summary>
        /// <param name="openFileDialog">
        /// OpenFileDIalog
        /// </param>
        protected override void InitializeDialog(OpenFileDialog openFileDialog)
        {
            // Base setup runs first so the settings below override whatever it assigns.
            base.InitializeDialog(openFileDialog);

            openFileDialog.CheckFileExists = true;
            openFileDialog.ShowReadOnly = false;
            openFileDialog.Title = "Please select an image";
            // FilterIndex defaults to 1, the first pair, so .exe files show initially.
            openFileDialog.Filter = "EXE (*.exe)|*.exe|All files (*.*)|*.*";
            // Empty, so no extension is appended to typed names.
            openFileDialog.DefaultExt = string.Empty;
            openFileDialog.FileOk += FileSelected;
        }


        /// <summary>
        /// Leaving e.Cancel unset lets the dialog close with the chosen file.
        /// </summary>
        private void FileSelected(object sender, System.ComponentModel.CancelEventArgs e)
        {
            var go = sender as OpenFileDialog;
        }




        #endregion Methods



    }
}
