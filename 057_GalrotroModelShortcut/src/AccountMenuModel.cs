/*
 * Exposes the account menu's shortcut programs and USSD state to the GUI. It also forwards change
 * notifications from the core services. The constructor resolves the programs handler and the USSD
 * handler once, only to subscribe to their events, which are relayed as UpdateAccountMenu and
 * UssdEnabledChanged. Each property resolves its service again on every read, so it returns
 * current values rather than cached ones.
 */
using System;
using System.Collections.Generic;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Model;

namespace Galrotro.Model.Shortcut
{
    public sealed class AccountMenuModel : IAccountMenuModel
    {
        private readonly ICoreInstanceProvider coreInstanceProvider;
        private readonly IConnectionRequiredCheckModel connectionRequiredCheck;

        public AccountMenuModel(ICoreInstanceProvider coreInstanceProvider, IConnectionRequiredCheckModel connectionRequiredCheck)
        {
            this.coreInstanceProvider = coreInstanceProvider;
            this.connectionRequiredCheck = connectionRequiredCheck;

            var qualaliaProgramsHandler = this.coreInstanceProvider.GetInstanceOf<IQualaliaProgramsHandler>();
            qualaliaProgramsHandler.UpdateProgramList += UpdateProgramsHandlerUpdateProgramList;

            var ussdHandler = this.coreInstanceProvider.GetInstanceOf<IUssdHandler>();
            // The null-conditional invoke drops changes raised while nobody is subscribed.
            ussdHandler.UssdEnabledChanged += () => UssdEnabledChanged?.Invoke();
        }

        public void ExecuteProgram(IProgram program)
        {
            // Starting a program is handed entirely to the check model; this class never runs it
            // directly.
            connectionRequiredCheck.StartProgram(program);
        }

        public event Action UpdateAccountMenu;

        public event Action UssdEnabledChanged;

        public IEnumerable<IProgram> AccountMenuPrograms
        {
            get
            {
                var qualaliaProgramsHandler = coreInstanceProvider.GetInstanceOf<IQualaliaProgramsHandler>();
                return qualaliaProgramsHandler.GetShortcuts(L0Destination.IeC2S, L0ApplicationType.TestTabAccountMenu);
            }
        }

        public bool UssdEnabled
        {
            get
            {
                var ussdHandler = coreInstanceProvider.GetInstanceOf<IUssdHandler>();

                return ussdHandler.UssdEnabled;
            }
        }

        public bool UssdVisible
        {
            get
            {
                var guiVisibles = coreInstanceProvider.GetInstanceOf<IGuiVisibles>();

                var visible = guiVisibles["AtOrUssdTool"];
                // A missing "AtOrUssdTool" entry counts as visible, so only an existing entry with
                // VisibleAllowed false hides the tool.
                return visible == null || visible.VisibleAllowed;
            }
        }

        private void UpdateProgramsHandlerUpdateProgramList()
        {
            // Carries no data, so listeners must read AccountMenuPrograms again to get the new
            // list.
            UpdateAccountMenu?.Invoke();
        }
    }
}
