using System;

using Galrotro.View.Shared;

namespace Galrotro.View.Shared
{
    /// <summary>
    /// Allow a single indicator text to be set per each item in a UIElement, for editable lists
    /// in configuration. Together IndicatorMode will normally be used so that (for example):
    /// - If an item is checked (Active) it should display an indicator on the left "Select" or "Replace"
    ///      In this case the IndicatorMode == ShowAlways
    /// - If an item is unchecked:
    ///     - The Indicator field should be filled with "Replace" so that when a user checks the box it will appear
    ///     - Change the IndicatorMode to ShowNever to deactivate the indicator
    /// - If an item is being grouped and is currently active:
    ///     - The Indicator field should be filled with "Select" so that it reflects the option the user it choosing
    ///     - The Indicator mode should be ShowIfGrouped   
    /// </summary>
    public interface IOrderedListItem
    {
        /// <summary>
        /// The indicator to show, should be put into a small field on the left
        /// </summary>
        string Indicator { get; set; }

        /// <summary>
        /// Controls if indicator is shown or not
        /// </summary>
        IndicatorMode IndicatorMode { get; set; }

        /// <summary>
        /// For when the item is a memebr of an ordered list
        /// </summary>
        event EventHandler CheckedChanged;

        /// <summary>
        /// For when the item has a moveup or movedown button
        /// Notify the parent that its button was clicked
        /// </summary>
        event EventHandler ButtonClick;
    }
}
