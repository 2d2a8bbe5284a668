/*
 * Command that opens a help page. The first argument picks the page and the second can give the
 * owning form. Any exception along the way is logged instead of passed on.
 */
using System;
using System.Windows.Forms;
using Galrotro.CommonDialogs;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.LogEngine;
using Galrotro.Platform;
namespace Galrotro.View.Commands
{
    internal sealed class Help : ICommand
    {
        private static readonly Logger mcLogger = LoggerProvider.GetKnownLogger(KnownLoggerType.Base);
        private readonly HelpContextFactory factory;
        public Help()
        {
            factory = new HelpContextFactory();
        }
        public void Execute(params object[] tag)
        {
            try
            {
                // The page id is empty when the argument array is null or empty, or its first
                // element is null. Otherwise it is the first argument's ToString.
                string pageId = tag == null || tag.Length == 0 || tag[0] == null ? string.Empty : tag[0].ToString();
                HelpContext context = factory.CreateHelpContext(pageId);
                // Anything other than a Form in the second slot leaves the help window without an
                // owner.
                Form owner = tag == null || tag.Length < 2 || tag[1] == null || !(tag[1] is Form) ? null : tag[1] as Form;
                DisplayMessages.ShowHelp(owner, EnvironmentData.GetInstance().Languages.HelpfileMobileConnect, context.Navigator, context.Parameter);
            }
            catch (Exception ex)
            {
                mcLogger.Log(System.Diagnostics.TraceLevel.Error, ex, "HelpButtonPushed");
            }
        }
    }
}
