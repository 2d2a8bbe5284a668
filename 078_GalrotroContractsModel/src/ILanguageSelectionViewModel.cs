/*
 * Read-only view data: available languages, the selected one, and whether the system language is
 * used.
 */
using System.Collections.Generic;
using Galrotro.Base.Contracts;

namespace Galrotro.Contracts.Model
{
  public interface ILanguageSelectionViewModel
  {
    bool UseSystemLanguage { get;  }

    Language SelectedLanguage { get;  }

    IEnumerable<Language> Languages { get;}
  }
}
