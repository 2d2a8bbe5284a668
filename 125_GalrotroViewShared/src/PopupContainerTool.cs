/*
 * Wraps Infragistics toolbar tools and text drawing for the shared view layer. PopupContainerTool
 * hosts a Control-derived custom tool in a popup. On a click it runs a CommandFactory command or
 * the base click, then toggles the popup, and it closes the popup when the custom tool raises
 * ToolFinished. RadioButtonListTool builds one RadioButton per option and writes user changes back
 * to the option, while StateOption and StateTool register an option set and state buttons with a
 * toolbar. Both tool classes gate Visible through VisibleAllowed and copy their optimal size when
 * cloned. StringLayout draws text with TextRenderer on one Graphics, shortening it with an
 * ellipsis modifier and turning alignment, right-to-left and margin settings into TextFormatFlags.
 */
namespace Galrotro.View.Shared {
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.View;
using Infragistics.Win.UltraWinToolbars;
using System;
using System.Diagnostics;
using Galrotro.Data;

public class PopupContainerTool : PopupControlContainerTool, IContainerTool, IHasOptimizedToolSize
{
    /// <summary>
    /// Shared by all instances and used to log clicks and failed popup attempts.
    /// </summary>
    private readonly static UserInterfaceLog logger = UserInterfaceLog.GetLogger();


    public RibbonToolSize ToolSize { get; set; }
    
    /// <summary>
    /// Initializes a new instance of the <see cref="PopupContainerTool"/> class. 
    /// </summary>
    /// <param name="key">The key.</param>
    protected PopupContainerTool(string key) : base(key) { 
        // Starting closed means the first click drops the popup down, and an allowed visibility
        // lets the Visible setter accept true.
        this.isDroppedDown = false;
        this.visibleAllowed = true;
    }

    /// <summary>
    /// Clone uses the protected constructor, so copies get no decoration and are not registered
    /// with any toolbar; only these public constructors do that.
    /// </summary>
    public PopupContainerTool(string key, IToolbar toolbar) : this(key) {
        this.Decoration = new ToolDecoration(this);
        toolbar.RegisterTool(this);
    }

    /// <summary>
    /// The tool is registered before SetCustomTool runs, so a non-Control tool throws after
    /// registration has already happened.
    /// </summary>
    public PopupContainerTool(string key, IToolbar toolbar, ICustomTool tool) : this(key) {
        this.Decoration = new ToolDecoration(this);
        toolbar.RegisterTool(this);
        this.SetCustomTool(tool);
    }

    public IToolDecoration Decoration { get; private set; }
    
    public ICustomTool CustomTool { get; set; }

    /// <summary>
    /// Drives the toggle in OnToolClick and is kept in sync by the dropdown, closeup and deactivate
    /// overrides.
    /// </summary>
    private bool isDroppedDown;

    private bool visibleAllowed;

    /// <summary>
    /// Setting true is ignored while VisibleAllowed is false; setting false always passes through.
    /// </summary>
    public bool Visible {
        get { return base.SharedProps.Visible; }
        set {
            if (!this.visibleAllowed && value) return;
            base.SharedProps.Visible = value;
        }
    }
    /// <summary>
    /// Turning this off also hides the tool, but turning it back on does not show it again; the
    /// caller must set Visible afterwards.
    /// </summary>
    public bool VisibleAllowed {
        get { return this.visibleAllowed; }
        set { 
            this.visibleAllowed = value;
            if (!this.visibleAllowed) this.Visible = false;
        }
    }

    public bool Enabled {
        get { return base.SharedProps.Enabled; }
        set { base.SharedProps.Enabled = value; }
    }

    /// <summary>
    /// Builds the copy through the protected constructor, copies state via InitializeFrom, and only
    /// then copies the optimal size from this tool.
    /// </summary>
    protected override ToolBase Clone(bool cloneNewInstance) {
        var newTool = new PopupContainerTool(this.Key);
        newTool.InitializeFrom(this, cloneNewInstance);
        ApplyOptimalToolSize.SetSizeForTool(newTool, this);
        return newTool;
    }

