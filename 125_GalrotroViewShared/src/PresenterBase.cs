/*
 * Base for presenters that pair a view control with a model and expose a resolved display name.
 * The view/model constructors require the view to be a Control, which becomes ContentControl. The
 * name-only constructor leaves view, model and ContentControl null. Setting IsActive routes
 * through OnIsActiveChanged to Activate or Deactivate, which show, hide and focus ContentControl.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using Galrotro.Gui.Interfaces.Presenter;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Resources;

namespace Galrotro.View.Shared
{
    public abstract class PresenterBase< TView, TModel> : IPresenter where TView : class where TModel : class
    {
        protected TModel Model { get; set; }
        protected TView View { get; set; }
        protected readonly String displayNameResource;

        protected PresenterBase(String displayName)
        {
            if (displayName == null)
            {
                throw new ArgumentNullException("displayName");
            }

            // The key is looked up in the Strings resources and passed through
            // StringsResolverProxy; when that gives null, the raw key is kept as the display name.
            String resolvedName = StringsResolverProxy.GetString(Strings.ResourceManager.GetString(displayName));

            if (resolvedName == null)
            {
                displayNameResource = displayName;
            }
            else
            {
                displayNameResource = resolvedName;
            }
        }

        protected PresenterBase( TView view, TModel model)
        {
            if (view == null)
            {
                throw new ArgumentNullException("view");
            }

            if (model == null)
            {
                throw new ArgumentNullException("model");
            }

            // A view that is not a Control is rejected here, even though TView itself allows any
            // class.
            ContentControl = view as Control;

            if (ContentControl == null)
            {
                throw new ArgumentException("ctor parameter view must be of type: UserControl", "view");
            }

            // Without the display-name constructor, displayNameResource stays null, so DisplayName
            // returns null.
            this.View = view;
            this.Model = model;
        }

        protected PresenterBase(TView view, TModel model, String displayName)
            : this(view, model)
        {
            if (displayName == null)
            {
                throw new ArgumentNullException("displayName");
            }

            String resolvedName = StringsResolverProxy.GetString(Strings.ResourceManager.GetString(displayName));

            if (resolvedName == null)
            {
                displayNameResource = displayName;
            }
            else
            {
                displayNameResource = resolvedName;
            }
        }

        public Control ContentControl { get; private set; }

        private bool isActive;

        public bool IsActive {
            get
            {
                return isActive;
            }
            set
            {
                // There is no change check, so setting the same value again reruns Activate or
                // Deactivate and, for example, refocuses the control.
                OnIsActiveChanged(value);
            }
        }

        public string DisplayName
        {
            get
            {
                return displayNameResource;
            }
        }

        protected virtual void OnIsActiveChanged(Boolean value)
        {
            isActive = value;
            if (isActive)
            {
                Activate();
            }
            else
            {
                Deactivate();
            }
        }

        protected virtual void Activate()
        {
            // ContentControl is null for presenters built with the name-only constructor.
            if (ContentControl != null)
            {
                // The control is shown before Focus is called, because a hidden control cannot
                // take focus.
                ContentControl.Visible = isActive;
                ContentControl.Focus();
            }
        }

        protected virtual void Deactivate()
        {
            if (ContentControl != null)
            {
                ContentControl.Visible = isActive;
            }
        }
    }
}
