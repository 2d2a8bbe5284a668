/*
 * Dialog for a WiFi shortcut. It adds a selection box filled from the given strings to the base
 * form and enables OK only when three values are non-empty: the box's text, the shortcut location
 * and the shortcut label. Change events from all three route to OnContentChanged, which recomputes
 * the OK state through EnableAccept. The program-based constructor passes the program's path,
 * name, tooltip and arguments to the base. Help requests open a WLAN settings help topic.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Galrotro.CommonDialogs;
using Galrotro.Core.Contracts;
using Galrotro.Resources;
using Galrotro.View.Shared;
using FormResources = Galrotro.Resources.Strings;

namespace Galrotro.View.Shortcut
{
   public class ShortcutSettingsWiFi : ShortcutSettingsBase
   {
      private SelectionBox wifiClientBox;

      public ShortcutSettingsWiFi(IEnumerable<string> selections)
      {
         InitializeResources(selections);
      }

      public ShortcutSettingsWiFi(IProgram program, IEnumerable<string> selections) : base(program.Path, program.Name, program.Tooltip, program.Arguments)
      {
         InitializeResources(selections);
         // Evaluates OK once after the handlers are attached, so a dialog opened with existing
         // values can start with OK enabled.
         OnContentChanged(this, null);
      }

      protected override void OnShown(System.EventArgs e)
      {
         base.OnShown(e);

         ShortcutLocation.SetFocus();
      }

      private void InitializeResources(IEnumerable<string> selections)
      {
         Text = FormResources.WiFiShortcutSettingsHeader;
         // OK starts disabled; only OnContentChanged turns it back on.
         btnOK.Enabled = false;

         RebuildRows();

         wifiClientBox = new SelectionBox {Label = FormResources.WiFiShortcutOptions};
         
         foreach (var selection in selections)
         {
            wifiClientBox.Add(selection);
         }

         // The selection box is added after the rows are rebuilt.
         AddObject(wifiClientBox);

         ShortcutLocation.Contentchanged += OnContentChanged;
         ShortcutLabel.Contentchanged += OnContentChanged;
         wifiClientBox.SelectionChanged += OnContentChanged;

         HelpRequested += OnHelpRequest;
      }

      /// <summary>
      /// A null control counts as accepted, so each check only applies once its control exists.
      /// </summary>
      private bool EnableAccept()
      {
         bool accept1 = true, 
            accept2 = true, 
            accept3 = true;

         if (wifiClientBox != null)
         {
            accept1 = !string.IsNullOrEmpty(wifiClientBox.Text);
         }
         if (ShortcutLocation != null)
         {
            accept2 = !string.IsNullOrEmpty(ShortcutLocation.Content);
         }
         if (ShortcutLabel != null)
         {
            accept3 = !string.IsNullOrEmpty(ShortcutLabel.Content);
         }
         return accept1 && accept2 && accept3;
      }

      private void OnHelpRequest(object sender, HelpEventArgs hlpevent)
      {
         // Any failure while opening help is swallowed, so a missing help file leaves the dialog
         // usable.
         try
         {
            DisplayMessages.ShowHelp(this,
                  Data.EnvironmentData.GetInstance().Languages.HelpfileMobileConnect, HelpNavigator.Topic, QualaliaHelpTopics.SettingsWLAN);
         }
         catch (System.Exception)
         {
            //Do Nothing.
         }
      }

      private void OnContentChanged(object sender, System.EventArgs e)
      {
         btnOK.Enabled = EnableAccept();
      }
   }
}
