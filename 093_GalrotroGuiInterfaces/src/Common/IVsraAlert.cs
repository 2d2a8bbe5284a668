/*
 * Describes a read-only alert with a title, message and creation date.
 */
using System;

namespace Galrotro.Gui.Interfaces.Common
{
    public interface IVsraAlert
    {
        string Title { get; }
        string Message { get; }
        DateTime CreationDate { get; }
    }
}
