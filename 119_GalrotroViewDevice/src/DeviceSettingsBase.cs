/*
 * A device settings dialog that puts three tab pages, for network preferences, power management
 * and SIM options, inside a tab control. The constructor builds the layout, creates the page
 * controls, wires up the buttons and help, and gives each page the models and the device id. After
 * that, UpdateGuiElements refreshes all three pages, and the change-notification methods each pass
 * the change to a single page. Clicking OK records the outcome, which is read later through
 * Result, and closes the form.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using Galrotro.Contracts.Model;
using Galrotro.Core.Contracts;
using Galrotro.CommonDialogs;
using Galrotro.Platform;
using Galrotro.Resources;
using Galrotro.LogEngine;
using Infragistics.Win.UltraWinToolbars;
using Galrotro.Base.Contracts;

namespace Galrotro.View.Device
{
  internal class DeviceSettingsBase : DialogFormBase
  {
    private static readonly Logger Log = LoggerProvider.GetKnownLogger( KnownLoggerType.ViewDevice );

    private System.ComponentModel.IContainer components;
    private GroupBox GroupSettings;
    protected TabControl PageContainer;
    protected TabPage tabPageSim;
    protected TabPage tabPageNetwork;
    protected TabPage tabPagePower;
    private DeviceSettingsNetworkPage networkPage;
    private DeviceSettingsPowerMgmPage powerMgmPage;
    private DeviceSettingsSimOptionsPage simOptionsPage;
    private DialogResult result;

    internal DeviceSettingsBase()
      : this( null, null, null, Guid.Empty, null )
    {
    }

    internal DeviceSettingsBase( IDeviceModel deviceModel, IPinOptionsModel pinOptionsModel, IUltraCardModel ultraCardModel, Guid deviceId, IDeviceEntry toBeRemovedDeviceEntry )
    {
      // Order matters: InitializeComponent creates the tab pages that InitializeResources fills,
      // and InitializeResources creates the page fields that the SetInformation calls below use,
      // so reordering these calls would dereference null fields.
      InitializeComponent();
      InitializeResources();
      RegisterEvents();
      simOptionsPage.SetInformation( pinOptionsModel, ultraCardModel, deviceId, toBeRemovedDeviceEntry );
      networkPage.SetInformation( deviceModel, deviceId );
      powerMgmPage.SetInformation( deviceModel, deviceId );
      // Raises this dialog's OnPreferredWanConnectionChanged whenever the network page raises its
      // own; the null-conditional invoke does nothing when no one has subscribed.
      networkPage.OnPreferredWanConnectionChanged += () => OnPreferredWanConnectionChanged?.Invoke();
    }

    protected override void Dispose( bool disposing )
    {
      if ( disposing && components != null )
      {
        components.Dispose();
      }
      base.Dispose( disposing );
    }

    private void InitializeComponent()
    {
      GroupSettings = new GroupBox();
      PageContainer = new TabControl();
      tabPageNetwork = new TabPage();
      tabPagePower = new TabPage();
      tabPageSim = new TabPage();
      GroupSettings.SuspendLayout();
      PageContainer.SuspendLayout();
      SuspendLayout();
      // 
      // btnOK
      // 
      btnOK.AutoSize = true;
      btnOK.Location = new System.Drawing.Point( 324, 353 );
      btnOK.Margin = new Padding( 2 );
      btnOK.Size = new System.Drawing.Size( 72, 23 );
      // 
      // btnCancel
      // 
      btnCancel.AutoSize = true;
      btnCancel.Location = new System.Drawing.Point( 402, 353 );
      btnCancel.Margin = new Padding( 2 );
      btnCancel.Size = new System.Drawing.Size( 72, 23 );
      // 
      // GroupSettings
      // 
      GroupSettings.BackColor = System.Drawing.Color.Transparent;
      GroupSettings.Controls.Add( PageContainer );
      GroupSettings.Dock = DockStyle.Top;
      GroupSettings.Location = new System.Drawing.Point( 0, 0 );
      GroupSettings.Margin = new Padding( 2, 2, 2, 2 );
      GroupSettings.Name = "GroupSettings";
      GroupSettings.Padding = new Padding( 2, 2, 2, 2 );
      GroupSettings.Size = new System.Drawing.Size( 492, 352 );
      GroupSettings.TabIndex = 2;
      GroupSettings.TabStop = false;
      // 
      // PageContainer
      // 
      PageContainer.Controls.Add( tabPageNetwork );
      PageContainer.Controls.Add( tabPagePower );
      PageContainer.Controls.Add( tabPageSim );
      PageContainer.Dock = DockStyle.Top;
      PageContainer.Location = new System.Drawing.Point( 2, 16 );
      PageContainer.Margin = new Padding( 4, 4, 4, 4 );
      PageContainer.Name = "PageContainer";
      PageContainer.SelectedIndex = 0;
      PageContainer.Size = new System.Drawing.Size( 488, 324 );
      PageContainer.TabIndex = 0;
      // 
      // tabPageNetwork
      // 
      tabPageNetwork.Dock = DockStyle.Fill;
      tabPageNetwork.Location = new System.Drawing.Point( 4, 22 );
      tabPageNetwork.Name = "tabPageNetwork";
      tabPageNetwork.Padding = new Padding( 3, 3, 3, 3 );
      tabPageNetwork.Size = new System.Drawing.Size( 480, 298 );
      tabPageNetwork.TabIndex = 4;
      tabPageNetwork.UseVisualStyleBackColor = true;
      // 
      // tabPagePower
      // 
      tabPagePower.Dock = DockStyle.Fill;
      tabPagePower.Location = new System.Drawing.Point( 4, 22 );
      tabPagePower.Name = "tabPagePower";
      tabPagePower.Padding = new Padding( 3, 3, 3, 3 );
      tabPagePower.Size = new System.Drawing.Size( 479, 285 );
      tabPagePower.TabIndex = 2;
      tabPagePower.UseVisualStyleBackColor = true;
      // 
      // tabPageSim
      // 
      tabPageSim.Dock = DockStyle.Fill;
      tabPageSim.Location = new System.Drawing.Point( 4, 22 );
      tabPageSim.Name = "tabPageSim";
      tabPageSim.Padding = new Padding( 3, 3, 3, 3 );
      tabPageSim.Size = new System.Drawing.Size( 479, 285 );
      tabPageSim.TabIndex = 5;
      tabPageSim.UseVisualStyleBackColor = true;
      // 
      // DeviceSettingsBase
      // 
      AutoSize = true;
      AutoScaleDimensions = new System.Drawing.SizeF( 7F, 13F );
      AutoScaleMode = AutoScaleMode.Font;
      ClientSize = new System.Drawing.Size( 492, 380 );
      Controls.Add( GroupSettings );
      FormBorderStyle = FormBorderStyle.FixedDialog;
      HelpButton = true;
      Margin = new Padding( 2, 2, 2, 2 );
      MaximizeBox = false;
      MinimizeBox = false;
      Name = "DeviceSettingsBase";
      ShowIcon = false;
      StartPosition = FormStartPosition.CenterScreen;
      Text = "Device Settings";
      Controls.SetChildIndex( GroupSettings, 0 );
      Controls.SetChildIndex( btnCancel, 0 );
      Controls.SetChildIndex( btnOK, 0 );
      GroupSettings.ResumeLayout( false );
      PageContainer.ResumeLayout( false );
      ResumeLayout( false );
      PerformLayout();
    }

    private void InitializeResources()
    {
      tabPageNetwork.Text = Strings.MobileDeviceNetworkPreferencesSettings;
      tabPagePower.Text = Strings.MobileDevicePowerManagementSettings;
      tabPageSim.Text = Strings.MobileDeviceSimOptionsSettings;

      networkPage = new DeviceSettingsNetworkPage { Dock = DockStyle.Top, Anchor = AnchorStyles.Left };
      powerMgmPage = new DeviceSettingsPowerMgmPage { Dock = DockStyle.Top, Anchor = AnchorStyles.Left };
      simOptionsPage = new DeviceSettingsSimOptionsPage { Dock = DockStyle.Top, Anchor = AnchorStyles.Left };
      tabPageNetwork.Controls.Add( networkPage );
      tabPagePower.Controls.Add( powerMgmPage );
      tabPageSim.Controls.Add( simOptionsPage );

      // Only OK is passed to ConfigureButtons, and it is labelled Close while Cancel is hidden, so
      // the dialog shows a single closing button.
      var buttonList = new System.Collections.Generic.List<Button> { btnOK };
      btnOK.Text = Strings.ButtonClose;
      btnCancel.Visible = false;
      btnCancel.Text = Strings.ButtonCancel;
      ConfigureButtons( buttonList );
      ShowIcon = false;
      Text = StringsResolverProxy.GetString( StringsResolverProxy.GetString( Strings.MobileDeviceSettings ) );
    }

    internal void UpdateGuiElements()
    {
      // The SIM page update has no try block, so an exception there propagates and skips the
      // network and power updates; the other two log their own exceptions and continue.
      UpdateGuiElementsForSimOptions();
      UpdateGuiElementsForRatPreferences();
      UpdateGuiElementsForPowerManagement();
    }

    private void UpdateGuiElementsForSimOptions()
    {
      simOptionsPage.UpdateGuiElements();
    }

    internal void SetSimUltraCardOptions()
    {
      simOptionsPage.SetUcFeatures();
    }

    private void UpdateGuiElementsForRatPreferences()
    {
      try
      {
        // The network page returns whether its content is visible; when it returns false, the
        // power tab is selected in place of the network tab, which is otherwise selected at index
        // 0.
        var visible = networkPage.UpdateGuiElements();
        //If RAT-preferences tab is not visible show the next tab
        if (!visible)
        {
          PageContainer.SelectTab(tabPagePower);
        }
      }
      catch (Exception ex)
      {
        Log.Log( TraceLevel.Error, ex );
      }
    }

    private void UpdateGuiElementsForPowerManagement()
    {
      try
      {
        powerMgmPage.UpdateGuiElements();
      }
      catch (Exception ex)
      {
        Log.Log( TraceLevel.Error, ex );
      }
    }

    /// <summary>
    /// Called if preferred network selection has been changed
    /// </summary>
    internal event MisaliaAction OnPreferredWanConnectionChanged;

    internal void OnPinOptionsChanged()
    {
      simOptionsPage.OnPinOptionsChanged();
    }

    internal void OnRatPreferencesChanged()
    {
      networkPage.OnRatPreferencesChanged();
    }

    protected void RegisterEvents()
    {
      btnCancel.Click += OnCancelClick;
      btnOK.Click += OnOkClick;
      // Each call adds the handlers again, so calling RegisterEvents twice without
      // DeregisterEvents in between would run every handler twice per event.
      HelpRequested += OnHelpRequested;
    }

    protected void DeregisterEvents()
    {
      btnOK.Click -= OnOkClick;
      btnCancel.Click -= OnCancelClick;
      HelpRequested -= OnHelpRequested;
    }

    private void OnHelpRequested( object sender, HelpEventArgs hlpevent )
    {
      try
      {
        // Any exception from showing help is caught and ignored, so it never reaches the caller.
        DisplayMessages.ShowHelp( this, EnvironmentData.GetInstance().Languages.HelpfileMobileConnect, HelpNavigator.Topic, QualaliaHelpTopics.DeviceSettings );
      }
      catch ( Exception )
      {
      }
    }

    internal bool Result
    {
      get
      {
        // True only after OK was clicked; Cancel stores DialogResult.Cancel, and a form closed any
        // other way leaves the field at its default, None, so both give false.
        return ( result == DialogResult.OK );
      }
    }

    internal Contracts.View.UltraCardOptions UltraCardOptions
    {
      get
      {
        return simOptionsPage.UltraCardOptions;
      }
    }

    protected virtual void OnCancelClick( object sender, EventArgs e )
    {
      result = DialogResult.Cancel;
    }

    protected virtual void OnOkClick( object sender, EventArgs e )
    {
      // The outcome is stored before Close so that Result already reads true once the form has
      // closed.
      result = DialogResult.OK;
      Close();
    }
  }
}
