/*
 * Presents a filtered list of programs, a built-in messaging shortcut and a way to launch a
 * program, all taken from the program model. The constructor subscribes to every program model
 * change event it knows and turns each into the single parameterless Updated event, so listeners
 * are expected to re-read Applications after it fires.
 */
using System;
using System.Collections.Generic;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;

namespace Galrotro.Model.Shortcut
{
    public class MoreApplicationsViewModel : IMoreApplicationsViewModel
    {
        private readonly IProgramModel programModel;
        private readonly ICoreInstanceProvider coreInstanceProvider;

        public event Action Updated;

        public MoreApplicationsViewModel(ICoreInstanceProvider coreInstanceProvider, IProgramModel programModel)
        {
            this.programModel = programModel;
            this.coreInstanceProvider = coreInstanceProvider;

            // The program model must also implement IMoveable<IProgram>; otherwise this cast
            // throws InvalidCastException and construction fails.
            IMoveable<IProgram> moveable = (IMoveable<IProgram>)programModel;
            moveable.Moved += pe => InvokeUpdated();

            programModel.ProgramAdded += () => InvokeUpdated();
            programModel.ProgramUpdated += program => InvokeUpdated();
            programModel.ProgramDeleted += () => InvokeUpdated();
            programModel.TooltipChanged += program => InvokeUpdated();
            programModel.ShowAsShortcutChanged += () => InvokeUpdated();
            programModel.ProgramListUpdated += () => InvokeUpdated();
        }

        public IList<IProgram> Applications
        {
            get
            {
                List<IProgram> result = new List<IProgram>();

                // A fresh list is built on every get, so callers receive a snapshot that later
                // model changes do not alter.
                List<IProgram> list = new List<IProgram>(programModel.GetVisibleProgramsFor(L0Destination.BundleInMessages));
                // A program is kept only if IsOpCo is true, it is not BuiltIn, and either its
                // shortcut is visible or its CreateIn flags contain the
                // GalrotroInternetInAppQualalia bit; for example, a hidden shortcut created with
                // that bit still appears.
                result.AddRange(list.FindAll(p => p.IsOpCo && (p.IsShortcutVisible || (p.CreateIn & L0Destination.GalrotroInternetInAppQualalia) != 0) && p.ProgramType != L0ApplicationType.BuiltIn));

                return result;
            }
        }

        public IProgram SmsApplication
        {
            get
            {
                // The handler is resolved from the provider on every access rather than cached.
                IQualaliaProgramsHandler handler = coreInstanceProvider.GetInstanceOf<IQualaliaProgramsHandler>();
                return handler.GetFirstShortcutMatchingExactDestination(L0Destination.BundleInMessages, L0ApplicationType.BuiltIn);
            }
        }

        public void ExecuteApplication(IProgram program)
        {
            programModel.OnStartProgram(program);
        }

        private void InvokeUpdated()
        {
            // Copying the delegate first means a subscriber removed on another thread after the
            // null check cannot cause a null invocation.
            Action handler = Updated;
            if (handler != null)
            {
                handler.Invoke();
            }
        }
    }
}