    protected override void InitializeFrom(ToolBase sourceTool, bool cloneNewInstance) {
        var src = sourceTool as PopupContainerTool;
        // Only another PopupContainerTool can be the source; any other type, or null, throws.
        if (src == null) throw new ArgumentException("sourceTool");
        // The copy shares the same custom tool object as the source rather than getting its own.
        this.CustomTool = src.CustomTool;

        // In the case of the settings container, the initialize may be called several times, while the tool instances
        // should created only once. So it is possible that those are copied around, and we need to register the event 
        // under the tools they belong to!
        this.CustomTool.ToolFinished += () => this.ClosePopup();

        base.InitializeFrom(sourceTool, cloneNewInstance);
    }

    /// <summary>
    /// The command or base click runs first, and the popup is toggled afterwards in every case,
    /// whichever branch was taken.
    /// </summary>
    protected override void OnToolClick() {
        logger.Log(TraceLevel.Info, "Tool clicked: {0}", this.Key);

        if (CommandFactory.CanPerformCommand(this)) {
            CommandFactory.PerformCommand(this);
        }
        else {
            base.OnToolClick();
        }

        try {
            BringIntoView();
            // If DropDown or ClosePopup throws, the flag assignment after it is skipped, so the
            // flag keeps its previous value.
            if (this.isDroppedDown) {
                ClosePopup();
                isDroppedDown = false;
            } else {
                DropDown();
                isDroppedDown = true;
            }
        } catch (InvalidOperationException ex) {
            logger.Log(TraceLevel.Info, ex, "Trying to DropDown or Popup tool caused an exception");
        }
    }

    /// <summary>
    /// Keeps the flag true when the popup opens by a path other than OnToolClick.
    /// </summary>
    protected override void OnAfterToolDropdown(ToolDropdownEventArgs e) {
        base.OnAfterToolDropdown(e);
        this.isDroppedDown = true;
    }

    protected override void OnAfterToolCloseup(ToolDropdownEventArgs e) {
        // A custom tool that implements ITriggerFinishAction gets its FinishAction call before the
        // base closeup handling runs.
        var triggerFinishAction = this.CustomTool as ITriggerFinishAction;
        if (triggerFinishAction != null) triggerFinishAction.FinishAction();

        base.OnAfterToolCloseup(e);
        this.isDroppedDown = true;
    }

    /// <summary>
    /// Resetting the flag here makes the next click drop the popup down again.
    /// </summary>
    protected override void OnDeactivate() {
        base.OnDeactivate();
        this.isDroppedDown = false;
    }


    /// <summary>
    /// CustomTool is assigned before the check, so on failure it still holds the tool while Control
    /// is left null.
    /// </summary>
    public void SetCustomTool(ICustomTool tool) {
        this.CustomTool = tool;
        base.Control = tool as System.Windows.Forms.Control;
        if (base.Control == null) throw new ArgumentException("ctor parameter tool must be of type: Control", "tool");
    }

    /// <summary>
    /// Explicit interface member that forwards to the base Checked state.
    /// </summary>
    bool IContainerTool.Checked {
        get { return base.Checked; }
        set { base.Checked = value; }
    }
}
}

namespace Galrotro.View.Shared {
using Galrotro.View.Shared;
using Galrotro.Resources;

using Infragistics.Win.UltraWinToolbars;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

public sealed class RadioButtonListTool : OptionListTool
{
    public RadioButtonListTool(string key, IEnumerable<Galrotro.Gui.Interfaces.Common.IOption> options)
        : base(key, options) {}

    /// <summary>
    /// The option is kept in Tag so ItemChecked can find it from the sender alone.
    /// </summary>
    protected override Control CreateEditor(string displayName, Galrotro.Gui.Interfaces.Common.IOption option, bool selected) {
        var editor = new RadioButton();
        editor.AutoSize = true;
        editor.Text = displayName;
        editor.Tag = option;
        editor.Checked = selected;
        editor.CheckedChanged += ItemChecked;
        return editor;
    }

    /// <summary>
    /// Pushes the option's current Selected value into the button without triggering ItemChecked.
    /// </summary>
    protected override void ApplyOptionChange(Control editor, Galrotro.Gui.Interfaces.Common.IOption option) {
        var radioButton = (RadioButton)editor;
        SaveCheckChange(radioButton, option.Selected);
    }

    protected override void ResetOptionFor(Control editor) {
        var radioButton = (RadioButton)editor;
        SaveCheckChange(radioButton, false);
    }

