namespace Galrotro.Contracts.Model
{
    // Options of switching control between standard and extended view
    public enum SwitchingOptions
    {
        // user can switch
        Allow,
        // user needs to confirm switching
        Prompt,
        // switching isn't allowed
        NotAllow,
        // no switching button displayed
        Invisible
    }
}
