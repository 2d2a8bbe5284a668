/*
 * Keeps a show-at-startup flag in sync with the profile's ShowWhatsNew GUI setting and passes
 * through the injected model's HasAbc flag. Call Load before reading ShowAtStartup, and Save to
 * persist edits.
 */
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Model;
using Galrotro.Data.OPCO;
#region Using directives

using Galrotro.DataAccessor;
using Galrotro.Platform;

#endregion

namespace Galrotro.View.WhatsNew
{
    internal sealed class WhatsNewItem : IMagicItem
    {
        private readonly IAbcModel abcModel;

        public WhatsNewItem(IAbcModel abcModel)
        {
            this.abcModel = abcModel;
        }

        #region IMagicItem Members

        public bool ShowAtStartup { get; set; }

        public bool HasAbc
        {
            // Read from the model on every access, not cached.
            get { return abcModel.HasAbc; }
        }

        public void Save()
        {
            MisaliaSettings.Profile.Gui.ShowWhatsNew = ShowAtStartup;
        }

        public void Load()
        {
            ShowAtStartup = MisaliaSettings.Profile.Gui.ShowWhatsNew;
        }

        #endregion
    }
}