    /// <summary>
    /// Detaching the handler around the assignment keeps programmatic changes from updating the
    /// option, executing it, or raising ToolFinished.
    /// </summary>
    private void SaveCheckChange(RadioButton editor, bool selected) {
        editor.CheckedChanged -= ItemChecked;
        editor.Checked = selected;
        editor.CheckedChanged += ItemChecked;
    }

    /// <summary>
    /// When the user picks another button in the same container, WinForms raises CheckedChanged on
    /// both buttons, so this runs twice. The old option gets Selected false, the new one gets
    /// Selected true and is executed, and OnToolFinished fires both times.
    /// </summary>
    private void ItemChecked(object sender, System.EventArgs e) {
        var editor = (RadioButton)sender;
        var option = (Galrotro.Gui.Interfaces.Common.IOption)editor.Tag;
        option.Selected = editor.Checked;
        if (editor.Checked) this.Execute(editor.Tag); 
        OnToolFinished();
    }
}
}

namespace Galrotro.View.Shared {
using Galrotro.View.Shared;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Gui.Interfaces.Common;
using Infragistics.Win.UltraWinToolbars;

public sealed class StateOption : OptionSet, IOptionSet
{
    /// <summary>
    /// With allowAllUp false one button of the set stays pressed.
    /// </summary>
    public StateOption(string key, IToolbar toolbar) : this(key, toolbar, false) {}

    public StateOption(string key, IToolbar toolbar, bool allowAllUp)
        : base(key) {
        base.AllowAllUp = allowAllUp;
        // The set registers itself with the toolbar as soon as it is built.
        toolbar.AddOptionSet(this);
    }

    bool IOptionSet.AllowAllUp {
        get { return base.AllowAllUp; }
        set { base.AllowAllUp = value; }
    }
}
}

namespace Galrotro.View.Shared {
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.View;
using Infragistics.Shared;
using Infragistics.Win.UltraWinToolbars;
using System;
using System.Diagnostics;
using Galrotro.Data;

public class StateTool : StateButtonTool, IStateTool, IHasOptimizedToolSize
{
    private readonly static UserInterfaceLog logger = UserInterfaceLog.GetLogger();

    public RibbonToolSize ToolSize { get; set; }

    /// <summary>
    /// Set only inside SetOption, so changing Checked there does not run the click logic.
    /// </summary>
    private bool hideClickEvent;

    /// <summary>
    /// Starts true, so Visible accepts true until VisibleAllowed is switched off.
    /// </summary>
    private bool visibleAllowed;

    /// <summary>
    /// Initializes a new instance of the <see cref="StateTool"/> class. 
    /// </summary>
    /// <param name="key">The key.</param>
    protected StateTool(string key) : base(key) {
        this.visibleAllowed = true;
    }

    public StateTool(string key, IToolbar toolbar) : this(key) {
        this.Decoration = new ToolDecoration(this);
        toolbar.RegisterTool(this);
    }

    protected override void OnToolClick(ToolClickEventArgs e) {
        // While suppressed, the base click is skipped as well.
        if (this.hideClickEvent) return;
        if (CommandFactory.CanPerformCommand(this)) {
            // Without an option the command receives the tool key. Otherwise the option first
            // takes the button's Checked state and is passed itself.
            if (this.Option == null) {
                logger.Log(TraceLevel.Info, "Tool clicked: {0}; (no option)", this.Key);
                CommandFactory.PerformCommand(this, new object[] { this.Key });
            }
            else {
                this.Option.Selected = base.Checked;
                logger.Log(TraceLevel.Info, "Tool clicked: {0}; ({1})", this.Key, this.Option);
                CommandFactory.PerformCommand(this, this.Option);
            }
        }
        // The reset happens after the command has run, so the command still sees the checked
        // state.
        if (this.AutoReset) this.ResetChecked();

        base.OnToolClick(e);
    }

    /// <summary>
    /// Same cloning order as PopupContainerTool: protected constructor, state copy, then the
    /// optimal size.
    /// </summary>
    protected override ToolBase Clone(bool cloneNewInstance) {
        var newTool = new StateTool(this.Key);
        newTool.InitializeFrom(this, cloneNewInstance);
        ApplyOptimalToolSize.SetSizeForTool(newTool, this);
        return newTool;
    }

    protected override void InitializeFrom(ToolBase sourceTool, bool cloneNewInstance) {
        var src = sourceTool as StateTool;
        if (src == null) throw new ArgumentException("sourceTool");
        
        // These go through the shared-props setters, which call VerifyCanBeModified only when the
        // value actually differs.
        this.Option = src.Option;
        this.AutoReset = src.AutoReset;
        base.InitializeFrom(sourceTool, cloneNewInstance);
    }

