namespace Galrotro.Gui.Interfaces.Common
{
    /// <summary>
    /// Enum for the CheckWlaneProfile methods
    /// </summary>
    public enum CheckWlanProfileType
    {
        /// <summary>
        /// Each value selects which check the profile check arguments request.
        /// </summary>
        IsAutomaticModeAllowed,
        IsCorrectConnectionType,
        IsCorrectAuthenticationType,
        IsNetworkKeyOrPassPhraseAllowed,
        IsCorrectCombination
    }
}
