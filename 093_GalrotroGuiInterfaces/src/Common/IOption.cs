namespace Galrotro.Gui.Interfaces.Common
{
    /// <summary>
    /// The interface on which a concrete option data container is based.
    /// </summary>
    public interface IOption
    {
        /// <summary>
        /// Display name for the corresponding <see cref="IOption.Value"/>.
        /// </summary>
        string DisplayName { get; }

        /// <summary>
        /// The option's value. A given value could be a boolean or an enum
        /// or any other type. Concrete option implementations could use
        /// type safe generics or overrides to ensure a valid state.
        /// </summary>
        object Value { get; }

        /// <summary>
        /// Boolean flag to indicate whether a given option has been selected or not.
        /// This flag is used to indicate the current state within a OptionPresenter,
        /// a combined representation of checkboxes and listboxes and a composition
        /// of checkbox and listboxes.
        /// </summary>
        bool Selected { get; set; }
    }
}