    public IOption Option {
        get { return this.ExtraSharedProps.Option; }
        set { this.ExtraSharedProps.Option = value; }
    }

    public IToolDecoration Decoration { get; private set; }

    /// <summary>
    /// Reading yields null for an option set that does not implement IOptionSet, and assigning a
    /// non-OptionSet value stores null.
    /// </summary>
    public IOptionSet OptionSetInternal {
        get {
            return this.OptionSet as IOptionSet;
        }
        set { base.OptionSet = value as OptionSet; }
    }

    public bool AutoReset {
        get { return this.ExtraSharedProps.AutoReset; }
        set { this.ExtraSharedProps.AutoReset = value; }
    }

    public bool Visible {
        get { return base.SharedProps.Visible; }
        set {
            if (!this.visibleAllowed && value) return;
            base.SharedProps.Visible = value;
        }
    }
    public bool VisibleAllowed {
        get { return this.visibleAllowed; }
        set {
            this.visibleAllowed = value;
            if (!this.visibleAllowed) this.Visible = false;
        }
    }

    public bool Enabled {
        get { return base.SharedProps.Enabled; }
        set { base.SharedProps.Enabled = value; }
    }

    /// <summary>
    /// newOption must not be null, because its Selected value is read right away. The flag is
    /// raised before Checked changes so any click raised by that change returns early.
    /// </summary>
    public void SetOption(IOption newOption) {
        this.Option = newOption;

        this.hideClickEvent = true;
        base.Checked = this.Option.Selected;
        this.hideClickEvent = false;
    }

    /// <summary>
    /// Reserves extra slots past the base class; ExtraSharedProps uses the first one, at index
    /// base.ExtraSharedPropsCount.
    /// </summary>
    protected override int ExtraSharedPropsCount {
        get { return base.ExtraSharedPropsCount + 2; }
    }

    /// <summary>
    /// Created on first access and stored in its slot, so later reads return the same object.
    /// </summary>
    private StateToolSharedProps ExtraSharedProps {
        get {
            var props = (StateToolSharedProps)GetExtraSharedProps(base.ExtraSharedPropsCount);
            if (props == null) {
                props = new StateToolSharedProps(this);
                SetExtraSharedProps(props, base.ExtraSharedPropsCount);
            }
            return props;
        }
    }

    /// <summary>
    /// Explicit interface member that calls the base ResetChecked.
    /// </summary>
    void IStateTool.ResetChecked()
    {
        this.ResetChecked();
    }

    bool IStateTool.Checked {
        get { return base.Checked; }
        set {
            base.Checked = value;
        }
    }

    /// <summary>
    /// Holds the option and auto-reset flag as extra shared props tied to the owning tool.
    /// </summary>
    private class StateToolSharedProps : SubObjectBase
    {
        private readonly StateTool owner;

        private bool autoReset;

        private IOption option;

        public StateToolSharedProps(StateTool tool) {
            this.owner = tool;
        }


        public bool AutoReset {
            get { return this.autoReset; }
            set {
                // Assigning the current value again skips VerifyCanBeModified entirely, so it
                // never throws.
                if (value != this.autoReset) {
                    this.owner.VerifyCanBeModified();
                    this.autoReset = value;
                }
            }
        }

        public IOption Option {
            get { return this.option; }
            set {
                // Compares by reference, so an equal but different option object still counts as a
                // change.
                if (value != this.option) {
                    this.owner.VerifyCanBeModified();
                    this.option = value;
                }
            }
        }
    }
}
}

namespace Galrotro.View.Shared {
using Galrotro.Resources;
using Galrotro.LogEngine;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

public class StringLayout {
    /// <summary>
    /// Holds the text actually drawn by the last call that went through the ellipsis modifier,
    /// which can differ from the string passed in.
    /// </summary>
    public string ModifiedText { get; private set; }
    public bool Debug { get; set; }
    public bool UseAutoMargin { get; set; }
    public bool UseRightToLeft { get; set; }
    /// <summary>
    /// Reads and writes the Graphics rendering hint directly. Any hint other than AntiAlias reads
    /// as false, and false writes SystemDefault.
    /// </summary>
    public bool AntiAlias { get { return this.graphics.TextRenderingHint == System.Drawing.Text.TextRenderingHint.AntiAlias; }
        set { this.graphics.TextRenderingHint = (value?System.Drawing.Text.TextRenderingHint.AntiAlias:System.Drawing.Text.TextRenderingHint.SystemDefault); }}

