/*
 * Exposes which connection prompts the user has switched on, as one flag set, and which prompts
 * the GUI should offer at all. Options reads and writes three boolean notification settings on the
 * core-GUI separation object fetched once in the constructor. Each Show property defers to a
 * different model, and ShouldPromptOptionsBeDisplayed is true if any of them is.
 * ShouldPromptOptionsBeDisplayedChanged is raised only on an ABC mode change.
 */
using System;
using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;

namespace Galrotro.Model.Connection
{
    public class PromptsModel : IPromptsModel
    {
        public event Action ShouldPromptOptionsBeDisplayedChanged;
        
        private readonly IAbcModel abcModel;
        private readonly IConnectionsModel connectionsModel;
        private readonly IStatusModel statusModel;
        private readonly IL2CoreGuiSeparation coreGuiSeparation;

        public PromptsModel(IAbcModel abcModel, IConnectionsModel connectionsModel, IStatusModel statusModel,
            ICoreInstanceProvider coreInstanceProvider)
        {
            this.abcModel = abcModel;
            this.connectionsModel = connectionsModel;
            this.statusModel = statusModel;
            coreGuiSeparation = coreInstanceProvider.GetInstanceOf<IL2CoreGuiSeparation>();
            // Only the ABC model is watched, so changes in the status or connections models raise
            // nothing here.
            this.abcModel.AbcModeChanged += () => OnShouldPromptOptionsBeDisplayedChanged();
        }

        public PromptOptions Options
        {
            get
            {
                // Builds the flags up from None. For example, with the home zone and landing page
                // settings on and roaming off, the result is HomeZone | LandingPage.
                PromptOptions promptOptions = PromptOptions.None;
                if (coreGuiSeparation.UserProfileNotificationShowHomeZoneNotification)
                {
                    promptOptions |= PromptOptions.HomeZone;
                }

                if (coreGuiSeparation.UserProfileNotificationAskBeforeConnectRoaming)
                {
                    promptOptions |= PromptOptions.Roaming;
                }

                if (coreGuiSeparation.UserProfileNotificationShowLandingPageAfterConnect)
                {
                    promptOptions |= PromptOptions.LandingPage;
                }

                return promptOptions;
            }

            set
            {
                // All three settings are written on every set, so a flag missing from value turns
                // its setting off.
                coreGuiSeparation.UserProfileNotificationShowHomeZoneNotification =
                    IsOptionSet(value, PromptOptions.HomeZone);
                coreGuiSeparation.UserProfileNotificationAskBeforeConnectRoaming =
                    IsOptionSet(value, PromptOptions.Roaming);
                coreGuiSeparation.UserProfileNotificationShowLandingPageAfterConnect =
                    IsOptionSet(value, PromptOptions.LandingPage);
            }
        }

        public bool ShouldPromptOptionsBeDisplayed
        {
            get { return ShowHomeZonePromptOption || ShowLandingPagePromptOption || ShowRoamingPromptOption; }
        }

        public bool ShowRoamingPromptOption
        {
            get { return abcModel.HasAbc; }
        }

        public bool ShowHomeZonePromptOption
        {
            get { return statusModel.HasHomezone; }
        }

        public bool ShowLandingPagePromptOption
        {
            get { return connectionsModel.HasLandingPage; }
        }

        /// <summary>
        /// Requires every bit of testValue to be present, so for a multi-bit testValue a partial
        /// match returns false.
        /// </summary>
        private bool IsOptionSet(PromptOptions promptOptions, PromptOptions testValue)
        {
            return (promptOptions & testValue) == testValue;
        }

        private void OnShouldPromptOptionsBeDisplayedChanged()
        {
            // Copying the delegate to a local means an unsubscribe between the null check and the
            // call cannot lead to invoking null.
            Action handler = ShouldPromptOptionsBeDisplayedChanged;
            if (handler != null)
            {
                handler();
            }
        }
    }
}
