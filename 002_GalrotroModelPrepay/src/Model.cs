/*
 * Backs a prepay view: it reports which programs and which HTML page can be offered, whether the
 * tab and the USSD tool may be shown, and display names from the operator profile. The constructor
 * subscribes to the programs handler and the USSD handler and relays their changes as
 * QualaliaProgramsUpdated and UssdEnabled. Execute either starts a program through the connection
 * check model or, for element catalogue programs, waits for a connection and then raises
 * DisplayHtml with the resolved path.
 */
using System;
using System.Collections.Generic;
using Galrotro.Contracts.Model;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.Data.OPCO;
using Galrotro.DataAccessor;
using Galrotro.Base.Contracts;

namespace Galrotro.Model.Prepay
{
    sealed internal class Model : IPrepayModel
    {
        private readonly ICoreInstanceProvider coreInstanceProvider;
        private readonly IConnectionRequiredCheckModel connectionRequiredCheck;
        /// <summary>
        /// Remembers the callback currently subscribed to ConnectionEstablished, so
        /// StartConnectionCheck can remove it before adding the next one.
        /// </summary>
        private EventHandler connectionEstablishedHandler;

        public Model(ICoreInstanceProvider coreInstanceProvider, IConnectionRequiredCheckModel connectionRequiredCheck)
        {
            this.coreInstanceProvider = coreInstanceProvider;
            this.connectionRequiredCheck = connectionRequiredCheck;

            var programHandler = this.coreInstanceProvider.GetInstanceOf<IQualaliaProgramsHandler>();
            programHandler.UpdateProgramList += UpdateProgramsHandlerUpdateProgramList;

            var ussdHandler = this.coreInstanceProvider.GetInstanceOf<IUssdHandler>();
            // Reads UssdEnabled from the handler when the event fires rather than using the event
            // arguments.
            ussdHandler.UssdEnabledChanged += (sender, e) => EnableUSSD(ussdHandler.UssdEnabled);
        }

        private void EnableUSSD(bool enable)
        {
            var handler = this.UssdEnabled;
            if (handler != null)
            {
                handler(this, new GenericEventArgs<bool>(enable));
            }
        }

        public event EventHandler QualaliaProgramsUpdated;

        public event EventHandler<GenericEventArgs<bool>> UssdEnabled;

        public bool IsFunctionEnabled
        {
            get
            {
                RibbonTabSetting setting = ((CommonGuiSettings)OpcoSettings.Profile.Misc).RibbonSettings[RibbonTabType.Prepay];
                // A missing setting counts as visible; only a setting with Visible false hides the
                // function.
                return setting == null || setting.Visible;
            }
        }


        /// <summary>
        /// Queried anew on each read, returning shortcuts for Destination.Program limited to
        /// Windows Forms.
        /// </summary>
        public IList<IProgram> CustomPrograms => this.coreInstanceProvider.GetInstanceOf<IQualaliaProgramsHandler>().GetShortcuts(Destination.Program,

                                                                                                             new[] { ApplicationType.WindowsForms });
        public Uri HtmlPage
        {
            get
            {
                var handler = this.coreInstanceProvider.GetInstanceOf<IQualaliaProgramsHandler>();
                // The first element catalogue shortcut supplies the page; with none the property
                // is null.
                IProgram prog = handler.GetFirstShortcutMatchingExactDestination(Destination.ElementCatalogue, ApplicationType.WindowsForms);

                if (prog == null)
                    return null;

                string path = prog.Path;
                // SpecialFolder writes back into path through the out parameter, and that value,
                // not prog.Path, builds the Uri.
                EnvironmentData.GetInstance().FileSystem.SpecialFolder(path, out path);
                return new Uri(path);
            }
        }

        /// <summary>
        /// Each read queries the programs handler twice, once per operand.
        /// </summary>
        public bool HasPrepay => HtmlPage != null || CustomPrograms.Count != 0;

        public string CustomViewName => OpcoSettings.Profile.DisplayNames.CustomViewName;

        public bool IsUssdAvailable
        {
            get
            {
                var visbilities = coreInstanceProvider.GetInstanceOf<IGuiVisibles>();
                var visibility = visbilities["AtOrUssdTool"];
                // As with IsFunctionEnabled, a missing "AtOrUssdTool" entry allows the tool.
                bool result = visibility == null || visibility.VisibleAllowed;
                return result;
            }
        }

        public string CustomViewGroupName1 => OpcoSettings.Profile.DisplayNames.CustomViewGroupName1;

        public string CustomViewGroupName2 => OpcoSettings.Profile.DisplayNames.CustomViewGroupName2;

        public string CustomViewGroupName3 => OpcoSettings.Profile.DisplayNames.CustomViewGroupName3;

        public bool ShowGroupNamesOnView => OpcoSettings.Profile.Misc.CustomViewSettings.ShowGroupNames;

        public event Action<Uri> DisplayHtml;

        public void Execute(IProgram program)
        {
            // A null or empty path starts the program directly, skipping the element catalogue
            // test.
            if (String.IsNullOrEmpty(program.Path))
            {
                InvokeProgram(program);
                return;
            }

            // Bitwise test on combined flags: CreateIn of Program | ElementCatalogue is nonzero
            // here and takes the HTML branch.
            if ((program.CreateIn & Destination.ElementCatalogue) == 0)
            {
                InvokeProgram(program);
            }
            else
            {
                string path = program.Path;
                EnvironmentData.GetInstance().FileSystem.SpecialFolder(path, out path);
                // The page is shown only once ConnectionEstablished fires; the resolved path is
                // captured by the closure.
                StartConnectionCheck(new MisaliaAction(() => InvokeDisplayHtml(new Uri(path))));
            }

        }

        public void Execute(QualaliaProgram qualaliaProgram)
        {
            var qualaliaProgramsHandler = coreInstanceProvider.GetInstanceOf<IQualaliaProgramsHandler>();
            // Converted to IProgram so both overloads share the same routing.
            IProgram program =
                qualaliaProgramsHandler.GetQualaliaProgramAsProgram(qualaliaProgram);
            Execute(program);
        }

        public void StartConnectionCheck(MisaliaAction callback)
        {
            // A second call before the connection arrives replaces the first callback, so only the
            // latest runs; the callback also stays subscribed after it fires.
            if (connectionEstablishedHandler != null)
            {
                connectionRequiredCheck.ConnectionEstablished -= connectionEstablishedHandler;
            }
            connectionEstablishedHandler = (sender, e) => callback();
            connectionRequiredCheck.ConnectionEstablished += connectionEstablishedHandler;

            // Subscribing first means a ConnectionEstablished raised during this call still
            // reaches the callback.
            connectionRequiredCheck.EnsureConnectionAvailable();
        }

        private void UpdateProgramsHandlerUpdateProgramList(object sender, EventArgs e)
        {
            // Copying to a local before the null check keeps an unsubscription between check and
            // call from causing a null invocation.
            var handler = QualaliaProgramsUpdated;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private void InvokeDisplayHtml(Uri uri)
        {
            var handler = DisplayHtml;
            if (handler != null)
            {
                handler(uri);
            }
        }

        private void InvokeProgram(IProgram program)
        {
            connectionRequiredCheck.StartProgram(program);
        }
    }
}
