namespace Galrotro.Gui.Model.Prepay
{
    using System;
    using System.Collections.Generic;
    using Galrotro.Base.Contracts;
    using Galrotro.Core.Contracts;
    using Galrotro.Gui.Interfaces.Model;

    /// <summary>
    /// Model behind the prepay view. It reads shortcuts from the IQualaliaProgramsHandler and profile
    /// options from the core GUI separation, and it routes every program start through the
    /// connection-required check.
    /// </summary>
    internal sealed class PrepayModel : IModel, IPrepayModel
    {
        private readonly ICoreInstanceProvider coreInstanceProvider;

        private readonly IConnectionRequiredCheckModel connectionRequiredCheck;

        private readonly IL2CoreGuiSeparation coreGuiSeparation;

        /// <summary>
        /// This callback is executed if the display HTML content shall be displayed
        /// </summary>
        private Action<Uri> displayHtmlCallback;

        /// <summary>
        /// This callback is executed if the QUALALIA programs have been updated
        /// </summary>
        private Action qualaliaProgramsUpdatedCallback;

        private Action<bool> ussdEnabledCallback;

        private Action connectionEstablishedHandler;

        public event Action<Uri> DisplayHtml
        {
            add
            {
                // Lock-free subscribe. The delegate is rebuilt from the snapshot and swapped in
                // only if no other thread replaced it meanwhile. Otherwise the loop retries with
                // the newer value, so concurrent adds are never lost.
                var wasCurrentValue = this.displayHtmlCallback;
                Action<Uri> expected;
                do
                {
                    expected = wasCurrentValue;
                    var desired = (Action<Uri>)Delegate.Combine(expected, value);
                    wasCurrentValue = System.Threading.Interlocked.CompareExchange(ref this.displayHtmlCallback, desired, expected);
                }
                while (object.ReferenceEquals(wasCurrentValue, expected) == false);
            }

            remove
            {
                // Same compare-and-swap loop as add. Removing a handler that was never added
                // leaves the list unchanged.
                var wasCurrentValue = this.displayHtmlCallback;
                Action<Uri> expected;
                do
                {
                    expected = wasCurrentValue;
                    var desired = (Action<Uri>)Delegate.Remove(expected, value);
                    wasCurrentValue = System.Threading.Interlocked.CompareExchange(ref this.displayHtmlCallback, desired, expected);
                }
                while (object.ReferenceEquals(wasCurrentValue, expected) == false);
            }
        }

        public PrepayModel(
            ICoreInstanceProvider coreInstanceProvider,
            IConnectionRequiredCheckModel connectionRequiredCheck)
        {
            this.coreInstanceProvider = coreInstanceProvider;
            this.connectionRequiredCheck = connectionRequiredCheck;
            // The separation instance is fetched once here. The QUALALIA handler is fetched again on
            // each property read.
            this.coreGuiSeparation = this.coreInstanceProvider.GetInstanceOf<IL2CoreGuiSeparation>();
            var updateProgramHandler = this.coreInstanceProvider.GetInstanceOf<IQualaliaProgramsHandler>();
            // Subscribes for the model's lifetime. This subscription and the USSD one below are
            // never removed.
            updateProgramHandler.UpdateProgramList += this.UpdateProgramsHandlerUpdateProgramList;
            var ussdHandler = this.coreInstanceProvider.GetInstanceOf<IUssdHandler>();
            // The lambda reads UssdEnabled from the handler at the time the event fires, so
            // subscribers always get the current state rather than a captured one.
            ussdHandler.UssdEnabledChanged += () => this.EnableUssd(ussdHandler.UssdEnabled);
        }

        private void EnableUssd(bool enable)
        {
            // Copy to a local first, so a concurrent remove cannot turn the field null between the
            // check and the call.
            var callback = this.ussdEnabledCallback;
            if (callback != null)
            {
                callback(enable);
            }
        }

