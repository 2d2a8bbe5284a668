/*
 * Shared types for an extended message box: a content interface, a flags enum of buttons, a
 * timeout outcome enum, and string names for each result including Timeout.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Galrotro.LogEngine;
using Galrotro.Gui;

namespace Galrotro.CommonDialogs
{
    internal interface IMessageChunk
    {
        string Content { get; }
    }

    [Flags]
    public enum MessageBoxExButtons
    {
        /// <summary>
        /// Ok is zero, so it cannot be tested as a flag; the others combine, e.g. Yes|No is 0x006.
        /// </summary>
        Ok = 0x000,
        Cancel = 0x001,
        Yes = 0x002,
        No = 0x004,
        Abort = 0x008,
        Retry = 0x010,
        Ignore = 0x020
    }

    public enum TimeoutResult
    {
        Default,
        Cancel,
        Timeout
    }

    public struct MessageBoxExResult
    {
        public const string Ok = "Ok";
        public const string Cancel = "Cancel";
        public const string Yes = "Yes";
        public const string No = "No";
        public const string Abort = "Abort";
        public const string Retry = "Retry";
        public const string Ignore = "Ignore";
        public const string Timeout = "Timeout";
    }
}
