/*
 * Maps view, tab and option-page names to help navigation settings, and falls back to the welcome
 * table of contents for any name it does not know. The constructor fills one dictionary once, and
 * CreateHelpContext only reads it. Each call therefore hands back a shared HelpContext object,
 * whose setters are private.
 */
using System;
using System.Collections.Generic;
using Galrotro.Base.Contracts;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Resources;

namespace Galrotro.View.Commands
{
    /// <summary>
    /// Simple Factory for Help context based on view names.
    /// </summary>
    internal sealed class HelpContextFactory
    {
        /// <summary>
        /// Keyed by the name a view reports. The empty-string key holds the fallback and must stay
        /// present, because CreateHelpContext reads it directly.
        /// </summary>
        private readonly IDictionary<string, HelpContext> contextDictionary;

        /// <summary>
        /// Initializes a new instance of the HelpContextFactory class.
        /// </summary>
        public HelpContextFactory()
        {
            // Dictionary.Add throws on a repeated key, so every name added below must resolve to
            // distinct text. Keys compare ordinally and case-sensitively.
            this.contextDictionary = new Dictionary<string, HelpContext>(20);

            // Default value - when the page is unknown to this factory.
            this.contextDictionary.Add(String.Empty, new HelpContext(true, QualaliaHelpTopics.Welcome));
            this.contextDictionary.Add(L0StartupWindowType.Mini.ToString(), new HelpContext(false, QualaliaHelpTopics.ViewMini));
            this.contextDictionary.Add(Strings.ConnectionStatusTabName, new HelpContext(false, QualaliaHelpTopics.ViewStatus));
            this.contextDictionary.Add(Strings.ConnectionPriorityTabName, new HelpContext(false, QualaliaHelpTopics.ViewConnections));
            this.contextDictionary.Add(Strings.StrDeviceTabName, new HelpContext(false, QualaliaHelpTopics.ViewDevices));
            this.contextDictionary.Add(Strings.StrUsageTabName, new HelpContext(false, QualaliaHelpTopics.ViewUsage));
            this.contextDictionary.Add(Strings.StrProgramTabName, new HelpContext(false, QualaliaHelpTopics.SettingsNewCustomProg));
            this.contextDictionary.Add(Strings.StrVPN, new HelpContext(false, QualaliaHelpTopics.ConfigureVpn));
            // Some keys are help topic names themselves, so a caller may pass a topic directly and
            // get it back as a Topic lookup.
            this.contextDictionary.Add(QualaliaHelpTopics.SettingsVpn, new HelpContext(false, QualaliaHelpTopics.SettingsVpn));
            this.contextDictionary.Add(Strings.StrPrepayTabName, new HelpContext(false, QualaliaHelpTopics.ViewPrepay));
            // Several option pages share the general options topic; among these option-page keys
            // only the diagnostics page points elsewhere.
            this.contextDictionary.Add(OptionPresenterNames.StartAndExit, new HelpContext(false, QualaliaHelpTopics.ViewOptions));
            this.contextDictionary.Add(OptionPresenterNames.SoftwareConflicts, new HelpContext(false, QualaliaHelpTopics.ViewOptions));
            this.contextDictionary.Add(OptionPresenterNames.Language, new HelpContext(false, QualaliaHelpTopics.ViewOptions));
            this.contextDictionary.Add(OptionPresenterNames.AccountType, new HelpContext(false, QualaliaHelpTopics.ViewOptions));
            this.contextDictionary.Add(OptionPresenterNames.Locking, new HelpContext(false, QualaliaHelpTopics.ViewOptions));
            this.contextDictionary.Add(OptionPresenterNames.Diagnostics, new HelpContext(false, QualaliaHelpTopics.HelpDiagnostics));
            this.contextDictionary.Add(QualaliaHelpTopics.ViewOptions, new HelpContext(false, QualaliaHelpTopics.ViewOptions));
            this.contextDictionary.Add(OptionPresenterNames.ToolTipOptions, new HelpContext(false, QualaliaHelpTopics.ViewOptions));
            this.contextDictionary.Add(QualaliaHelpTopics.SetupWelcome, new HelpContext(false, QualaliaHelpTopics.SetupWelcome));
        }

        /// <summary>
        /// Gets a help context for a window based on names provided.
        /// </summary>
        /// <param name="lookup">The help page to display.</param>
        /// <returns>An instance of the HelpContext with correct values for navigator.</returns>
        public HelpContext CreateHelpContext(string lookup)
        {
            // TryGetValue throws on a null key, so null is folded into the empty key. Example:
            // null becomes "", which yields Welcome with TableOfContents.
            lookup = lookup ?? String.Empty;

            HelpContext context;
            if(!this.contextDictionary.TryGetValue(lookup, out context))
            {
                // An unknown name, such as a tab not listed above, gets the same fallback as null.
                context = this.contextDictionary[String.Empty];
            }

            return context;
        }
    }
}