    public bool AllowWordBreak { get; set; }

    private readonly Graphics graphics;

    public StringLayout(Graphics graphics) {
        if (graphics == null)
            throw new ArgumentNullException("graphics");

        this.graphics = graphics;
        // The constructor changes the rendering hint of the Graphics it was given, according to
        // the global font settings.
        this.AntiAlias = Fonts.GetFonts().UseAntiAliasing;
        this.UseAutoMargin = false;
        this.UseRightToLeft = false;
        this.AllowWordBreak = false;
    }



    public void DrawString(string s, Font font, Color color, Rectangle rectangle, ContentAlignment alignment) {
        DrawString(s, font, color, rectangle, alignment, false);
    }
    /// <summary>
    /// Forwards with EllipsisModificationOptions.WidthOnly.
    /// </summary>
    public void DrawString(string s, Font font, Color color, Rectangle rectangle, ContentAlignment alignment, bool autoEllipsis) {
        DrawString(s, font, color, rectangle, alignment, EllipsisModificationOptions.WidthOnly);
    }
    public void DrawString(string s, Font font, Color color, Rectangle rectangle, ContentAlignment alignment, EllipsisModificationOptions option) {
        // The shortened text is drawn, and the original string is passed along only for the error
        // log.
        var modifier = new EllispsisModifier(option, this.graphics, s, font, rectangle);
        var modified = modifier.Apply();
        InternalDrawString(modified, font, color, rectangle, alignment, s);
    }
    public void DrawString(string s, Font font, Color color, Rectangle rectangle, ContentAlignment alignment, int lineLimit) {
        var modifier = new EllispsisModifier(this.graphics, s, font, rectangle, lineLimit);
        var modified = modifier.Apply();
        InternalDrawString(modified, font, color, rectangle, alignment, s);
    }

    /// <summary>
    /// Draws at a point with no ellipsis, alignment, margin or right-to-left handling.
    /// </summary>
    public void DrawString(string s, Font font, Color color, Point position) {
        TextRenderer.DrawText(this.graphics, s, font, position, color);
    }
    public void DrawCenteredHorizontally(string s, Font font, Color color, Point position) {
        var size = TextRenderer.MeasureText(this.graphics, s, font);
        // Worked example: text 80 pixels wide at X 200 is drawn starting at X 160.
        var x = size.Width / 2;
        var pos = position.X - x;
        TextRenderer.DrawText(this.graphics, s, font, new Point(pos, position.Y), color);
    }

    /// <summary>
    /// Draws text samples using the system wide TextRenderer.
    /// </summary>
    public void DrawTextSamples(IList<TextSample> strings, Rectangle rectangle, StringAlignment verticalAlignment) {
        // Only Near and Far layouts exist; Center throws before anything is drawn.
        if (verticalAlignment == StringAlignment.Center) throw new ArgumentException("StringAlignment must be Near or Far. Center is not supported.");

        if (verticalAlignment == StringAlignment.Near) {
            // Near stacks rows downward, each as tall as its measured text, and ignores Weight.
            // Rows 14 and 20 high under Top 10 land at Y 10 and Y 24.
            int position = 0;
            for (int i = 0; i < strings.Count; i++) {
                var s = strings[i];

                var textHeight = TextRenderer.MeasureText(this.graphics, s.Text, s.Font);

                var rect = new Rectangle(rectangle.X, rectangle.Top + position, rectangle.Width, textHeight.Height);
                DrawString(s.Text, s.Font, s.Color, rect, ContentAlignment.MiddleLeft, s.Options);
                position += textHeight.Height;
            }
        } else {
            // Far stacks rows upward from the bottom, from the last sample to the first, each
            // Weight times the rectangle height, truncated. Height 100 with the last weight 0.3
            // and the previous 0.5 gives rows at Bottom-30 and Bottom-80.
            int position = 0;
            for (int i = strings.Count - 1; i >= 0; i--) {
                var s = strings[i];
                var height = (int)(rectangle.Height * s.Weight);
                position += height;
                var rect = new Rectangle(rectangle.X, rectangle.Bottom - position, rectangle.Width, height);
                DrawString(s.Text, s.Font, s.Color, rect, ContentAlignment.MiddleLeft, s.Options);
            }
        }
    }



