/*
 * Presenter base that also holds an IFunction. The Function setter goes through the virtual
 * OnFunctionChanged, which stores the value.
 */
using System;

using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Presenter;
using Galrotro.Gui.Interfaces.View;

namespace Galrotro.View.Shared
{
    public abstract class FunctionProviderBase<TView, TModel> : PresenterBase<TView, TModel>, IFunctionProvider where TView : class where TModel : class
    {
        private IFunction function;

        protected FunctionProviderBase(String displayName)
            : base(displayName)
        {
        }

        protected FunctionProviderBase(TView view, TModel model)
            : base(view, model)
        {
        }

        protected FunctionProviderBase(TView view, TModel model, String displayName)
            : base(view, model, displayName)
        {
        }

        public IFunction Function
        {
            get
            {
                return function;
            }
            set
            {
                OnFunctionChanged(value);
            }
        }

        /// <summary>
        /// Overrides must call base or store the value themselves, or the Function getter keeps
        /// returning the old one.
        /// </summary>
        protected virtual void OnFunctionChanged(IFunction function)
        {
            this.function = function;
        }
    }
}
