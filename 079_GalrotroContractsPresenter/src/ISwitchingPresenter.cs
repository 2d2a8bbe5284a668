/*
 * Declares a presenter that holds standard, advanced and current forms, switches between them, and
 * raises AfterViewSwitched.
 */
using System.Windows.Forms;
using System;

namespace Galrotro.Contracts.Presenter
{
    public interface ISwitchingPresenter
    {
        Form CurrentView {get;set;}
        Form StandardView {get;set;}
        Form AdvancedView {get;set;}
        /// <summary>
        /// Read-only, unlike the three settable form properties above it.
        /// </summary>
        Form ActiveForm { get;}
        void Show();
        void Hide();
        void Open();
        void SwitchToAdvanced();
        bool AdvancedViewIsActive();
        void SwitchToStandardView();
        event EventHandler AfterViewSwitched;
        void ShowAdvancedWindow();
    }
}
