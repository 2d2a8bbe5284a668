using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.LogEngine;
using Galrotro.Resources;
using Galrotro.View.Shared;
using Appearance = Galrotro.View.Shared.Appearance;

namespace Galrotro.View.Device
{
  /// <summary>
  /// Keeps a list of device items and groups them under a title.
  /// A device item can show device settings and indicate if a device is enabled are not.
  /// Whether a checkbox is active or not, depends on the currently active device, that cannot be disabled.
  /// </summary>
  internal sealed class DeviceGroupContainer : ListGroupContainer<IGuiDevice>
  {
    private readonly DeviceType deviceType;
    private Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.ViewDevice, "*DevV*");

    /// <summary>
    /// WLAN groups get their title from the string resolver. Every other device type uses the
    /// mobile devices title directly.
    /// </summary>
    public DeviceGroupContainer( DeviceType dt ) 
      : this( dt, dt == DeviceType.Wlan ? StringsResolverProxy.GetString(Strings.CurrentWLANDevices) : Strings.CurrentalvoZoDevices )
    {
    }

    public DeviceGroupContainer( DeviceType dt, String devName )
      : base( devName )
    {
      TitleFont = Galrotro.View.Shared.Appearance.Fonts.NormalBold;
      AutomaticIndicator = true;
      IndicationOffset = 0;
      Dock = System.Windows.Forms.DockStyle.Top;
      deviceType = dt;
    }

    /// <summary>
    /// Shows the devices in the GroupContainer by removing the current ones and adding the new devices.
    /// </summary>
    /// <param name="devices">Collection of Devices to show</param>
    public void ShowDevices( IEnumerable<IGuiDevice> devices )
    {
      // Existing items are cleared first, so a null list leaves the group empty and skips the
      // checkbox update.
      Clear();
      if ( devices == null )
      {
        return;
      }
      foreach ( var device in devices )
      {
        Add( device );
      }
      SetCheckBoxVisibility();
    }

    /// <summary>
    /// Null is not accepted here, unlike ShowDevices. RemoveDevices and UpdateExistingDevices would
    /// both throw on it.
    /// </summary>
    public void UpdateDevices( IEnumerable<IGuiDevice> devices )
    {
      // Stale controls are removed first, then survivors are refreshed, then new controls are
      // added. That way the new controls are positioned against the final set of children.
      RemoveDevices( devices );
      UpdateExistingDevices( devices );
      AddNewDevices( devices );
      SetCheckBoxVisibility();

      PositionControls();
      AdjustIndicators();
      Visible = ( Count > 0 ); // Hide DeviceGroupContainer if nothing is shown
    }

    /// <summary>
    /// Decides if the given device and the corresponding control should show the settings button.
    /// </summary>
    /// <param name="device">Determines if the device supports settings.</param>
    /// <param name="dc">The control of the device.</param>
    /// <returns>True if the button should be shown, otherwise false.</returns>
    private bool ShowSettingsButton( IGuiDevice device, DeviceControl dc )
    {
      // Only Gsm, Ucdm and IMT devices get a settings button. The dc argument is not used.
      switch ( device.DeviceType )
      {
        case DeviceType.Gsm:
        case DeviceType.Ucdm:
        case DeviceType.IMT:
          return true;
        default:
          return false;
      }
    }

    /// <summary>
    /// Shows settings button of the current device.
    /// Prepares the current device control to react upon a click to fire OnSettingsButtonClick event.
    /// </summary>
    /// <param name="device">Defines if settings button is shown or not</param>
    /// <param name="dc">Show settings button</param>
    private bool ActivateSettingsButton( IGuiDevice device, DeviceControl dc )
    {
      var button = ShowSettingsButton(device, dc);
      if ( !button )
      {
        return false;
      }
      // The handler captures this particular device, so a click always refers back to the device
      // the control was created for.
      dc.ButtonClick += ( sender, e ) =>
        {
          // If the button is clicked on a device, the device instance is passed to enable
          // device specific behavior
          OnSettingsButtonClick( device );
        };
      return true;
    }

