/*
 * Runs the options dialog from start to finish. The constructor keeps only the page presenters
 * that report IsAvailable and adds each one's control to the view. Init then initializes those
 * pages and shows the view; on OK it lets every page commit and asks the model to restart and
 * save. The view must also be a Form, which is exposed through the Form property. Init traces and
 * swallows any exception.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Model;
using Galrotro.Contracts.Presenter;
using Galrotro.Gui.Interfaces.View;
using Galrotro.LogEngine;
using Galrotro.View.Shared;
using Galrotro.Resources;

namespace Galrotro.View.Options
{
    internal class Presenter: PresenterBase<IOptionView, IOptionModel>, IDialogPresenter
    {
        #region Fields

        private readonly Form form;
        /// <summary>
        /// Holds only the available page presenters, in the order the constructor received them;
        /// the list does not change after construction.
        /// </summary>
        private readonly List<IDialogPagePresenter> presenters;

        #endregion

        #region IPresenter Members

        public Form Form
        {
            get { return form; }
        }

        #endregion

        #region Constructors

        public Presenter (IOptionView view, IOptionModel model, string displayName, IEnumerable<IDialogPagePresenter> presenters)
            : base (displayName)
        {
            if (view == null)
                throw new ArgumentNullException ("view");
            if (model == null)
                throw new ArgumentNullException ("model");

            // This type test runs after the null checks, so a null view raises
            // ArgumentNullException rather than this ArgumentException.
            form = view as Form;
            if (Form == null)
                throw new ArgumentException ("ctor parameter view must be of type: UserControl", "view");

            if (presenters == null)
                throw new ArgumentNullException ("presenters");

            // View is assigned before the loop because the loop adds each page through View.
            View = view;

            this.presenters = new List<IDialogPagePresenter> (10);
            foreach (var presenter in presenters)
            {
                // A presenter with IsAvailable false gets no page and takes no part in Init.
                if (presenter.IsAvailable)
                {
                    this.presenters.Add (presenter);
                    View.AddOptionView (presenter.DisplayName, presenter.ContentControl, presenter.OptionsModel.IsLocked);
                }
            }

            Model = model;
        }

        #endregion

        #region Private Properties

        private LockingPresenter LockingPresenter
        {
            // The list is searched on every read; the result is null when no LockingPresenter was
            // available at construction.
            get { return presenters.Find (pres => pres is LockingPresenter) as LockingPresenter; }
        }

        private AccountTypePresenter AccountTypePresenter
        {
            get { return presenters.Find (pres => pres is AccountTypePresenter) as AccountTypePresenter; }
        }

        #endregion

        #region IDialogPresenter Members

        public void Init ()
        {
            using (var tracer = new Tracer ())
            {
                try
                {
                    // Pages load their values before the dialog is shown.
                    presenters.ForEach (pres => pres.Init ());

                    var dlgRes = View.Show ();
                    // Any result other than OK discards the page edits, and none of the commit,
                    // restart or save calls run.
                    if (dlgRes == DialogResult.OK)
                    {
                        presenters.ForEach (pres => pres.DialogResultOk ());

                        if (LockingPresenter != null)
                        {
                            var display = LockingPresenter.ContentControl;
                        }

                        // One page asking for a restart is enough, and Restart runs once, before
                        // the profile is saved.
                        if (presenters.Exists (pres => pres.Restart))
                            Model.Restart ();

                        if (AccountTypePresenter != null)
                            Model.SaveProfile (AccountTypePresenter.ResetAbc);
                    }
                }
                catch (Exception ex)
                {
                    // The error is traced and not rethrown, so the caller cannot tell a failed
                    // dialog from a cancelled one.
                    tracer.WriteErrorLine (ex);
                }
            }
        }

        #endregion
    }
}
