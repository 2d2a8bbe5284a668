/*
 * Keeps a pending language choice and commits it when the options page finishes. GetViewModel
 * rereads the stored setting and the language list on each call. SetSelectedLanguage and
 * UseSystemLanguage change only the pending field. Finish compares that field with the stored
 * selection, writes the new value if they differ, and flags a restart.
 */
using Galrotro.LogEngine;
using Galrotro.Model.Options;
using Galrotro.Contracts.Model;
using System.Diagnostics;

namespace Galrotro.Model.Options
{
    using System;
    using Data;
    using Base.Contracts;

    internal class LanguageModel : OptionsModelBase, ILanguageModel
    {
        /// <summary>
        /// Pending choice, where null means the system language. It starts as null, so calling
        /// Finish before either setter selects the system language.
        /// </summary>
        private Language selectedLanguage;
        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Update);
        
        public LanguageModel()
            : base(LockMode.LockLanguage)
        {
            
        }

        public ILanguageSelectionViewModel GetViewModel()
        {
            ILanguageData languageData = EnvironmentData.GetInstance().Languages;
            
            // The marker string means follow the system language; in that case no lookup is done
            // and SelectedLanguage stays null.
            var useSystemLanguage = languageData.CurrentLanguage == "UseSystemLanguage";
            var languages = languageData.ReadLanguages();
            Language selectedLanguage = null;
            if (!useSystemLanguage)
                selectedLanguage = languages.Find(language => languageData.CurrentLanguage == language.RegistryKey);

            ILanguageSelectionViewModel viewModel =
                new LanguageSelectionViewModel(useSystemLanguage, languages, selectedLanguage);

            return viewModel;
        }

        public void SetSelectedLanguage(Language language)
        {
            logger.Log(TraceLevel.Info, "SetSelectedLanguage {0}", language.Name);
            selectedLanguage = language;
        }

        public void UseSystemLanguage()
        {
            logger.Log(TraceLevel.Info, "UseSystemLanguage");
            selectedLanguage = null;
        }

        public override void Finish()
        {
            var current = GetViewModel();

            var comparer = new LanguageEqualityComparer();
            // Nothing is written and Restart is left unset when the two choices are equal, for
            // example when both are null for the system language.
            if (!comparer.Equals(current.SelectedLanguage, selectedLanguage))
            {
                try
                {
                    var languageData = EnvironmentData.GetInstance().Languages;
                    
                    // Restart is set only after the write returns; a failing write is logged and
                    // swallowed, so base.Finish still runs.
                    languageData.CurrentLanguage = selectedLanguage == null ? "UseSystemLanguage" : selectedLanguage.RegistryKey;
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
}
