/*
 * A toolbar button tied to a function provider. It takes its key tip and visibility from the
 * provider's function, and on click it runs the command for the provider if the command factory
 * allows it. Clones skip toolbar registration and function wiring and copy only the provider
 * reference.
 */
using System;
using System.Diagnostics;
using Infragistics.Win.UltraWinToolbars;
using Galrotro.Gui.Interfaces.Presenter;
using LogEngine = Galrotro.LogEngine;

namespace Galrotro.View.Shared
{
    /// <summary>
    /// Toolbar Button for a Main menu entry
    /// </summary>
    public sealed class MenuToolbarButton : ToolbarButton
    {
        private static LogEngine.Logger logger = LogEngine.LoggerProvider.GetKnownLogger(LogEngine.KnownLoggerType.GUILogger);
        private IFunctionProvider presenter;

        private MenuToolbarButton(string key)
            : base(key)
        {
        }

        public MenuToolbarButton(string key, Toolbar toolbar, IFunctionProvider presenter)
            : base(key, toolbar)
        {
            this.presenter = presenter;

            // Without a function the button stays registered with the toolbar but gets no key tip
            // and no visibility tracking.
            if (this.presenter.Function == null)
            {
                UserInterfaceLog.GetLogger().Log(TraceLevel.Warning, "No Ribbon Tab existing for menu tool {0}", key);
                return;
            }

            SharedProps.KeyTip = this.presenter.Function.KeyTip;

            // Visible goes through the base setter, so it cannot turn on while VisibleAllowed is
            // false.
            this.presenter.Function.VisibleChanged += () => Visible = presenter.Function.Visible;
            Visible = presenter.Function.Visible;
        }

        protected override void OnToolClick(ToolClickEventArgs e)
        {
            logger.Log(TraceLevel.Verbose, "Tool clicked: {0}", Key);
            // Unlike the base class, this override never uses ClickAction.
            if (CommandFactory.CanPerformCommand(this))
                CommandFactory.PerformCommand(this, presenter);
        }

        protected override ToolBase Clone(bool cloneNewInstance)
        {
            var newItem = new MenuToolbarButton(Key);
            newItem.InitializeFrom(this, cloneNewInstance);
            return newItem;
        }

        protected override void InitializeFrom(ToolBase sourceTool, bool cloneNewInstance)
        {
            // The class is sealed, so this accepts only MenuToolbarButton sources.
            if (!typeof(MenuToolbarButton).IsAssignableFrom(sourceTool.GetType()))
                throw new ArgumentException("sourceTool");

            var s = (MenuToolbarButton)sourceTool;
            this.presenter = s.presenter;
            base.InitializeFrom(sourceTool, cloneNewInstance);
        }
    }
}
