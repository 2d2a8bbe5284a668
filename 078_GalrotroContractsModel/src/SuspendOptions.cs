/*
 * Flag enum: the Suspend and Prompt bits can combine into 0x03.
 */
using System;

namespace Galrotro.Contracts.Model
{
    [Flags]
    public enum SuspendOptions
    {
        None = 0x00,
        Suspend = 0x01,
        Prompt = 0x02,
    }
}
