/*
 * A header strip for option pages with an icon, a title and a subtitle label. Its setters write
 * straight to those child controls. IconImage also stretches the image to fill the icon box. Icon
 * exposes the picture box itself for further changes.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Galrotro.View.Options
{
    public partial class OptionsPageHeader : UserControl
    {
        public OptionsPageHeader()
        {
            InitializeComponent();
        }

        #region Public Properties

        public string Title
        {
            set { lbTitle.Text = value; }
        }

        public string FirstTitle
        {
            set { lbFirstTitle.Text = value; }
        }

        public bool FirstTitleVisible
        {
            set { lbFirstTitle.Visible = value; }
        }

        public Image IconImage
        {
            set 
            { 
                icon.Image = value;
                icon.SizeMode = PictureBoxSizeMode.StretchImage;
            }
        }

        public PictureBox Icon
        {
            get { return icon; }
        }

        #endregion
    }
}
