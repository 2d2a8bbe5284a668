namespace Galrotro.Gui.Model.Branding
{
    using System;

    using Galrotro.Gui.Interfaces.Common;
    using Galrotro.Gui.Interfaces.Model;

    internal class BrandingModel : IBrandingModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BrandingModel"/> class.
        /// </summary>
        internal BrandingModel()
        {
        }

        /// <summary>
        /// Occurs when conditions that should display branding are met.
        /// </summary>
        public event Action BrandingShouldBeDisplayed;

        /// <summary>
        /// Stays null until DisplayBranding is first called.
        /// </summary>
        public IBranding Branding { get; private set; }

        /// <summary>
        /// The display branding.
        /// </summary>
        /// <param name="branding">
        /// The branding.
        /// </param>
        public void DisplayBranding(IBranding branding)
        {
            // The branding is stored even when nobody listens, so later readers still see the
            // latest value.
            this.Branding = branding;

            var brandingShouldBeDisplayed = this.BrandingShouldBeDisplayed;
            if (brandingShouldBeDisplayed == null)
            {
                return;
            }

            brandingShouldBeDisplayed();
        }
    }
}
