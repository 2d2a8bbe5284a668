/*
 * Builds an options dialog from a set of page presenters and runs it. The constructor keeps only
 * the pages that report themselves available and adds each one to the view, carrying its name,
 * control and locked state. Init initialises those pages, shows the view, and only on OK has every
 * kept page commit. It then saves the profile when an account-type page is present and asks the
 * model to restart when any page wants a restart.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.Presenter;
using Galrotro.Gui.Interfaces.View;
using Galrotro.LogEngine;
using Galrotro.View.Shared;

using Tracer = Galrotro.LogEngine.Tracer;

namespace Galrotro.Gui.View.Options
{
    internal class OptionPresenter : PresenterBase<IOptionView, IOptionModel>, IDialogPresenter
    {
        /// <summary>
        /// Holds only the pages that were available at construction time, in the order they were
        /// added to the view.
        /// </summary>
        private readonly List<IDialogPagePresenter> presenters;

        public OptionPresenter(
            IOptionView view,
            IOptionModel model,
            string displayName,
            IEnumerable<IDialogPagePresenter> presenters)
            : base(displayName)
        {
            if (view == null)
            {
                throw new ArgumentNullException("view");
            }

            if (model == null)
            {
                throw new ArgumentNullException("model");
            }

            // The view must also be a Windows Forms Form, otherwise an ArgumentException is
            // thrown.
            if (view as System.Windows.Forms.Form == null)
            {
                throw new ArgumentException("ctor parameter view must be of type: UserControl", "view");
            }

            if (presenters == null)
            {
                throw new ArgumentNullException("presenters");
            }

            View = view;
            this.presenters = new List<IDialogPagePresenter>(10);

            foreach (IDialogPagePresenter presenter in presenters)
            {
                if (presenter.IsAvailable)
                {
                    this.presenters.Add(presenter);
                    View.AddOptionView(presenter.DisplayName, presenter.ContentControl, presenter.OptionsModel.IsLocked);
                }
            }

            // The model is assigned only after every available page has been added to the view.
            Model = model;
        }

        private LockingPresenter LockingPresenter
        {
            // Returns the first kept page that is a LockingPresenter, or null if none was
            // available.
            get { return presenters.Find(pres => pres is LockingPresenter) as LockingPresenter; }
        }

        private AccountTypePresenter AccountTypePresenter
        {
            get { return presenters.Find(pres => pres is AccountTypePresenter) as AccountTypePresenter; }
        }

        public void Init()
        {
            using (Tracer t = new Tracer())
            {
                try
                {
                    presenters.ForEach(pres => pres.Init());
                    System.Windows.Forms.DialogResult dResult = View.Show();
                    // Any result other than OK leaves all pages uncommitted and skips saving and
                    // restarting.
                    if (dResult != System.Windows.Forms.DialogResult.OK)
                    {
                        return;
                    }
                    presenters.ForEach(pres => pres.DialogResultOk());
                    LockingPresenter lockingPresenter = LockingPresenter;
                    if (lockingPresenter != null)
                    {
                        if (lockingPresenter.ContentControl != null)
                        {
                            // Do nothing
                        }
                    }
                    // The profile is saved whenever an account-type page exists, whether or not
                    // its values changed.
                    if (AccountTypePresenter != null)
                    {
                        Model.SaveProfile();
                    }
                    // A single restart is requested, however many pages set Restart.
                    if (presenters.Exists(pres => pres.Restart))
                    {
                        Model.Restart();
                    }
                }
                catch (Exception e)
                {
                    // Exceptions from any step are logged and not rethrown, so one failing page
                    // stops the pages and steps after it.
                    t.WriteErrorLine(e);
                }
            }
        }
    }
}
