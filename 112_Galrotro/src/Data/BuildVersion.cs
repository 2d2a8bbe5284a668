/*
 * Records which product build created a piece of data and when, and supplies two property-grid
 * file pickers. BuildVersion stamps itself at construction from the EnvironmentData singleton and
 * shows both values through ToString. The two FileNameEditor subclasses only adjust the
 * OpenFileDialog that the base editor shows, setting its title, filter and existence check.
 */
namespace Galrotro.Data
{
    using System;
    using System.Drawing.Design;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;
    using System.Xml.Serialization;
    using Galrotro.Base.Contracts;
    using Galrotro.Common;

    [Serializable]
    public class BuildVersion
    {
        #region [ Constructor ]

        public BuildVersion()
        {
            // Local time, not UTC. Both values describe the moment and build of construction, and
            // anything that assigns the properties afterwards replaces them.
            this.CreationDate = DateTime.Now;
            this.VersionInfo = EnvironmentData.GetInstance().Product.BuildVersion.ToString();
        }

        #endregion [ Constructor ]

        #region [ Public Members ]

        public DateTime CreationDate { get; set; }

        public string VersionInfo { get; set; }

        public override string ToString()
        {
            // Gives "V=" + version + "; Created=" + day/month/year
            // hours:minutes:seconds.milliseconds. The "/" in the pattern is replaced by the
            // current culture's date separator, so the output can differ between machines.
            return String.Concat("V=", this.VersionInfo, "; Created=", this.CreationDate.ToString("dd/MM/yyyy HH:mm:ss.fff"));
        }

        #endregion [ Public Members ]
    }

    /// <summary>
    /// Lets you filter on the image files only.
    /// </summary>
    public class ImageFileNameEditorHelper : FileNameEditor
    {
        /// <summary>
        /// Initializes the OpenFileDialog with filter to filter only images
        /// </summary>
        /// <param name="openFileDialog">The OpenFileDialog to edit.</param>
        protected override void InitializeDialog(OpenFileDialog openFileDialog)
        {
            base.InitializeDialog(openFileDialog);

            openFileDialog.CheckFileExists = true;
            openFileDialog.ShowReadOnly = false;
            openFileDialog.Title = "Please select an image";
            // Entries come in description|pattern pairs. With the dialog's default FilterIndex of
            // 1, the list opens showing BMP files only, and the user must pick All files to see
            // every type together.
            openFileDialog.Filter = "BMP (*.bmp)|*.bmp|JPG (*.jpg)|*.jpg|PNG (*.png)|*.png|GIF (*.gif)|*.gif|All files (*.*)|*.*";
            // An empty DefaultExt means no extension is appended to a name typed without one.
            openFileDialog.DefaultExt = "";

            openFileDialog.FileOk += new System.ComponentModel.CancelEventHandler(this.FileSelected);
        }

        private void FileSelected(object sender, System.ComponentModel.CancelEventArgs e)
        {
            OpenFileDialog dialog = sender as OpenFileDialog;
        } 
    }

    /// <summary>
    /// Lets you filter on the EXE files only.
    /// </summary>
    public class ExeFileNameEditorHelper : FileNameEditor
    {
        /// <summary>
        /// Initializes the OpenFileDialog with filter to filter only EXE files
        /// </summary>
        /// <param name="openFileDialog">The OpenFileDialog to edit.</param>
        protected override void InitializeDialog(OpenFileDialog openFileDialog)
        {
            base.InitializeDialog(openFileDialog);
            openFileDialog.CheckFileExists = true;
            openFileDialog.ShowReadOnly = false;
            openFileDialog.Title = "Please select an image";
            openFileDialog.Filter = "EXE (*.exe)|*.exe|All files (*.*)|*.*";
            openFileDialog.DefaultExt = "";

            openFileDialog.FileOk += new System.ComponentModel.CancelEventHandler(this.FileSelected);
        }

        private void FileSelected(object sender, System.ComponentModel.CancelEventArgs e)
        {
            OpenFileDialog dialog = sender as OpenFileDialog;
        }
    }
}
