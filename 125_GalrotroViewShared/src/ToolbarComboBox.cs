/*
 * Toolbar combo box tool that hosts an UltraComboEditor and turns selection changes, Enter presses
 * and leaving edit mode into commands through CommandFactory. Loading Options detaches the
 * editor's handlers, so filling and preselecting items runs no command. Each command must pass
 * CanExecute (the factory check plus an optional Validator). It is then turned into an IOption
 * through Converter or by wrapping, logged, and performed with CommandIsBeingPerformed set around
 * the factory call. Converter and Validator live in an extra shared-props slot, and InitializeFrom
 * copies them, with UpdateValidator subscribers, onto clones.
 */
namespace Galrotro.View.Shared
{
    using Infragistics.Shared;
    using Infragistics.Win;
    using Infragistics.Win.UltraWinEditors;
    using Infragistics.Win.UltraWinToolbars;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Threading;
    using Galrotro.Gui.Interfaces.Common;
    using Galrotro.Gui.Interfaces.View;
    using System.Windows.Forms;

    public class ToolbarComboBox : ControlContainerTool, IComboBoxTool, IHasOptimizedToolSize
    {

        #region Static Fields

        private static readonly UserInterfaceLog logger = UserInterfaceLog.GetLogger();

        #endregion

        #region Fields

        /// <summary>
        /// Backing delegate of the UpdateValidator event; InitializeFrom copies it so clones keep
        /// the same subscribers.
        /// </summary>
        private Action<Galrotro.Gui.Interfaces.Common.IUsage> updateValidator;
        /// <summary>
        /// Reentrancy flag set while either PerformCommand overload runs a command; the IOption
        /// overload ignores calls that arrive while it is set.
        /// </summary>
        private bool performing;
        /// <summary>
        /// While false, the Visible setter ignores requests to show the tool.
        /// </summary>
        private bool visibleAllowed;
        private IEnumerable<IOption> options;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Builds the editor and wires its events; the public constructor adds the decoration and
        /// toolbar registration on top of this.
        /// </summary>
        protected ToolbarComboBox(string key)
            : base(key)
        {
            this.Control = new UltraComboEditor();

            new NoContextMenuBehavior().Attach(this.Control);

            this.visibleAllowed = true;
            // Registered before any options exist, so user selections trigger commands from the
            // start.
            this.RegisterComboBoxEvents();
        }

        public ToolbarComboBox(string key, IToolbar toolbar)
            : this(key)
        {
            this.Decoration = new ToolDecoration(this);

            // Registration happens after Decoration is assigned, so the toolbar sees a fully built
            // tool.
            toolbar.RegisterTool(this);
        }

        #endregion

        #region Public Events

