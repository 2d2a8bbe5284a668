using Galrotro.View.Shared;
using Galrotro.Resources;

namespace Galrotro.View.Connection
{
    partial class View
    {
        #region Component Designer generated code

        /// <summary>
        /// initializes the components
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();

            labelListSelection = new AntiAliasedLabel()
                                     {
                                         Font = Appearance.Fonts.NormalBold,
                                         ForeColor = Appearance.ForeColor,
                                         AutoSize = false,
                                         TextAlign = System.Drawing.ContentAlignment.MiddleLeft
                                     };

            container = CreateConnectionListControl();

            this.containerPanel = new System.Windows.Forms.FlowLayoutPanel
                                      {
                                          Dock = System.Windows.Forms.DockStyle.Fill,
                                          // keep the wrapped listcontrol together with the labellistselection on the left side
                                          AutoSize = true,
                                          FlowDirection = System.Windows.Forms.FlowDirection.TopDown,
                                          WrapContents = false
                                      };

            this.containerPanel.ControlAdded +=
                new System.Windows.Forms.ControlEventHandler(this.ContainerControlAdded);
            this.containerPanel.ControlRemoved +=
                new System.Windows.Forms.ControlEventHandler(this.ContainerControlRemoved);

            this.containerPanel.Controls.AddRange(new System.Windows.Forms.Control[]
                                                      {
                                                          labelListSelection,
                                                          container
                                                      });
            this.upDownPanel = new UpDownPanel();
            this.upDownPanel.Visible = true;

            // keep the wrapped listcontrol together with the labellistselection on the left side
            this.AutoSize = true;
            this.WrapContents = false;
            this.FlowDirection = System.Windows.Forms.FlowDirection.LeftToRight;

            this.BackColor = Appearance.BackColor;
            this.Controls.AddRange(new System.Windows.Forms.Control[]
                                                   {
                                                       containerPanel,
                                                       upDownPanel
                                                   });
            this.ResumeLayout();
        }

        #endregion

        private System.EventHandler<Data.GenericEventArgs<Contracts.Common.IConnectionProfile>> showEditDialog;
        /// <summary>
        /// occurs when the dialogbox should be shown (modal or modeless)
        /// </summary>
        public event System.EventHandler<Data.GenericEventArgs<Contracts.Common.IConnectionProfile>> ShowEditDialog
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { showEditDialog += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { showEditDialog -= value; }
        }

        private System.EventHandler<Contracts.Model.ServiceEventArgs> selectedServiceModuleChanged;
        public event System.EventHandler<Contracts.Model.ServiceEventArgs> SelectedServiceModuleChanged
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { selectedServiceModuleChanged += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { selectedServiceModuleChanged -= value; }
        }

        private System.EventHandler<Data.GenericEventArgs<System.Guid>> selectedProfileChanged;
        public event System.EventHandler<Data.GenericEventArgs<System.Guid>> SelectedProfileChanged
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { selectedProfileChanged += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { selectedProfileChanged -= value; }
        }
        
        public event System.EventHandler<Data.GenericEventArgs<Contracts.Common.PriorizationDirection>> MoveSelectedItem
        {
            add { this.upDownPanel.MoveSelectedItem += value; }
            remove { this.upDownPanel.MoveSelectedItem -= value; }
        }

        private System.EventHandler<Data.GenericEventArgs<Contracts.Common.IConnectionProfile>> currentSettingSelected;
        /// <summary>
        /// The current Connection is selected
        /// </summary>
        public event System.EventHandler<Data.GenericEventArgs<Contracts.Common.IConnectionProfile>> CurrentSettingSelected
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { currentSettingSelected += value; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { currentSettingSelected -= value; }
        }

        private System.Collections.Generic.IEnumerable<Data.IRankModule> serviceModules;
        private Data.IRankModule selectedItem;
        private ConnectionListControl container;
        private ConnectionProfileControl selectedProfileControl;
        private System.Collections.Generic.IEnumerable<Contracts.Model.IMainConnection> mainconnections;
        private System.Collections.Generic.IList<ConnectionControl> ConnectionList;
        private UpDownPanel upDownPanel;
        private AntiAliasedLabel labelListSelection;
        private System.Windows.Forms.FlowLayoutPanel containerPanel;
    }
}
