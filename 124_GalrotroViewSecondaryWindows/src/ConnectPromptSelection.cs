/*
 * Enumerates connect-prompt outcomes with fixed numbers; a second group starts at 100.
 */
namespace Galrotro.View.SecondaryWindows
{
    public enum ConnectPromptSelection
    {
        Connect = 0,
        ViewAllOptions = 1,
        Cancel = 2,
        Automatic = 3,

        // Names the application host uses
        SwitchOn_Suspend = 100,
        SwitchOn_KeepOld = 101,
        DeviceGone = 102,
    }
}
