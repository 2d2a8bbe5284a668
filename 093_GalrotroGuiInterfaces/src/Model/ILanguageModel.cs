/*
 * Declares language selection as an options model, and a read-only view model listing languages,
 * the selection and whether the system language is used.
 */
using System.Collections.Generic;
using Galrotro.Base.Contracts;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.Model
{
  public interface ILanguageModel : Common.IOptionsModel
  {
    /// <summary>
    /// Returns a separate read-only ILanguageSelectionViewModel; changes go through the setter
    /// methods here.
    /// </summary>
    ILanguageSelectionViewModel GetViewModel();

    void SetSelectedLanguage(Language language);

    void UseSystemLanguage();

    bool IsLanguageChanged(Language language);
  }

  public interface ILanguageSelectionViewModel
  {
    bool UseSystemLanguage { get; }

    Language SelectedLanguage { get; }

    IEnumerable<Language> Languages { get; }
  }
}
