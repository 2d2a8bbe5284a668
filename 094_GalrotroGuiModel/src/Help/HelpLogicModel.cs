/*
 * Maps help requests raised by secondary windows to help topics and shows them. The constructor
 * attaches one handler to each help event of ISecondaryWindowsModel. Each handler picks a topic,
 * and most route through DisplayHelpForTopic into the common language help file named by the GUI
 * separation object. Any exception is caught and shown through ICommonDialogsModel instead of
 * reaching the window that raised the event. The PIN entry handler can show a configured custom
 * help file instead, and the help-support handler chooses between two topics by caption.
 */
using System;
using System.Windows.Forms;
using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Resources;

namespace Galrotro.Gui.Model.Help
{
    internal class HelpLogicModel
    {
        private readonly ISecondaryWindowsModel secondaryWindows;
        private readonly ICommonDialogsModel commonDialogs;
        /// <summary>
        /// Supplies the help file path and the optional custom PIN help file name; it is resolved
        /// in the constructor before any handler is attached.
        /// </summary>
        private readonly IL2CoreGuiSeparation coreGuiSeparation;

        /// <summary>
        /// When no custom file name is set (null or empty), this falls back to the standard PIN
        /// topic. Otherwise the custom file is shown through the secondary windows model with the
        /// EnterPIN caption.
        /// </summary>
        private void OnEnterOrTogglePinHelpShouldBeDisplayed(Form parent)
        {
            try
            {
                string customEnterPinHelpName = coreGuiSeparation.GuiElementsCustomEnterPinHelpFileName;
                if (String.IsNullOrEmpty(customEnterPinHelpName))
                {
                    DisplayHelpForEnterPin(parent);
                    return;
                }
                secondaryWindows.DisplayHelpSupport(parent, false, customEnterPinHelpName, Strings.EnterPIN, true);
            }
            catch (Exception exception)
            {
                commonDialogs.DisplayException(exception);
            }
        }

        /// <summary>
        /// PUK entry has no topic of its own and shows the PIN help, as do the new-PIN and
        /// change-PIN handlers below.
        /// </summary>
        private void OnEnterPukHelpShouldBeDisplayed(Form parent)
        {
            try
            {
                DisplayHelpForEnterPin(parent);
            }
            catch (Exception exception)
            {
                commonDialogs.DisplayException(exception);
            }
        }

        private void OnEnterNewPinHelpShouldBeDisplayed(Form parent)
        {
            try
            {
                DisplayHelpForEnterPin(parent);
            }
            catch (Exception exception)
            {
                commonDialogs.DisplayException(exception);
            }
        }

        private void OnChangePinHelpShouldBeDisplayed(Form parent)
        {
            try
            {
                DisplayHelpForEnterPin(parent);
            }
            catch (Exception exception)
            {
                commonDialogs.DisplayException(exception);
            }
        }

        /// <summary>
        /// This handler and the manage-conflicts handler both lead to the same resolve-conflicts
        /// topic.
        /// </summary>
        private void OnChooseConflictManagementOptionHelpShouldBeDisplayed(Form parent)
        {
            try
            {
                DisplayHelpForResolveConflicts(parent);
            }
            catch (Exception exception)
            {
                commonDialogs.DisplayException(exception);
            }
        }

        private void OnManageConflictsHelpShouldBeDisplayed(Form parent)
        {
            try
            {
                DisplayHelpForResolveConflicts(parent);
            }
            catch (Exception exception)
            {
                commonDialogs.DisplayException(exception);
            }
        }

        /// <summary>
        /// Called if HelpSupport should be displayed
        /// </summary>
        /// <param name="parent">the help window parent</param>
        /// <param name="showHelpSupport">true if the help support is allowed to be shown</param>
        /// <param name="caption">the windows caption</param>
        private void OnHelpSupportHelpShouldBeDisplayed(Form parent, bool showHelpSupport, string caption)
        {
            try
            {
                // Nothing is shown and no error is raised.
                if (!showHelpSupport)
                {
                    return;
                }
                string topic;

                // The topic is chosen by comparing the caption text with the localized SIM
                // activation caption; any other caption, including null, gives the general
                // help-support topic.
                if (caption == Strings.SimActivationCaption)
                {
                    topic = QualaliaHelpTopics.SimActivation;
                }
                else
                {
                    topic = QualaliaHelpTopics.HelpSupport;
                }

                DisplayHelpForTopic(parent, topic);
            }
            catch (Exception exception)
            {
                commonDialogs.DisplayException(exception);
            }
        }

        private void OnViewAvailableWlansHelpShouldBeDisplayed(Form parent)
        {
            try
            {
                DisplayHelpForTopic(parent, QualaliaHelpTopics.SelectWlan);
            }
            catch (Exception exception)
            {
                commonDialogs.DisplayException(exception);
            }

        }

        private void OnCreateOrEditWlanProfileHelpShouldBeDisplayed(Form parent)
        {
            try
            {
                DisplayHelpForTopic(parent, QualaliaHelpTopics.SettingsWLAN);
            }
            catch (Exception exception)
            {
                commonDialogs.DisplayException(exception);
            }
        }

