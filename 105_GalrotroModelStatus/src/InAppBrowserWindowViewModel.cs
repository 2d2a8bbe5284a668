/*
 * Backs an in-app browser window. It exposes the application name and title, raises UrlChanged
 * whenever Url is assigned, and raises CloseBrowser when the core reports that the current device
 * was removed. ApplicationName reads the name from the core on every access, while Title works
 * from a copy taken once at construction.
 */
namespace Galrotro.Model.Status
{
    using System;

    using Galrotro.Core.Contracts;
    using Galrotro.Gui.Interfaces.Model;

    internal class InAppBrowserWindowViewModel : IInAppBrowserWindowViewModel
    {
        private readonly IL2CoreGuiSeparation coreGuiSeparation;

        private string url;

        /// <summary>
        /// This copy is taken in the constructor, and Title shortens it in place the first time the
        /// prefix is found.
        /// </summary>
        private string applicationName;

        public event Action<string> UrlChanged;

        public event Action CloseBrowser;

        public string ApplicationName
        {
            get
            {
                return this.coreGuiSeparation.OpcoProfileDisplayApplicationName;
            }
        }

        public string Title
        {
            get
            {
                // Strips a leading "Galrotro " (9 characters, any case), so "Galrotro Mobile"
                // gives "Mobile". The field keeps the shortened value.
                if (this.applicationName.StartsWith("Galrotro ", StringComparison.OrdinalIgnoreCase))
                {
                    this.applicationName = this.applicationName.Remove(0, 9);
                }

                return this.applicationName;
            }
        }

        public string Url
        {
            get
            {
                return this.url;
            }

            set
            {
                // UrlChanged fires on every assignment, even when the value is unchanged.
                this.url = value;
                this.InvokeUrlChanged();
            }
        }

        public InAppBrowserWindowViewModel(ICoreInstanceProvider coreInstanceProvider)
        {
            var coreLogic = coreInstanceProvider.GetInstanceOf<IL2CoreLogic>();
            // This subscription is made before coreGuiSeparation is set, which causes no problem
            // because the handler only raises CloseBrowser.
            coreLogic.CurrentDeviceRemoved += this.OnCurrentDeviceRemoved;

            this.coreGuiSeparation = coreInstanceProvider.GetInstanceOf<IL2CoreGuiSeparation>();

            this.applicationName = this.coreGuiSeparation.OpcoProfileDisplayApplicationName;
        }

        /// <summary>
        /// Runs from the core's CurrentDeviceRemoved event and asks the window to close by raising
        /// CloseBrowser.
        /// </summary>
        private void OnCurrentDeviceRemoved()
        {
            try
            {
                this.InvokeCloseBrowser();
            }
            catch
            {
                // ignored to not crash the handling process
            }
        }

        private void InvokeUrlChanged()
        {
            if (this.UrlChanged != null)
            {
                this.UrlChanged(this.url);
            }
        }

        private void InvokeCloseBrowser()
        {
            if (this.CloseBrowser != null)
            {
                this.CloseBrowser();
            }
        }
    }
}