        /// <summary>
        /// This callback is executed if the QUALALIA programs have been updated
        /// </summary>
        public event Action QualaliaProgramsUpdated
            {
                add
                {
                    var wasCurrentValue = this.qualaliaProgramsUpdatedCallback;
                    Action expected;
                    do
                    {
                        expected = wasCurrentValue;
                        var desired = (Action)Delegate.Combine(expected, value);
                        wasCurrentValue = System.Threading.Interlocked.CompareExchange(ref this.qualaliaProgramsUpdatedCallback, desired, expected);
                    }
                    while (object.ReferenceEquals(wasCurrentValue, expected) == false);
                }

                remove
                {
                    var wasCurrentValue = this.qualaliaProgramsUpdatedCallback;
                    Action expected;
                    do
                    {
                        expected = wasCurrentValue;
                        var desired = (Action)Delegate.Remove(expected, value);
                        wasCurrentValue = System.Threading.Interlocked.CompareExchange(ref this.qualaliaProgramsUpdatedCallback, desired, expected);
                    }
                    while (object.ReferenceEquals(wasCurrentValue, expected) == false);
                }
            }

        public event Action<bool> UssdEnabled
            {
                add
                {
                    var wasCurrentValue = this.ussdEnabledCallback;
                    Action<bool> expected;
                    do
                    {
                        expected = wasCurrentValue;
                        var desired = (Action<bool>)Delegate.Combine(expected, value);
                        wasCurrentValue = System.Threading.Interlocked.CompareExchange(ref this.ussdEnabledCallback, desired, expected);
                    }
                    while (object.ReferenceEquals(wasCurrentValue, expected) == false);
                }

                remove
                {
                    var wasCurrentValue = this.ussdEnabledCallback;
                    Action<bool> expected;
                    do
                    {
                        expected = wasCurrentValue;
                        var desired = (Action<bool>)Delegate.Remove(expected, value);
                        wasCurrentValue = System.Threading.Interlocked.CompareExchange(ref this.ussdEnabledCallback, desired, expected);
                    }
                    while (object.ReferenceEquals(wasCurrentValue, expected) == false);
                }
            }

        /// <summary>
        /// Gets a value indicating whether the prepay function is enabled.
        /// </summary>
        public bool IsFunctionEnabled
        {
            // Asks the core about the Prepay ribbon tab specifically. The answer is not cached.
            get { return this.coreGuiSeparation.IsFunctionEnabled(L0RibbonTabType.Custom); }
        }

        /// <summary>
        /// Gets all custom programs for the prepay view
        /// </summary>
        public IList<IProgram> CustomPrograms
        {
            get
            {
                var qualaliaHandler = this.coreInstanceProvider.GetInstanceOf<IQualaliaProgramsHandler>();
                // Only the operator's programs targeted at the custom tile are returned, and they
                // are fetched fresh on every read.
                var customProgramList = qualaliaHandler.GetShortcuts(L0Destination.TileDisplayCustom, L0ApplicationType.OpCo);
                return customProgramList;
            }
        }

        /// <summary>
        /// Gets the html-page-path from qualalia_handler or null, if no program is found.
        /// </summary>
        public Uri HtmlPage
        {
            get
            {
                var qualaliaHandler = this.coreInstanceProvider.GetInstanceOf<IQualaliaProgramsHandler>();
                // Only the first exact match is used. Any further prepay shortcuts are ignored.
                var htmlProgram = qualaliaHandler.GetFirstShortcutMatchingExactDestination(L0Destination.TileDisplayPrepay, L0ApplicationType.OpCo);
                if (htmlProgram == null)
                {
                    return null;
                }

                var programPath = htmlProgram.Path;
                // The path is passed as both input and output, so it is replaced in place by the
                // resolved special-folder path. The return value is ignored.
                this.coreGuiSeparation.EnvironmentFileSpecialFolder(programPath, ref programPath);
                return new Uri(programPath);
            }
        }

        /// <summary>
        /// Determines whether a prepay page or custom programs are configured.
        /// </summary>
        public bool HasPrepay
        {
            get
            {
                // Each read queries the handler up to twice. Every program reached here resolves
                // its path and builds a Uri.
                return this.HtmlPage != null || this.CustomPrograms.Count > 0;
            }
        }

        /// <summary>
        /// Gets the profile option for the custom view.
        /// </summary>
        public string CustomViewName
        {
            get
            {
                return this.coreGuiSeparation.OpcoProfileDisplayCustomViewName;
            }
        }

