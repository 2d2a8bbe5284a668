/*
 * Option page model for the display language, lockable through L0LockMode.Language. GetViewModel
 * reads the core's current language and matches it against the installed languages, treating the
 * system-language marker as no specific selection. SetSelectedLanguage or UseSystemLanguage
 * records the user's choice in memory only. Finish writes that choice to the core only if one was
 * made and it differs from the stored language, and then flags a restart.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.LogEngine;
using Galrotro.Resources;

namespace Galrotro.Gui.Model.Options
{
    
    internal class LanguageModel : OptionsModelBase, ILanguageModel
    {
        private static Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Gui);
        /// <summary>
        /// Null means "use system language". It also starts as null; Finish writes it only after the
        /// user selected something.
        /// </summary>
        private Language selectedLanguage;
        /// <summary>
        /// Set by either selection method. It tells a deliberate system-language choice apart from
        /// no choice at all, since both leave selectedLanguage null.
        /// </summary>
        private bool languageSelected;

        public LanguageModel(ICoreInstanceProvider coreInstanceProvider): base(coreInstanceProvider, L0LockMode.Language)
        {
        }

        public ILanguageSelectionViewModel GetViewModel()
        {
            var languageData = coreGuiSeparation.EnvironmentLanguages;
            var isSystemLanguageSelected = languageData.CurrentLanguage == languageData.UseSystemLanguage;
            var languages = languageData.ReadLanguages();
            Language selectedLanguage = null;
            if (!isSystemLanguageSelected)
            {
                // Stays null if no installed language has a matching registry key.
                selectedLanguage = languages.Find(language => languageData.CurrentLanguage == language.RegistryKey);
            }
            ILanguageSelectionViewModel viewModel = new LanguageSelectionViewModel(isSystemLanguageSelected, 
                languages, selectedLanguage);
            return viewModel;
        }

        public void SetSelectedLanguage(Language language)
        {
            // A null language throws here; choosing the system language goes through
            // UseSystemLanguage instead.
            logger.Log(TraceLevel.Info, "SetSelectedLanguage {0}", language.Name);
            selectedLanguage = language;
            languageSelected = true;
        }

        public void UseSystemLanguage()
        {
            logger.Log(TraceLevel.Info, "UseSystemLanguage");
            selectedLanguage = null;
            languageSelected = true;
        }

        public bool IsLanguageChanged(Language language)
        {
            // Reads the core again on each call, so the comparison is made against the language
            // stored now, not one cached earlier.
            var viewModel = GetViewModel();
            var languageEqualityComparer = new LanguageEqualityComparer();
            return !languageEqualityComparer.Equals(viewModel.SelectedLanguage, language);
        }

        public override void Finish()
        {
            if (languageSelected && IsLanguageChanged(selectedLanguage))
            {
                // If any step throws, the error is logged, Restart keeps its value and base.Finish
                // still runs.
                try
                {
                    coreGuiSeparation.ClearVpnTooltip(Strings.BtnToolTipVPN);
                    var languageData = coreGuiSeparation.EnvironmentLanguages;
                    // A null selection stores the system-language marker; otherwise the chosen
                    // language's registry key is stored.
                    languageData.CurrentLanguage = selectedLanguage == null ? languageData.UseSystemLanguage : selectedLanguage.RegistryKey;
                    Restart = true;
                }
                catch (Exception ex)
                {
                    logger.Log(TraceLevel.Error, ex, "Unable to write language data.");
                }
            }
            base.Finish();
        }
    }

    /// <summary>
    /// Read-only snapshot built by GetViewModel. SelectedLanguage is null when the system language
    /// is in use or when no installed language matched.
    /// </summary>
    internal class LanguageSelectionViewModel : ILanguageSelectionViewModel
    {
        public bool UseSystemLanguage { get; private set; }

        public Language SelectedLanguage { get; private set; }

        public IEnumerable<Language> Languages { get; private set; }

        internal LanguageSelectionViewModel(bool useSystemLanguage, IEnumerable<Language> languages, Language selectedLanguage)
        {
            UseSystemLanguage = useSystemLanguage;
            SelectedLanguage = selectedLanguage;
            Languages = languages;
        }
    }
}
