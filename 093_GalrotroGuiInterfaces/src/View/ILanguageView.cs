/*
 * Language view with a system-language flag, the chosen Language, and SetLanguages filling the
 * choices and the selection in one call.
 */
using System.Collections.Generic;
using Galrotro.Base.Contracts;

namespace Galrotro.Gui.Interfaces.View
{
  public interface ILanguageView: IView
  {
    bool UseSystemLanguage { get; set; }

    Language SelectedLanguage { get; }

    void SetLanguages(IEnumerable<Language> languages, Language selectedLanguage);
  }
}