    private void AddNewDevices( IEnumerable<IGuiDevice> devices )
    {
      if ( devices == null )
      {
        return;
      }

      //  We need to prevent adding new devices before the title control.
      var childIndex = 1;
      foreach ( IGuiDevice device in devices )  
      {
        DeviceControl dc = ( DeviceControl )ControlOf( device );
        //  If we could not find a controller for this device, we need to make a new one.
        if ( dc == null )  
        {
          dc = Add( device );
          //  We need to disable automatic positioning during ListGroupContainer::PositionControls()
          //  in order to keep the first child device from shifting down when we add a new child.
          Controls.SetChildIndex( dc, childIndex );  
        }
        //  Else, we need to update the controller so that the interface status
        //  of the device will be up to date.
        else                                       
        {
          // Existing controls only get their button visibility updated. The click handler is not
          // attached a second time.
          dc.IsButtonVisible = ShowSettingsButton( device, dc );
        }
        childIndex++;
      }
    }

    private void UpdateExistingDevices( IEnumerable<IGuiDevice> devices )
    {
      foreach ( var device in devices )
      {
        var dc = ( DeviceControl )ControlOf( device );
        if ( dc != null )
        {
          dc.UpdateControl();
        }
      }
    }

    /// <summary>
    /// Removes one or more devices from the device pane group.
    /// </summary>
    /// <param name="devices"></param>
    private void RemoveDevices( IEnumerable<IGuiDevice> devices )
    {
      var devicesToRemove = new List<ListItem<IGuiDevice>>();

      foreach ( ListItem<IGuiDevice> guiDevice in ItemControls )
      {
        var valid = false;
        var item = ( ListItem<IGuiDevice> )guiDevice;
        IGuiDevice device = item.Item;

        // Matching uses reference equality. A device that is equal but a different instance counts
        // as missing, and its control is removed.
        foreach ( IGuiDevice d in devices )
        {
          if ( d == device )
          {
            valid = true;
            break;
          }
        }
        if ( !valid )
        {
          devicesToRemove.Add( guiDevice );
        }
      }

      foreach ( ListItem<IGuiDevice> device in devicesToRemove )
      {
        // Removal happens after the loop, so ItemControls is never modified while it is being
        // enumerated.
        Controls.Remove( device );
      }
    }

    /// <summary>
    /// Chehe if all device controls are disabled, if so the current one cannot be disabled.
    /// </summary>
    private void SetCheckBoxVisibility()
    {
      // do this only for WLAN or IMT groups, others will show a checkbox
      if ( deviceType == DeviceType.Wlan || deviceType == DeviceType.IMT )
      {
        var allDisabled = true;
        DeviceControl current = null;
        foreach ( DeviceControl item in ItemControls )
        {
          // On the second item the method returns at once, so the hiding below only runs when
          // there is a single control.
          if ( !allDisabled )
          {
            // Already two active devices, nothing has to be checked anymore, just return.
            return;
          }

          current = item;
          allDisabled = false;
        }

        if ( current != null )
        {
          current.IsCheckboxVisible = false;
        }
      }
    }

    /// <summary>
    /// Adds a device entry to the device group.
    /// </summary>
    /// <param name="device">the device to add</param>
    private DeviceControl Add( IGuiDevice device )
    {
      var dc = new DeviceControlFactory().CreateControl( device );
      dc.CheckedChanged += OnDeviceEnabledChanged;
      // The click handler is attached only when the button is shown. The result also sets the
      // button's visibility.
      dc.IsButtonVisible = ActivateSettingsButton( device, dc );
      Controls.Add( dc );
      var index = Controls.IndexOf( dc );
      logger.Log(TraceLevel.Info, "Add device control {0}, at index: {1}", device.Name, index);
      dc.UpdateControl();
      return dc;
    }

    public event MisaliaAction<IGuiDevice, bool> DeviceEnabledChanged;

    private void OnDeviceEnabledChanged( object sender, EventArgs e )
    {
      var dc = sender as DeviceControl;
      if ( dc == null )
      {
        return;
      }

      IGuiDevice item = dc.Item;
      bool enabled = dc.Checked;

      // propagate the change to whoever might be interested
      var handler = DeviceEnabledChanged;
      if ( handler != null )
      {
        handler(item, enabled);
      }
    }

    /// <summary>
    /// User has clicked device settings button.
    /// </summary>
    /// <param name="device">Clicked device</param>
    private void OnSettingsButtonClick( IGuiDevice device )
    {
      OnSelectedItemChangeSettings( device );
    }

    public void Deselect()
    {
      if ( SelectedItem != null )
      {
        // The control is deselected before SelectedItem is cleared, because ControlOf needs the
        // item to find its control.
        ControlOf(SelectedItem).Selected = false;
        SelectedItem = null;
      }
    }
  }
}
