/*
 * Panel listing programs as shortcuts. A ProgramGroupContainer sits in a top-down inner panel,
 * with an up/down panel beside it. The container's selection, checked-state and settings events
 * are relayed as this view's own events, and MoveSelectedItem subscribers are attached directly to
 * the up/down panel. Callers push data back in through UpdateProgramList, AddProgram,
 * UpdateProgram and ProgramMoved. UpdateUpDownPanel sets which move buttons are usable.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Model;
using Galrotro.Contracts.View;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.Platform;
using Galrotro.View.Shared;

namespace Galrotro.View.Shortcut
{
   internal sealed class ShortcutsView : FlowLayoutPanel, IEnhancedProgramView, IMinimumWidthRequired
   {
		private static readonly UserInterfaceLog Logger = UserInterfaceLog.GetLogger();
      private readonly IDisplayResolution displayDimensions;
      private ProgramGroupContainer container;
      private FlowLayoutPanel containerPanel;
      private UpDownPanel upDownPanel;

      public event EventHandler<ProgramEventArgs> SelectedProgramChanged;
      public event EventHandler<CheckedStateChangedEventArgs<IProgram>> ShowAsShortcutChanged;
      public event EventHandler<SettingsChangedEventArgs<IProgram>> ShowSettingsDialog;
      
      public ShortcutsView(IDisplayResolution displayResolutionProvider)
      {
         displayDimensions = displayResolutionProvider;
         InitializeComponent();
      }

      public void Init()
      {
         if (container == null)
         {
            return;
         }

         // Repeatedly deletes the program of the first entry while the container still holds
         // entries.
         while (container.Count > 0)
         {
            if (container[0] is ProgramControl item)
            {
               container.Delete(item.Item);
            }
         }
      }

      /// <summary>
      /// Handlers are stored on the up/down panel, not on this view.
      /// </summary>
      public event EventHandler<GenericEventArgs<PriorizationDirection>> MoveSelectedItem
      {
         add
         {
            upDownPanel.MoveSelectedItem += value;
         }
         remove
         {
            upDownPanel.MoveSelectedItem -= value;
         }
      }

      public IProgram SelectedProgram
      {
         get
         {
            return container.SelectedItem;
         }
      }

      /// <summary>
      /// Matches visible programs to container entries by position. The index counts only visible
      /// programs: an existing control at that index gets the new program and refreshes, otherwise
      /// the program is added. Entries past the last visible program are then deleted. For example,
      /// with 5 entries and 3 visible programs, entries 0–2 are updated and entries 3 and 4 are
      /// removed.
      /// </summary>
      public void UpdateProgramList(IEnumerable<IProgram> programs)
      {
         var index = 0;
         foreach (var p in programs)
         {
            if (!p.IsVisible)
            {
               continue;
            }
            if (container[index] is ProgramControl item)
            {
               item.Item = p;
               item.UpdateContent();
            }
            else
            {
               AddProgram(p);
            }
            index++;
         }

         while (container.Count > index)
         {
            if (container[index] is ProgramControl item)
            {
               container.Delete(item.Item);
            }

            // The selection is reset once the count has shrunk down to the number of visible
            // programs.
            if (container.Count <= index)
            {
               container.ResetSelection();
            }
         }
      }

      public void ProgramMoved(PriorizationDirection direction, IProgram program)
      {
         container.Reorder(direction, program);
      }

      public string SelectNewProgram()
      {
         var dialog = new OpenFileDialog();
         var result = dialog.ShowDialog();

         // Returns null when the dialog is cancelled.
         return result == DialogResult.OK ? dialog.FileName : null;
      }

      /// <summary>
      /// Returns without adding when the program equals an existing item, so duplicates are never
      /// added.
      /// </summary>
      public void AddProgram(IProgram program)
      {
         foreach (var item in container.Items)
         {
            if (program.Equals(item))
            {
               return;
            }
         }

         Logger.Log(TraceLevel.Verbose, "Adding program to view: {0}", program);

         container.Add(program);
      }

      public void UpdateProgram(IProgram program)
      {
         container.UpdateProgram(program);
      }

      /// <summary>
      /// Returns an empty string when nothing is selected, null on cancel, and otherwise the chosen
      /// file.
      /// </summary>
      public string BrowseSelectedProgram()
      {
         if (SelectedProgram != null)
         {
            var dialog = new OpenFileDialog();

            var programPath = SelectedProgram.Path;
            // When the profile uses another VPN with a non-empty location, the dialog opens at
            // that location instead of the selected program's path.
            if (MisaliaSettings.Profile.VPN.UseOtherVPN &&
               !string.IsNullOrEmpty(MisaliaSettings.Profile.VPN.Location))
            {
               programPath = MisaliaSettings.Profile.VPN.Location;
            }

            dialog.RestoreDirectory = true;
            if (!string.IsNullOrEmpty(programPath))
            {
               dialog.FileName = Path.GetFileName(programPath);
               dialog.InitialDirectory = Path.GetDirectoryName(programPath);
            }
            else
            {
               // Without any path, browsing starts in Program Files.
               dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            }

            var result = dialog.ShowDialog();

            return result == DialogResult.OK ? dialog.FileName : null;
         }

         return string.Empty;
      }

      /// <summary>
      /// Logging and raising happen only when there are subscribers.
      /// </summary>
      private void OnSelectedProgramChanged()
      {
         var handler = SelectedProgramChanged;

         if (handler != null)
         {
            Logger.Log(TraceLevel.Info, "Shortcut selected: {0}", container.SelectedItem);

            handler(this, new ProgramEventArgs(container.SelectedItem));
         }
      }

      private void OnShowAsShortcutChanged(CheckedStateChangedEventArgs<IProgram> e)
      {
         Logger.Log(TraceLevel.Info, "Show as shortcut changed: {0}=>{1}", e.Checked.ToString(), e.Item);

         var handler = ShowAsShortcutChanged;
         if (handler != null)
         {
            handler(this, e);
         }
      }

      /// <summary>
      /// The container's minimum width is 605 scaled by the horizontal GUI factor, truncated, plus
      /// 10. At a factor of 1.5 this gives 907 + 10 = 917. The inner panel flows top-down, and this
      /// panel places it left of the up/down panel.
      /// </summary>
      private void InitializeComponent()
      {
         this.SuspendLayout();

         container = new ProgramGroupContainer();
         container.SelectedItemChanged += ProgramClicked;
         container.CheckedChanged += ShowAsShortcutClicked;
         container.SelectedItemChangeSettings += OnShowSettingsDialog;

         const float targetWidth = 605;
         var minWidth = (int)(targetWidth * displayDimensions.GuiScaleFactor.Width) + 10;

         container.MinimumSize = new Size(minWidth, 0);

         upDownPanel = new UpDownPanel();
         upDownPanel.Visible = true;

         containerPanel = new FlowLayoutPanel
                             {
                                Dock = DockStyle.Fill,
                                AutoSize = true,
                                FlowDirection = FlowDirection.TopDown,
                                WrapContents = false,
                             };
         containerPanel.Controls.AddRange(new Control[] { container });

         this.AutoSize = true;

         WrapContents = false;
         FlowDirection = FlowDirection.LeftToRight;

         Controls.AddRange(
            new Control[]
            {
               containerPanel,
               upDownPanel,
            });

         ResumeLayout();
      }

      /// <summary>
      /// Position is a flag set. A single-item list can be both Top and Bottom, which disables both
      /// buttons.
      /// </summary>
      public void UpdateUpDownPanel(ListPosition position)
      {
         var isTop = (position & ListPosition.Top) != 0;
         var isBottom = (position & ListPosition.Bottom) != 0;

         upDownPanel.UpEnabled = !isTop;
         upDownPanel.DownEnabled = !isBottom;
      }

      /// <summary>
      /// Subtracts the container's horizontal margin and a fixed 100 from the width. A width of 800
      /// with a 6-pixel margin gives 694. The size is assigned only when it changes.
      /// </summary>
      public void SetMinimumWidth(int width)
      {
         var margin = 100;
         var minWidth = width - container.Margin.Size.Width - margin;

         if (container.MinimumSize.Width != minWidth)
         {
            container.MinimumSize = new Size(minWidth, 0);
         }
      }

      private void ProgramClicked(object sender, EventArgs e)
      {
         OnSelectedProgramChanged();
      }

      private void ShowAsShortcutClicked(object sender, CheckedStateChangedEventArgs<IProgram> e)
      {
         OnShowAsShortcutChanged(e);
      }

      /// <summary>
      /// Forwards the container as sender, not this view.
      /// </summary>
      private void OnShowSettingsDialog(object sender, SettingsChangedEventArgs<IProgram> e)
      {
         var handler = ShowSettingsDialog;
         handler?.Invoke(sender, e);
      }

      #region IEnhancedProgramView implementation

      public System.Windows.Forms.UserControl UserControl
      {
         get
         {
            throw new System.NotSupportedException();
         }
      }

      /// <summary>
      /// Explicit interface members map to the control's own Visible and Enabled.
      /// </summary>
      bool IView.Visible
      {
         get
         {
            return this.Visible;
         }
         set
         {
            this.Visible = value;
         }
      }

      bool IView.Enabled
      {
         get
         {
            return this.Enabled;
         }
         set
         {
            this.Enabled = value;
         }
      }

      #endregion
   }
}
