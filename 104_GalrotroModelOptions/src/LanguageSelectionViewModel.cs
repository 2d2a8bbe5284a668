/*
 * Read-only snapshot built by LanguageModel.GetViewModel. It holds whether the system language is
 * used, the available languages, and the selected one, which LanguageModel leaves null in the
 * system-language case.
 */
using System.Collections.Generic;
using Galrotro.Contracts.Model;
using Galrotro.Base.Contracts;

namespace Galrotro.Model.Options
{
    public class LanguageSelectionViewModel : ILanguageSelectionViewModel
    {
        public bool UseSystemLanguage { get; private set; }

        public Language SelectedLanguage { get; private set; }

        public IEnumerable<Language> Languages { get; private set; } 
        
        public LanguageSelectionViewModel(bool useSystemLanguage, IEnumerable<Language> languages, Language selectedLanguage)
        {
            UseSystemLanguage = useSystemLanguage;
            SelectedLanguage = selectedLanguage;
            Languages = languages;
        }
    }
}
