/*
 * Flag enum whose bits can combine; assigned values start at 0x10, leaving the low four bits
 * unassigned.
 */
using System;

namespace Galrotro.Contracts.Model
{
    [Flags]
    public enum PromptOptions
    {
        None = 0x00,
        OutsideHomezone = 0x10,
        Roaming = 0x20,
        ShowLandingPageAfterConnect = 0x40,
        ShowLandingPageAfterConnectVisible = 0x80
    }
}