        public event Action<IUsage> UpdateValidator
        {
            add
            {
                Action<IUsage> priorHandler;
                Action<IUsage> newHandler;

                // Lock-free add: retries Combine until CompareExchange swaps the new delegate in
                // against an unchanged prior value, so concurrent subscribers are not lost.
                do
                {
                    priorHandler = updateValidator;
                    newHandler = (Action<IUsage>)Delegate.Combine(priorHandler, value);
                }

                while (!ReferenceEquals(Interlocked.CompareExchange(ref updateValidator, newHandler, priorHandler), priorHandler));
            }

            remove
            {
                Action<IUsage> priorHandler;
                Action<IUsage> newHandler;

                // Same retry pattern for removal; Delegate.Remove of a handler that is not present
                // leaves the list as it was.
                do
                {
                    priorHandler = updateValidator;
                    newHandler = (Action<IUsage>)Delegate.Remove(priorHandler, value);
                }

                while (!ReferenceEquals(Interlocked.CompareExchange(ref updateValidator, newHandler, priorHandler), priorHandler));
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// When true and the style is Default, KeyPress lets through only backspace and digits that
        /// keep the text valid.
        /// </summary>
        public bool IsDigit { get; set; }

        public DropDownStyle DropDownStyle
        {
            get
            {
                return this.ComboBox.DropDownStyle;
            }

            set
            {
                this.ComboBox.DropDownStyle = value;
            }
        }

        public IToolDecoration Decoration { get; private set; }

        public IOptionConverter Converter
        {
            get
            {
                return this.ExtraSharedProps.Converter;
            }

            set
            {
                this.ExtraSharedProps.Converter = value;
            }
        }

        public IValidator Validator
        {
            get
            {
                return this.ExtraSharedProps.Validator;
            }

            set
            {
                this.ExtraSharedProps.Validator = value;
            }
        }

        public IEnumerable<IOption> Options
        {
            get
            {
                return this.options;
            }

            set
            {
                this.options = value;
                // Replacing Options reloads every item at once; the value must not be null because
                // SetOptions enumerates it.
                this.SetOptions();
            }
        }

        /// <summary>
        /// Gets a value indicating whether a command is being performed.
        /// </summary>
        public bool CommandIsBeingPerformed { get; private set; }

        public bool Enabled
        {
            get
            {
                return this.SharedProps.Enabled;
            }

            set
            {
                this.SharedProps.Enabled = value;
                // Both the shared props and the hosted editor are updated so the embedded control
                // matches the tool state.
                this.ComboBox.Enabled = value;
            }
        }

        public bool Visible
        {
            get
            {
                return this.SharedProps.Visible;
            }

            set
            {
                // Requests to show are dropped while VisibleAllowed is false; hiding always goes
                // through.
                if ((!this.visibleAllowed) && value)
                {
                    return;
                }

                this.SharedProps.Visible = value;
            }
        }

        public bool VisibleAllowed 
        {
            get
            {
                return this.visibleAllowed;
            }

            set
            {
                this.visibleAllowed = value;
                // Turning VisibleAllowed off hides the tool at once; turning it back on does not
                // show it again.
                if (!this.visibleAllowed)
                {
                    this.Visible = false;
                }
            }
        }

        #endregion

        #region Properties

        protected UltraComboEditor ComboBox
        {
            get
            {
                return (UltraComboEditor)this.Control;
            }
        }

        protected IOption SelectedValue
        {
            get
            {
                if (this.ComboBox.SelectedItem == null)
                {
                    return null;
                }

                // Casts the item's data value back to the IOption stored by SetOptions and marks
                // it Selected as a side effect of reading.
                var value = (IOption)this.ComboBox.SelectedItem.DataValue;

                value.Selected = true;

                return value;
            }
        }

        public RibbonToolSize ToolSize { get; set; }

        #endregion

        #region Public Methods and Operators

        public void SetSelectedOption(IOption option)
        {
            this.ComboBox.Value = option.Value;
        }

        #endregion

        #region Methods

        private void ComboBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Only editable (Default-style) boxes take typed input; other styles skip all key
            // handling.
            if (this.ComboBox.DropDownStyle != DropDownStyle.Default)
            {
                return;
            }

            // Enter commits the current text as a command; no return follows, so with IsDigit set
            // the key is then marked handled below.
            if (e.KeyChar == '\r')
            {
                this.PerformCommand(this.ComboBox.Value);
            }

            // Character 8 is backspace, which is always let through so digits can be deleted.
            if (e.KeyChar == 8)
            {
                return;
            }

            if (!this.IsDigit)
            {
                return;
            }

            // A digit passes unchecked when there is no validator or no string text. Otherwise it
            // is kept only if the text with the digit appended at the end validates, whatever the
            // caret position; e.g. "12" and '3' test "123".
            if (char.IsDigit(e.KeyChar))
            {
                if (this.Validator == null)
                {
                    return;
                }

                if (this.ComboBox.Value == null)
                {
                    return;
                }

                if (!(this.ComboBox.Value is string))
                {
                    return;
                }

                var candidateValue = (string)this.ComboBox.Value;

                candidateValue = candidateValue + e.KeyChar;

                if (this.Validator.Validate(candidateValue))
                {
                    return;
                }
            }

            // Reached by every non-digit key, Enter included, and by digits that fail validation,
            // so the character is suppressed.
            e.Handled = true;
        }

        private void ComboBox_BeforeExitEditMode(object sender, EventArgs e)
        {
            // Leaving edit mode also commits typed text, so a value entered without pressing Enter
            // still runs a command.
            if (this.ComboBox.DropDownStyle == DropDownStyle.Default)
            {
                this.PerformCommand(this.ComboBox.Value);
            }
        }

        private void ComboBox_SelectionChanged(object sender, EventArgs e)
        {
            if (this.ComboBox.SelectedItem == null)
            {
                return;
            }

            // The static type IOption selects the overload that honours the performing flag, so a
            // selection change raised while another command runs is ignored.
            this.PerformCommand(this.ComboBox.SelectedItem.DataValue as IOption);
        }

        private void SetOptions()
        {
            // Handlers are detached while items are reloaded so clearing and preselecting raise no
            // SelectionChanged command.
            this.UnregisterComboBoxEvents();

            this.ComboBox.Items.Clear();

            foreach (var option in this.options)
            {
                // Each item keeps the IOption itself as its data value, which SelectedValue and
                // SelectionChanged cast back.
                var item = this.ComboBox.Items.Add(option, option.DisplayName);

                // If several options are marked Selected, the last one wins.
                if (option.Selected)
                {
                    this.ComboBox.SelectedItem = item;
                }
            }

            this.RegisterComboBoxEvents();
        }

        private void UnregisterComboBoxEvents()
        {
            this.ComboBox.SelectionChanged -= this.ComboBox_SelectionChanged;
            this.ComboBox.KeyPress -= this.ComboBox_KeyPress;
            this.ComboBox.BeforeExitEditMode -= this.ComboBox_BeforeExitEditMode;
        }

        private void RegisterComboBoxEvents()
        {
            this.ComboBox.SelectionChanged += this.ComboBox_SelectionChanged;
            this.ComboBox.KeyPress += this.ComboBox_KeyPress;
            this.ComboBox.BeforeExitEditMode += this.ComboBox_BeforeExitEditMode;
        }

        private void PerformCommand(object value)
        {
            if (!this.CanExecute())
            {
                return;
            }

            try
            {
                IOption selectedOption;

                // Converter takes precedence; without one, an IOption passes through and anything
                // else, null included, is wrapped in Option<object>, so only a converter can yield
                // null and skip the command.
                if (this.Converter != null)
                {
                    selectedOption = this.Converter.Convert(value);
                }
                else
                {
                    selectedOption = value as IOption;

                    if (selectedOption == null)
                    {
                        selectedOption = new Option<object>(value);
                    }
                }

                if (selectedOption != null)
                {
                    logger.Log(TraceLevel.Info, "ComboBox selection changed: {0}; ({1})", this.Key, selectedOption);

                    // Set before performing so a SelectionChanged raised by the command is
                    // ignored; the finally clears it, and exceptions are logged rather than
                    // rethrown.
                    this.performing = true;
                    this.PerformCommand(this, selectedOption);
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex, "Unable to perform command");
            }
            finally
            {
                this.performing = false;
            }
        }

        private void PerformCommand(IOption option)
        {
            if (this.performing || !this.CanExecute())
            {
                return;
            }

            this.performing = true;
            try
            {
                this.PerformCommand(this, option);
            }
            finally
            {
                // Cleared even when the command throws, so later picks are not blocked.
                this.performing = false;
            }
        }

        private bool CanExecute()
        {
            if (!CommandFactory.CanPerformCommand(this))
            {
                return false;
            }

            // Without a validator the result is true; with one, the editor's current Value
            // decides, not the option being performed, and a failed check shows the validator's
            // warning for that value.
            var result = this.Validator == null;

            if (this.Validator != null)
            {
                result = this.Validator.Validate(this.ComboBox.Value);

                if (!result)
                {
                    this.Validator.DisplayWarning(this.ComboBox.Value);
                }
            }

            return result;
        }

        private void PerformCommand(IKeyObject keyObject, params object[] parameter)
        {
            // True only while the factory call runs, so code reached from the command can see that
            // a command is in progress.
            this.CommandIsBeingPerformed = true;
            CommandFactory.PerformCommand(keyObject, parameter);
            this.CommandIsBeingPerformed = false;
        }

        #endregion

        #region Methods

        protected override ToolBase Clone(bool cloneNewInstance)
        {
            // Uses the protected constructor, then InitializeFrom copies converter, validator and
            // subscribers before size settings are applied from this tool.
            var result = new ToolbarComboBox(this.Key);
            result.InitializeFrom(this, cloneNewInstance);

            ApplyOptimalToolSize.SetSizeForTool(result, this);

            return result;
        }

        protected override void InitializeFrom(ToolBase sourceTool, bool cloneNewInstance)
        {
            var oSource = sourceTool as ToolbarComboBox;

            if (oSource == null)
            {
                // Only another ToolbarComboBox can be a source; its own state is copied before
                // base.InitializeFrom runs.
                throw new ArgumentException("sourceTool");
            }

            this.Converter = oSource.Converter;
            this.Validator = oSource.Validator;
            this.updateValidator = oSource.updateValidator;
            
            base.InitializeFrom(sourceTool, cloneNewInstance);
        }

        protected override int ExtraSharedPropsCount
        {
            get
            {
                // Reserves two extra shared-prop slots beyond the base count; the slot at index
                // base.ExtraSharedPropsCount holds ToolbarComboBoxSharedProps.
                return base.ExtraSharedPropsCount + 2;
            }
        }

        private ToolbarComboBoxSharedProps ExtraSharedProps
        {
            get
            {
                // Created lazily on first access, so Converter and Validator reads never find an
                // empty slot.
                if (this.GetExtraSharedProps(base.ExtraSharedPropsCount) == null)
                {
                    var props = new ToolbarComboBoxSharedProps(this);

                    this.SetExtraSharedProps(props, base.ExtraSharedPropsCount);
                }

                return (ToolbarComboBoxSharedProps)this.GetExtraSharedProps(base.ExtraSharedPropsCount);
            }
        }

        #endregion

        /// <summary>
        /// Holds Converter and Validator for the owning tool; a setter ignores the same reference
        /// and otherwise calls the owner's VerifyCanBeModified before storing.
        /// </summary>
        private class ToolbarComboBoxSharedProps : SubObjectBase
		{
			#region Fields

			private readonly ToolbarComboBox owner;

            private IOptionConverter converter;
            private IValidator validator;

			#endregion

			#region Constructors and Destructors

			public ToolbarComboBoxSharedProps(ToolbarComboBox tool)
			{
				this.owner = tool;
			}

			#endregion

			#region Public Properties

            public IOptionConverter Converter
            {
                get
                {
                    return this.converter;
                }

                set
                {
                    if (!ReferenceEquals(value, this.converter))
                    {
                        this.owner.VerifyCanBeModified();
                        
                        this.converter = value;
                    }
                }
            }

            public IValidator Validator
            {
                get
                {
                    return this.validator;
                }

                set
                {
                    if (!ReferenceEquals(value, this.validator))
                    {
                        this.owner.VerifyCanBeModified();

                        this.validator = value;
                    }
                }
            }

			#endregion
		}
    }
}
