/*
 * Base dialog for the WiFi views. It builds a fixed layout in code: header and explanation labels
 * in a flow panel, a rounded border, a bottom image and two help controls. It resolves a help file
 * once at construction and sends both help controls and the form's help request through
 * OnHelpClick, which raises HelpClicked and then opens the overview topic. DisableButtons and
 * EnableButtons toggle ViewClosingDisabled, which OnClosing uses to veto closing. Subclasses reach
 * the controls through the protected fields.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.IO;
using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Galrotro.CommonDialogs;
using Galrotro.Contracts.View;
using Galrotro.Data;
using Galrotro.View.Shared;
using Galrotro.Resources;

namespace Galrotro.View.AdvancedView
{
    internal abstract class GlobalWiFi : Form, IGlobalWiFiView
    {
        public event EventHandler HelpClicked;

        /// <summary>
        /// Design size of the client area, read by NewClientSize and DecideOnAutoScrolling; 450 by
        /// 510 equals the ClientSize that Initialize sets.
        /// </summary>
        protected int ClientWidth = 450;
        protected int ClientHeight = 510;

        protected RoundedBorder roundedBorder;
        protected RenderedLabel lblHeaderText;
        protected RenderedLabel lblExplanation;
        protected PictureBox imgDraw;
        protected GlobalWiFiButton btnHelp;
        /// <summary>
        /// Resolved once in the constructor by GetHelpFile and passed to every ShowHelpContent
        /// call.
        /// </summary>
        private readonly string helpFile;
        private Button btnHelpImage;
        /// <summary>
        /// Holds the ViewClosingDisabled value from before DisableButtons, so EnableButtons
        /// restores that value instead of forcing false.
        /// </summary>
        protected bool isDisabled;
        protected FlowLayoutPanel flowPanel;

        /// <summary>
        /// While true, OnClosing cancels every close, including the Close issued by HideView.
        /// </summary>
        protected bool ViewClosingDisabled { get; set; }

        /// <summary>
        /// Maps onto the form's Text, so the header shown is the title bar caption.
        /// </summary>
        protected string Header
        {
            get { return Text; }
            set { Text = value; }
        }

        /// <summary>
        /// Virtual so subclasses can change the label font. Each read builds a new Font instance.
        /// </summary>
        protected virtual Font AppearanceFont
        {
            get { return new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((Byte)(0))); }
        }

        protected virtual Font AppearanceMessageFont
        {
            get { return new Font("Verdana", 7.9F, FontStyle.Bold, GraphicsUnit.Point, ((Byte)(0))); }
        }

        protected GlobalWiFi()
        {
            // Must run first, because the following lines dereference lblExplanation, btnHelp and
            // btnHelpImage, which Initialize creates.
            Initialize();

            helpFile = GetHelpFile();
            // Lets the form see key events before the focused control does.
            KeyPreview = true;
            ViewClosingDisabled = false;
            isDisabled = false;
            Icon = null;
            lblExplanation.Text = string.Empty;
            ShowInTaskbar = false;
            btnHelp.Text = Strings.ButtonHelp;

            // Bind the Help button of the form to the generic Help event of the Form
            btnHelp.LeftMouseButtonClick += OnHelpClick;
            // Both help controls share OnHelpClick, so either one raises HelpClicked and opens the
            // same topic.
            btnHelpImage.Click += OnHelpClick;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // If we are disabling the closing of the view, set close to cancel
            // Else, pass the event down the stack.
            if (ViewClosingDisabled)
            {
                // Returning here skips base.OnClosing, so Closing subscribers are not told about a
                // vetoed close.
                e.Cancel = true;
                return;
            }
            base.OnClosing(e);
        }

        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            // Marking the request handled and routing it to OnHelpClick makes the form's help
            // request behave like a click on the help buttons.
            hevent.Handled = true;
            OnHelpClick(this, hevent);
            base.OnHelpRequested(hevent);
        }
       
        public virtual void DisableButtons()
        {
            // Saves the prior flag before forcing it true. Trace: if closing was open, isDisabled
            // becomes false. A second call before EnableButtons stores true, so the next
            // EnableButtons leaves closing blocked.
            isDisabled = ViewClosingDisabled;
            ViewClosingDisabled = true;

            btnHelpImage.Enabled = false;

            btnHelp.Enabled = false;
        }

        public virtual void EnableButtons()
        {
            ViewClosingDisabled = isDisabled;
            btnHelp.Enabled = true;
            btnHelpImage.Enabled = true;
        }

        public virtual void ShowView()
        {
            // Modal: ShowDialog blocks the caller until the form closes.
            ShowDialog();
        }

        public virtual void HideView()
        {
            // Close goes through OnClosing, so while ViewClosingDisabled is true this leaves the
            // dialog open.
            Close();
        }

        public virtual void ShowView(IWin32Window handle)
        {
            ShowDialog(handle);
        }

        /// <summary>
        /// View Hel Content for the given topic
        /// </summary>
        /// <param name="topic">Topic as specified in FilePaths</param>
        protected void ShowHelpContent(string topic)
        {
            // Opens the given topic inside helpFile with HelpNavigator.Topic.
            DisplayMessages.ShowHelp(this, helpFile, HelpNavigator.Topic, topic);
        }

        protected string FlowString(string input)
        {
            // Returns the input unchanged.
            return input;
        }

        protected virtual bool DecideOnAutoScrolling()
        {
            // True when the design height exceeds the current client height, for example 510
            // against a 480-pixel client.
            return ClientHeight > ClientSize.Height;
        }

        /// <summary>
        /// Clamps the design size to the working area minus the window frame. Example: a 1024 by
        /// 600 working area, border width 3 and caption 23 give 1018 and 571, which clamp to 450 by
        /// 510. A working height of 500 gives a height of 471.
        /// </summary>
        protected virtual Size NewClientSize()
        {
            int screenWith = SystemInformation.WorkingArea.Width -
                 (2 * SystemInformation.FixedFrameBorderSize.Width);

            int screenHeight = SystemInformation.WorkingArea.Height -
                (2 * SystemInformation.FixedFrameBorderSize.Width + SystemInformation.CaptionHeight);

            screenWith = screenWith < ClientWidth ? screenWith : ClientWidth;
            screenHeight = screenHeight < ClientHeight ? screenHeight : ClientHeight;


            return new Size(screenWith < ClientWidth ? screenWith : ClientWidth,
                            screenHeight < ClientHeight ? screenHeight : ClientHeight);
        }

        protected Font ChangeFontSize(Font font, float fsize, bool bold=true)
        {
            // Keeps the name, unit, charset and vertical flag. The style becomes only Bold or
            // Regular, so italic or underline on the source font is dropped.
            return new Font(font.Name, fsize, bold ? FontStyle.Bold : FontStyle.Regular, font.Unit, font.GdiCharSet, font.GdiVerticalFont);
        }

        protected Font ChangeFontSytle(Font font, bool bold = true)
        {
            // Same size as the source font; only the bold flag changes.
            return ChangeFontSize(font, font.Size, bold);
        }

        protected class RoundedBorder : RoundedBorderControl
        {
            public RoundedBorder()
            {}

            
        }

        /// <summary>
        /// Fixed 385 by 2 label with a 3D border, drawn as a thin horizontal rule.
        /// </summary>
        protected class Seperator : Label
        {
            public Seperator()
            {
                AutoSize = false;
                BorderStyle = BorderStyle.Fixed3D;
                Size = new Size(385, 2);
            }
        }
        /// <summary>
        /// Borderless 385 by 10 label that only takes up vertical space.
        /// </summary>
        protected class Filler : Label
        {
            public Filler()
            {
                AutoSize = false;
                BorderStyle = BorderStyle.None;
                Size = new Size(385, 10);
            }
        }

        /// <summary>
        /// languageCode serves as the search pattern for subdirectories of BinDirectory. Inside a
        /// match, the first .chm whose name contains "MobileBroadband" wins. When nothing matches,
        /// or any exception is thrown (a missing directory or denied access), the configured
        /// HelpfileMobileConnect path is returned.
        /// </summary>
        private string GetHelpFile(string languageCode = "en-GB")
        {
            try
            {
                IFileSystemData fileSystemData = EnvironmentData.GetInstance().FileSystem;

                string[] langDirs = Directory.GetDirectories(fileSystemData.BinDirectory, languageCode);
                foreach (string dir in langDirs)
                {
                    DirectoryInfo directoryInfo = new DirectoryInfo(dir);
                    string dirName = directoryInfo.Name;
                    if (dirName.Contains(languageCode))
                    {
                        FileInfo[] helpFiles = directoryInfo.GetFiles("*.chm");
                        foreach (FileInfo info in helpFiles)
                        {
                            if (info.Name.Contains("MobileBroadband"))
                            {
                                return info.FullName;
                            }
                        }
                    }
                }
                return EnvironmentData.GetInstance().Languages.HelpfileMobileConnect;
            }
            catch (Exception)
            {
                return EnvironmentData.GetInstance().Languages.HelpfileMobileConnect;
            }
        }

        protected class RenderedLabel : Label
        {
            public RenderedLabel()
            {
                // ClearType with grid fitting is the default hint until a caller changes it.
                TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
            }

            public TextRenderingHint TextRenderingHint { get; set; }

            // Renders the label with the configured rendering hint
            protected override void OnPaint(PaintEventArgs pe)
            {
                // Applied to the Graphics before the base paint, so the label's text is drawn with
                // this hint.
                pe.Graphics.TextRenderingHint = TextRenderingHint;
                base.OnPaint(pe);
            }

            
        }

        private void Initialize()
        {
            // Resource manager keyed on GlobalWiFi; supplies the two background images read below.
            var resources = new System.ComponentModel.ComponentResourceManager(typeof (GlobalWiFi));
            lblHeaderText = new RenderedLabel();
            lblExplanation = new RenderedLabel();
            roundedBorder = new RoundedBorder();
            imgDraw = new PictureBox();
            btnHelpImage = new Button();
            btnHelp = new GlobalWiFiButton();
            ((ISupportInitialize)imgDraw).BeginInit();
            // 
            // imgDraw
            // 
            imgDraw.BackgroundImage = (Image)resources.GetObject("imgDraw.BackgroundImage");
            imgDraw.BackgroundImageLayout = ImageLayout.Stretch;
            imgDraw.Dock = DockStyle.Bottom;
            imgDraw.ErrorImage = null;
            imgDraw.InitialImage = null;
            imgDraw.Location = new Point(0, 403);
            imgDraw.Name = "imgDraw";
            imgDraw.Size = new Size(517, 144);
            imgDraw.TabStop = false;

            //
            // btnHelpImage
            //
            btnHelpImage.BackColor = Color.Transparent;
            btnHelpImage.FlatStyle = FlatStyle.Flat;
            btnHelpImage.FlatAppearance.BorderSize = 0;
            btnHelpImage.FlatAppearance.BorderColor = Color.White;
            btnHelpImage.FlatAppearance.CheckedBackColor = Color.White;
            btnHelpImage.FlatAppearance.MouseDownBackColor = Color.White;
            btnHelpImage.FlatAppearance.MouseOverBackColor = Color.White;
            btnHelpImage.Anchor = AnchorStyles.Left;
            // The 32-pixel help icon is scaled down to match the 20 by 20 button.
            btnHelpImage.Image = new Bitmap(Images.Help_32x32, new Size(20, 20));
            btnHelpImage.Location = new Point(0, 0);
            btnHelpImage.Name = "btnHelpImage";
            btnHelpImage.Size = new Size(20, 20);
            btnHelpImage.TabIndex = 0;
            btnHelpImage.TabStop = true;

            //
            // Help button
            //
            btnHelp.AutoSizeMode = AutoSizeMode.GrowOnly;
            btnHelp.Size = new Size(95, 30);
            btnHelp.MinimumSize = new Size(0, 30);
            btnHelp.Anchor = AnchorStyles.Left;
            btnHelp.Dock = DockStyle.Top;
            btnHelp.TabStop = true;
            btnHelp.TabIndex = 1;

            // 
            // flowPanel 
            // 
            flowPanel = new FlowLayoutPanel
                            {
                                AutoSize = true,
                                AutoSizeMode = AutoSizeMode.GrowOnly,
                                BackColor = Color.Transparent,
                                Location = new Point(30 + Images.WLAN.Width, 30),
                                MaximumSize = new Size(300, 55),
                                Size = new Size(300, 55)
                            };
            // The panel sits at x = 30 plus the WLAN width, just right of the icon that
            // DrawIconRectangle paints from x 25, and can grow to 300 by 55 at most. The flow
            // break puts the explanation on its own row below the header.
            flowPanel.Controls.Add(lblHeaderText);
            flowPanel.SetFlowBreak(lblHeaderText, true);
            flowPanel.Controls.Add(lblExplanation);
            // 
            // roundedBorder
            // 
            roundedBorder.BackColor = Color.Transparent;
            // A mid grey (154, 154, 154) border with a 4-pixel corner radius.
            roundedBorder.BorderColor = Color.FromArgb(((Byte)(154)), ((Byte)(154)), ((Byte)(154)));
            roundedBorder.DisplayMargin = 1;
            roundedBorder.Location = new Point(25, 90);
            roundedBorder.Name = "roundedBorder";
            roundedBorder.Radius = 4;
            roundedBorder.Size = new Size(400, 215);
            roundedBorder.TabIndex = 1;
            // 
            // lblHeaderText
            // 
            lblHeaderText.AutoSize = true;
            lblHeaderText.Dock = DockStyle.Top;
            lblHeaderText.Anchor = AnchorStyles.Left;
            lblHeaderText.BackColor = SystemColors.Window;
            lblHeaderText.BorderStyle = BorderStyle.None;
            lblHeaderText.Font = AppearanceFont;
            lblHeaderText.Name = "lblHeaderText";
            lblHeaderText.MinimumSize=new Size(28,25);
            lblHeaderText.Size = new Size(0, 25);
            lblHeaderText.TabIndex = 2;
            lblHeaderText.Text = string.Empty;
            lblHeaderText.TabStop = false;
            // 
            // lblExplanation
            // 
            lblExplanation.BackColor = SystemColors.Window;
            lblExplanation.BorderStyle = BorderStyle.None;
            lblExplanation.Font = AppearanceFont;
            lblExplanation.AutoSize = true;
            lblExplanation.Anchor = AnchorStyles.Left;
            lblExplanation.Name = "lblExplanation";
            lblExplanation.Size = new Size(400, 50);
            lblExplanation.TabIndex = 3;
            lblExplanation.TabStop = false;
            // 
            // Form
            // 
            BackColor = SystemColors.Control;
            BackgroundImage = (Image)resources.GetObject("$this.BackgroundImage");
            BackgroundImageLayout = ImageLayout.Stretch;
            StartPosition = FormStartPosition.CenterParent;
            // Same values as ClientWidth and ClientHeight. NewClientSize works from those fields,
            // not from this.
            ClientSize = new Size(450, 510);
            Controls.Add(roundedBorder);
            Controls.Add(imgDraw);
            Controls.Add(flowPanel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "GlobalWiFi";
            ((ISupportInitialize)imgDraw).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        protected void DrawIconRectangle(PaintEventArgs e)
        {
            // The target rectangle uses the WLAN icon's own size while the bitmap comes from its
            // 48 by 48 variant, so DrawImage scales that bitmap into the rectangle.
            var imageRectangle = new Rectangle(25, 20, Images.WLAN.Size.Width, Images.WLAN.Size.Height);
            e.Graphics.DrawImage(new Icon(Images.WLAN, 48, 48).ToBitmap(), imageRectangle);
        }

        protected virtual void OnHelpClick(object sender, EventArgs e)
        {
            var handler = HelpClicked;
            if (handler != null)
            {
                // Subscribers get fresh EventArgs, not the arguments passed to this method, so the
                // HelpEventArgs from a help request are not forwarded.
                handler(this, new EventArgs());
            }

            // The overview topic opens whether or not anyone subscribed to HelpClicked.
            ShowHelpContent(QualaliaHelpTopics.OverviewGlobalWiFi);
        }
    }
}
