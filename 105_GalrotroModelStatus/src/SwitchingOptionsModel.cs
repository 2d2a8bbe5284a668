using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;

namespace Galrotro.Model.Status
{
    /// <summary>
    /// Exposes the four profile-switching policies, each stored in the core as a pair of flags
    /// (prevent, prompt) and presented here as a single SwitchingOptions value.
    /// </summary>
    internal class SwitchingOptionsModel : ISwitchingOptionsModel
    {
        private readonly IL2CoreGuiSeparation coreGuiSeparation;

        public SwitchingOptionsModel(ICoreInstanceProvider coreInstanceProvider)
        {
            coreGuiSeparation = coreInstanceProvider.GetInstanceOf<IL2CoreGuiSeparation>();
        }

        public SwitchingOptions VpnMode
        {
            get
            {
                // Ask is what both flags false maps to; it is also the fallback when neither flag
                // is set.
                var mode = SwitchingOptions.Ask;
                // Prevent is checked first, so if the core ever holds both flags true the getter
                // reports Prevent and the prompt flag is ignored.
                if (this.coreGuiSeparation.UserProfileSwitchingPreventWhenVpn)
                {
                    mode = SwitchingOptions.Prevent;
                }
                else if (this.coreGuiSeparation.UserProfileSwitchingPromptWhenVpn)
                {
                    mode = SwitchingOptions.Prompt;
                }
                return mode;
            }
        }

        public SwitchingOptions DataMode
        {
            get
            {
                var mode = SwitchingOptions.Ask;
                // Same mapping as VpnMode: prevent wins over prompt, neither means Ask.
                if (this.coreGuiSeparation.UserProfileSwitchingPreventWhenBusy)
                {
                    mode = SwitchingOptions.Prevent;
                }
                else if (this.coreGuiSeparation.UserProfileSwitchingPromptWhenBusy)
                {
                    mode = SwitchingOptions.Prompt;
                }
                return mode;
            }
        }

        public SwitchingOptions RoamingMode
        {
            get
            {
                var mode = SwitchingOptions.Ask;
                // Same mapping as VpnMode: prevent wins over prompt, neither means Ask.
                if (this.coreGuiSeparation.UserProfileSwitchingPreventWhenRoaming)
                {
                    mode = SwitchingOptions.Prevent;
                }
                else if (this.coreGuiSeparation.UserProfileSwitchingPromptWhenRoaming)
                {
                    mode = SwitchingOptions.Prompt;
                }
                return mode;
            }
        }

        public SwitchingOptions WebSessionsMode
        {
            get
            {
                var mode = SwitchingOptions.Ask;
                // Same mapping as VpnMode: prevent wins over prompt, neither means Ask.
                if (this.coreGuiSeparation.UserProfileSwitchingPreventWhenWebSessions)
                {
                    mode = SwitchingOptions.Prevent;
                }
                else if (this.coreGuiSeparation.UserProfileSwitchingPromptWhenWebSessions)
                {
                    mode = SwitchingOptions.Prompt;
                }
                return mode;
            }
        }

        /// <summary>
        /// Writes both flags on every recognised value so the pair never ends up with both true;
        /// the getter relies on at most one being set.
        /// </summary>
        public void SetVpnOptions(SwitchingOptions options)
        {
            switch (options)
            {
                // Any value outside Ask, Prevent and Prompt leaves the stored flags unchanged
                // rather than resetting them.
                default:
                    break;
                case SwitchingOptions.Ask:
                    this.coreGuiSeparation.UserProfileSwitchingPreventWhenVpn = false;
                    this.coreGuiSeparation.UserProfileSwitchingPromptWhenVpn = false;
                    break;
                case SwitchingOptions.Prevent:
                    this.coreGuiSeparation.UserProfileSwitchingPreventWhenVpn = true;
                    this.coreGuiSeparation.UserProfileSwitchingPromptWhenVpn = false;
                    break;
                case SwitchingOptions.Prompt:
                    this.coreGuiSeparation.UserProfileSwitchingPreventWhenVpn = false;
                    this.coreGuiSeparation.UserProfileSwitchingPromptWhenVpn = true;
                    break;
            }
        }

        /// <summary>
        /// Mirrors SetVpnOptions for the busy (data transfer) flags; unknown values leave the flags
        /// as they were.
        /// </summary>
        public void SetDataOptions(SwitchingOptions options)
        {
            switch (options)
            {
                default:
                    break;
                case SwitchingOptions.Ask:
                    this.coreGuiSeparation.UserProfileSwitchingPreventWhenBusy = false;
                    this.coreGuiSeparation.UserProfileSwitchingPromptWhenBusy = false;
                    break;
                case SwitchingOptions.Prevent:
                    this.coreGuiSeparation.UserProfileSwitchingPreventWhenBusy = true;
                    this.coreGuiSeparation.UserProfileSwitchingPromptWhenBusy = false;
                    break;
                case SwitchingOptions.Prompt:
                    this.coreGuiSeparation.UserProfileSwitchingPreventWhenBusy = false;
                    this.coreGuiSeparation.UserProfileSwitchingPromptWhenBusy = true;
                    break;
            }
        }

        /// <summary>
        /// Mirrors SetVpnOptions for the roaming flags; unknown values leave the flags as they
        /// were.
        /// </summary>
        public void SetRoamingOptions(SwitchingOptions options)
        {
            switch (options)
            {
                default:
                    break;
                case SwitchingOptions.Ask:
                    this.coreGuiSeparation.UserProfileSwitchingPreventWhenRoaming = false;
                    this.coreGuiSeparation.UserProfileSwitchingPromptWhenRoaming = false;
                    break;
                case SwitchingOptions.Prevent:
                    this.coreGuiSeparation.UserProfileSwitchingPreventWhenRoaming = true;
                    this.coreGuiSeparation.UserProfileSwitchingPromptWhenRoaming = false;
                    break;
                case SwitchingOptions.Prompt:
                    this.coreGuiSeparation.UserProfileSwitchingPreventWhenRoaming = false;
                    this.coreGuiSeparation.UserProfileSwitchingPromptWhenRoaming = true;
                    break;
            }
        }

        /// <summary>
        /// Mirrors SetVpnOptions for the web-session flags; unknown values leave the flags as they
        /// were.
        /// </summary>
        public void SetWebSessionsOptions(SwitchingOptions options)
        {
            switch (options)
            {
                default:
                    break;
                case SwitchingOptions.Ask:
                    this.coreGuiSeparation.UserProfileSwitchingPreventWhenWebSessions = false;
                    this.coreGuiSeparation.UserProfileSwitchingPromptWhenWebSessions = false;
                    break;
                case SwitchingOptions.Prevent:
                    this.coreGuiSeparation.UserProfileSwitchingPreventWhenWebSessions = true;
                    this.coreGuiSeparation.UserProfileSwitchingPromptWhenWebSessions = false;
                    break;
                case SwitchingOptions.Prompt:
                    this.coreGuiSeparation.UserProfileSwitchingPreventWhenWebSessions = false;
                    this.coreGuiSeparation.UserProfileSwitchingPromptWhenWebSessions = true;
                    break;
            }
        }

    }
}