        /// <summary>
        /// Removing a device and choosing among multiple devices share the device selection topic.
        /// </summary>
        private void OnRemoveDeviceHelpShouldBeDisplayed(Form parent)
        {
            try
            {
                DisplayHelpForTopic(parent, QualaliaHelpTopics.DeviceSelection);
            }
            catch (Exception exception)
            {
                commonDialogs.DisplayException(exception);
            }
        }

        private void OnDeviceSettingsHelpShouldBeDisplayed(Form parent)
        {
            try
            {
                DisplayHelpForTopic(parent, QualaliaHelpTopics.DeviceSettings);
            }
            catch (Exception exception)
            {
                commonDialogs.DisplayException(exception);
            }
        }

        private void OnViewAvailableNetworksHelpShouldBeDisplayed(Form parent)
        {
            try
            {
                DisplayHelpForTopic(parent, QualaliaHelpTopics.SelectalvoZo);
            }
            catch (Exception exception)
            {
                commonDialogs.DisplayException(exception);
            }
        }

        private void OnMultipleDevicesHelpShouldBeDisplayed(Form parent)
        {
            try
            {
                DisplayHelpForTopic(parent, QualaliaHelpTopics.DeviceSelection);
            }
            catch (Exception exception)
            {
                commonDialogs.DisplayException(exception);
            }
        }

        /// <summary>
        /// Also used by the PIN handler as the fallback when no custom help file is configured.
        /// </summary>
        private void DisplayHelpForEnterPin(Form parent)
        {
            DisplayHelpForTopic(parent, QualaliaHelpTopics.EnterPIN);
        }

        private void DisplayHelpForResolveConflicts(Form parent)
        {
            DisplayHelpForTopic(parent, QualaliaHelpTopics.ResolveConflicts);
        }

        /// <summary>
        /// Every topic-based help goes through here, so all of it opens the same language help file
        /// and only the topic differs. Exceptions are not caught here; they are left to the calling
        /// handler.
        /// </summary>
        private void DisplayHelpForTopic(Form parent, string topic)
        {
            commonDialogs.DisplayHelp(parent, coreGuiSeparation.EnvironmentLanguagesHelpfileMobileConnect, topic);
        }

        /// <summary>
        /// Fields are assigned before the handlers are attached, so no handler can run with them
        /// unset. The subscriptions hold references to this object's handlers, so it stays
        /// reachable as long as secondaryWindows does.
        /// </summary>
        internal HelpLogicModel(ISecondaryWindowsModel secondaryWindows, ICommonDialogsModel commonDialogs, ICoreInstanceProvider coreInstanceProvider)
        {
            this.secondaryWindows = secondaryWindows;
            this.commonDialogs = commonDialogs;
            coreGuiSeparation = coreInstanceProvider.GetInstanceOf<IL2CoreGuiSeparation>();

            // connect to signals
            this.secondaryWindows.EnterOrTogglePinHelpShouldBeDisplayed += OnEnterOrTogglePinHelpShouldBeDisplayed;
            this.secondaryWindows.EnterPukHelpShouldBeDisplayed += OnEnterPukHelpShouldBeDisplayed;
            this.secondaryWindows.EnterNewPinHelpShouldBeDisplayed += OnEnterNewPinHelpShouldBeDisplayed;
            this.secondaryWindows.ChangePinHelpShouldBeDisplayed += OnChangePinHelpShouldBeDisplayed;
            this.secondaryWindows.ChooseConflictManagementOptionHelpShouldBeDisplayed += OnChooseConflictManagementOptionHelpShouldBeDisplayed;
            this.secondaryWindows.ManageConflictsHelpShouldBeDisplayed += OnManageConflictsHelpShouldBeDisplayed;
            // This event carries two extra arguments, showHelpSupport and caption, which the
            // handler uses to filter the request and choose a topic.
            this.secondaryWindows.HelpSupportHelpShouldBeDisplayed += OnHelpSupportHelpShouldBeDisplayed;
            this.secondaryWindows.ViewAvailableWlansHelpShouldBeDisplayed += OnViewAvailableWlansHelpShouldBeDisplayed;
            this.secondaryWindows.CreateOrEditWlanProfileHelpShouldBeDisplayed += OnCreateOrEditWlanProfileHelpShouldBeDisplayed;
            this.secondaryWindows.RemoveDeviceHelpShouldBeDisplayed += OnRemoveDeviceHelpShouldBeDisplayed;
            this.secondaryWindows.DeviceSettingsHelpShouldBeDisplayed += OnDeviceSettingsHelpShouldBeDisplayed;
            this.secondaryWindows.ViewAvailableNetworksHelpShouldBeDisplayed += OnViewAvailableNetworksHelpShouldBeDisplayed;
            this.secondaryWindows.MultipleDevicesHelpShouldBeDisplayed += OnMultipleDevicesHelpShouldBeDisplayed;
        }
    }
}
