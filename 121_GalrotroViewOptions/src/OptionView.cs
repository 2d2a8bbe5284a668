/*
 * A modal options dialog that shows one registered page at a time. AddOptionView adds each page
 * control to a scrolling panel, hidden, and puts its display name into the list box in the same
 * call, so list entry i always belongs to pages[i]. Changing the list selection calls ShowPage,
 * which makes only the matching page visible. Show selects the first entry if nothing is selected
 * yet, which shows that page, then runs the dialog modally and returns the result set by OK or
 * Cancel.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Galrotro.CommonDialogs;
using Galrotro.Gui.Interfaces.Presenter;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Resources;

namespace Galrotro.View.Options
{
    /// <summary>
    /// The Options dialog (IOptionView of 095's OptionPresenter): the pages' names in a list on the
    /// left, the selected page on the right, OK and Cancel below. Show returns how it was closed.
    /// </summary>
    internal sealed class OptionView : DialogFormBase, IOptionView
    {
        private readonly ListBox pageList;
        private readonly Panel pagePanel;
        private readonly List<Control> pages = new List<Control>();

        public event Action<IPresenter> PresenterUnselected;
        public event Action<IPresenter> PresenterSelected;

        public OptionView()
        {
            Text = Strings.ResourceManager.GetString("StrMenuOptions");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(660, 480);

            // Top edge of the button row area: the client height minus the button height and two
            // gaps. With a gap of 12 and a 23-pixel button this is 480 − 24 − 23 = 433, so the
            // list and panel are 421 pixels high.
            int pagesBottom = ClientSize.Height - 2 * ButtonDistance - btnOK.Height;
            pageList = new ListBox
            {
                Location = new Point(ButtonDistance, ButtonDistance),
                Size = new Size(170, pagesBottom - ButtonDistance),
                IntegralHeight = false
            };
            // The panel starts half a gap to the right of the list, and its width subtracts that
            // half gap plus a full right margin. ButtonDistance * 3 / 2 multiplies before
            // dividing, so an odd gap is rounded down only once.
            pagePanel = new Panel
            {
                Location = new Point(pageList.Right + ButtonDistance / 2, ButtonDistance),
                Size = new Size(ClientSize.Width - pageList.Right - ButtonDistance * 3 / 2, pagesBottom - ButtonDistance),
                AutoScroll = true
            };
            Controls.Add(pageList);
            Controls.Add(pagePanel);

            btnOK.DialogResult = DialogResult.OK;
            btnCancel.DialogResult = DialogResult.Cancel;
            // Both buttons sit one gap above the bottom edge, inside the band kept free by
            // pagesBottom.
            btnOK.Top = btnCancel.Top = ClientSize.Height - ButtonDistance - btnOK.Height;
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ConfigureButtons(new List<Button> { btnCancel, btnOK });

            // A selection index of -1 hides every page, because no i in ShowPage matches it.
            pageList.SelectedIndexChanged += (sender, e) => ShowPage(pageList.SelectedIndex);
        }

        /// <summary>
        /// Shows the dialog modally, the first page selected.
        /// </summary>
        public new DialogResult Show()
        {
            // Setting SelectedIndex raises SelectedIndexChanged, so page 0 is visible before the
            // dialog opens. A selection left from an earlier Show is kept. With no pages, nothing
            // is selected and the panel stays empty.
            if (pageList.SelectedIndex < 0 && pageList.Items.Count > 0)
            {
                pageList.SelectedIndex = 0;
            }

            return ShowDialog();
        }

        /// <summary>
        /// A locked page is shown, but disabled.
        /// </summary>
        public void AddOptionView(string displayName, Control view, bool isLocked)
        {
            // Docked to the top, the page spans the panel width and keeps its own height.
            // AutoScroll on the panel lets a taller page scroll.
            view.Dock = DockStyle.Top;
            view.Visible = false;
            // Disabling the page also disables its child controls, so a locked page can be read
            // but not edited.
            view.Enabled = !isLocked;
            pagePanel.Controls.Add(view);
            // Adding to pages and adding to the list in the same call keeps their indices aligned,
            // which ShowPage relies on.
            pages.Add(view);
            pageList.Items.Add(displayName);
        }

        public void Init()
        {
        }

        public void ActivatePresenter(IPresenter presenter)
        {
        }

        public void DeactivatePresenter(IPresenter presenter)
        {
        }

        public void RegisterEvents()
        {
        }

        public void UnregisterEvents()
        {
        }

        private void ShowPage(int index)
        {
            for (int i = 0; i < pages.Count; i++)
            {
                pages[i].Visible = i == index;
            }
        }
    }
}