    private void InternalDrawString(string text, Font font, Color color, Rectangle rectangle, ContentAlignment alignment, string unmodifiedString) {
        // Recorded before drawing, so it is set even if drawing then fails.
        this.ModifiedText = text;
        var flags = TextFormatFlags.Default;
        flags = ApplyAlignment(flags, alignment);
        flags = ApplyRightToLeft(flags);

        // Runs after the flags are built and can narrow the rectangle; the error log shows this
        // adjusted rectangle.
        ApplyAutoMargin(text, alignment, font, ref rectangle);

        if (this.AllowWordBreak) flags |= TextFormatFlags.WordBreak;

        try {
            TextRenderer.DrawText(this.graphics, text, font, rectangle, color, flags);
        } catch (Exception ex) {
            Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.File);
            logger.Log(TraceLevel.Error, ex, string.Format("Error while drawing string {0}; Text={1}; ClientRectangle={2}", unmodifiedString, text, rectangle));
        }

    }

    [Conditional("DEBUG")]
    private void DebugDrawFrame(Rectangle rectangle) {
        if (this.Debug) {
            this.graphics.DrawRectangle(Pens.Goldenrod, rectangle.Left, rectangle.Top, rectangle.Width, rectangle.Height);
        }
    }

    /// <summary>
    /// Only MiddleLeft and MiddleRight, and only with UseAutoMargin on, get a horizontal margin
    /// equal to half the spare vertical space. Height 30 with text 16 high gives 7: MiddleLeft
    /// moves the left edge 7 right and narrows by 7, MiddleRight just narrows by 7. Text taller
    /// than the rectangle gets no margin.
    /// </summary>
    private void ApplyAutoMargin(string text, ContentAlignment alignment, Font font, ref Rectangle layoutRectangle) {
        bool horzOffset = alignment == ContentAlignment.MiddleLeft || alignment == ContentAlignment.MiddleRight;
        if (!this.UseAutoMargin || !horzOffset) return;

        var textSize = TextRenderer.MeasureText(this.graphics, text, font);

        int margin = (layoutRectangle.Height - textSize.Height) / 2;
        if (margin < 0) return;

        if (alignment == ContentAlignment.MiddleLeft)
            layoutRectangle = new Rectangle(layoutRectangle.Left + margin, layoutRectangle.Top, layoutRectangle.Width - margin, layoutRectangle.Height);
        else
            layoutRectangle = new Rectangle(layoutRectangle.Left, layoutRectangle.Top, layoutRectangle.Width - margin, layoutRectangle.Height);
    }

    /// <summary>
    /// Top and Left are TextRenderer's defaults with no flag of their own, so TopLeft and unknown
    /// values add nothing.
    /// </summary>
    private TextFormatFlags ApplyAlignment(TextFormatFlags flags, ContentAlignment alignment) {
        switch (alignment) {
            case ContentAlignment.BottomCenter:
                return flags | TextFormatFlags.Bottom | TextFormatFlags.HorizontalCenter;
            case ContentAlignment.BottomLeft:
                return flags | TextFormatFlags.Bottom;
            case ContentAlignment.BottomRight:
                return flags | TextFormatFlags.Bottom | TextFormatFlags.Right;
            case ContentAlignment.MiddleCenter:
                return flags | TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter;
            case ContentAlignment.MiddleLeft:
                return flags | TextFormatFlags.VerticalCenter;
            case ContentAlignment.MiddleRight:
                return flags | TextFormatFlags.VerticalCenter | TextFormatFlags.Right;
            case ContentAlignment.TopCenter:
                return flags | TextFormatFlags.HorizontalCenter;
            case ContentAlignment.TopLeft:
                return flags;
            case ContentAlignment.TopRight:
                return flags | TextFormatFlags.Right;
            default: return flags;
        }
    }

    /// <summary>
    /// Right-to-left needs both UseRightToLeft and a right-to-left current UI culture.
    /// </summary>
    private TextFormatFlags ApplyRightToLeft(TextFormatFlags flags) {
        if (this.UseRightToLeft &&
            Thread.CurrentThread.CurrentUICulture.TextInfo.IsRightToLeft)
            flags |= TextFormatFlags.RightToLeft;

        return flags;
    }
}
}
