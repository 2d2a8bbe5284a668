/*
 * Language data: the system-language option, a settable current language, help file paths, the
 * localized culture, the list of available languages, a larger-font flag, and message lookup by
 * MessageID that returns an IQualaliaMessage.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using Galrotro.Data;

namespace Galrotro.Base.Contracts
{
    public interface ILanguageData
    {
        string UseSystemLanguage { get; }
        string CurrentLanguage { get; set; }
        string HelpfileMobileConnect { get; }
        string HelpfileMobileConnectInbuilt { get; }
        string HelpfileSms { get; }
        string HelpfileSmsInbuilt { get; }
        CultureInfo LocalizedCulture { get; }
        List<Language> ReadLanguages();
        IQualaliaMessage ReadMessage(MessageID id);
        bool UseLargerFont { get; }
    }
}
