/*
 * Options model for choosing a UI language or the system language, with a view model and a change
 * check.
 */
using Galrotro.Contracts.Common;
using Galrotro.Base.Contracts;


namespace Galrotro.Contracts.Model
{
  public interface ILanguageModel:IOptionsModel
  {
    ILanguageSelectionViewModel GetViewModel();
    
    void SetSelectedLanguage(Language language);

    void UseSystemLanguage();

    bool IsLanguageChanged(Language language);

  }
}