        public bool IsUssdAvailable
        {
            get
            {
                // A missing "AtOrUssdTool" entry counts as available. Only an entry present with
                // VisibleAllowed false hides the USSD tool.
                var guiVisibles = this.coreInstanceProvider.GetInstanceOf<IGuiVisibles>();
                var atOrUssdTool = guiVisibles["AtOrUssdTool"];
                var hasatOrUssd = atOrUssdTool == null || atOrUssdTool.VisibleAllowed;
                return hasatOrUssd;
            }
        }

        /// <summary>
        /// Gets the profile option for the custom view.
        /// </summary>
        public string CustomViewGroupName1
        {
            get
            {
                return this.coreGuiSeparation.OpcoProfileDisplayCustomViewGroupName1;
            }
        }

        /// <summary>
        /// Gets the profile option for the custom view.
        /// </summary>
        public string CustomViewGroupName2
        {
            get
            {
                return this.coreGuiSeparation.OpcoProfileDisplayCustomViewGroupName2;
            }
        }

        /// <summary>
        /// Gets the profile option for the custom view.
        /// </summary>
        public string CustomViewGroupName3
        {
            get
            {
                return this.coreGuiSeparation.OpcoProfileDisplayCustomViewGroupName3;
            }
        }

        /// <summary>
        /// Gets the profile option for the custom view.
        /// </summary>
        public string CustomViewGroupName4
        {
            get
            {
                return this.coreGuiSeparation.OpcoProfileDisplayCustomViewGroupName4;
            }
        }

        /// <summary>
        /// Gets a value indicating whether show group names on view.
        /// </summary>
        public bool ShowGroupNamesOnView
        {
            get
            {
                return this.coreGuiSeparation.OpcoProfileMiscCustomShowGroupNames;
            }
        }

        /// <summary>
        /// Executes the specified program
        /// </summary>
        /// <param name="program">The program</param>
        public void Execute(IProgram program)
        {
            // A program without a path cannot be shown as a page, so it is handed to the
            // connection check to be started directly.
            if (String.IsNullOrEmpty(program.Path))
            {
                this.InvokeProgram(program);
                return;
            }

            // Only programs whose CreateIn flags include the prepay tile are treated as HTML
            // pages. Everything else is started as a program.
            if ((program.CreateIn & L0Destination.TileDisplayPrepay) == 0)
            {
                this.InvokeProgram(program);
                return;
            }

            var programPath = program.Path;
            this.coreGuiSeparation.EnvironmentFileSpecialFolder(programPath, ref programPath);

            // let connection check do the work now
            this.StartConnectionCheck(() => this.InvokeDisplayHtml(new Uri(programPath)));
        }

        public void Execute(L0Destination createIn, L0ApplicationType programType, Guid uniqueId)
        {
            var qualaliaHandler = this.coreInstanceProvider.GetInstanceOf<IQualaliaProgramsHandler>();
            // The program is looked up by destination, type and id, and passed on unchanged to the
            // Execute overload.
            var program = qualaliaHandler.GetProgram(createIn, programType, uniqueId);
            this.Execute(program);
        }

        public void StartConnectionCheck(Action callback)
        {
            // Only one pending callback is kept. A new request drops the previous one, so a quick
            // second click shows only the latest page.
            if (this.connectionEstablishedHandler != null)
            {
                this.connectionRequiredCheck.ConnectionEstablished -= this.connectionEstablishedHandler;
            }

            // The handler stays subscribed after it fires. It is replaced only by the next call,
            // so a later ConnectionEstablished runs the last callback again.
            this.connectionEstablishedHandler = () => callback();
            this.connectionRequiredCheck.ConnectionEstablished += this.connectionEstablishedHandler;
            // Subscribe before ensuring the connection. If the connection is already up and the
            // event is raised synchronously, it is not missed.
            this.connectionRequiredCheck.EnsureConnectionAvailable();
        }

        /// <summary>
        /// This callback updates the program list
        /// </summary>
        private void UpdateProgramsHandlerUpdateProgramList()
        {
            var callback = this.qualaliaProgramsUpdatedCallback;
            if (callback != null)
            {
                callback();
            }
        }

        private void InvokeDisplayHtml(Uri uri)
        {
            var callback = this.displayHtmlCallback;
            if (callback != null)
            {
                callback(uri);
            }
        }

        /// <summary>
        /// Invokes the specified program
        /// </summary>
        /// <param name="program">The program</param>
        private void InvokeProgram(IProgram program)
        {
            this.connectionRequiredCheck.StartProgram(program);
        }
    }
}
