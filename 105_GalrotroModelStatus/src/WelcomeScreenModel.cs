using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Model;

namespace Galrotro.Model.Status
{
    internal sealed class WelcomeScreenModel : IWelcomeScreenModel
    {
        private readonly IL2CoreGuiSeparation coreGuiSeparation;

        public WelcomeScreenModel(ICoreInstanceProvider coreInstanceProvider)
        {
            coreGuiSeparation = coreInstanceProvider.GetInstanceOf<IL2CoreGuiSeparation>();
        }

        public bool Enabled
        {
            // Shown only when the operator profile allows the welcome screen and the user has not
            // turned it off.
            get { return this.coreGuiSeparation.OpcoProfileMiscShowWelcomeScreen && ShowAtStartup; }
        }

        public bool ShowAtStartup
        {
            get { return this.coreGuiSeparation.UserProfileGuiShowWelcomeScreen; }
            // Only the user preference is writable; the operator setting can still suppress the
            // screen.
            set { this.coreGuiSeparation.UserProfileGuiShowWelcomeScreen = value; }
        }

        public string WhatsNewUrl
        {
            get { return this.coreGuiSeparation.GuiElementsWhatsNew; }
        }
    }
}
