using System;

namespace Galrotro.Gui.Interfaces.Adapter
{
    /// <summary>
    /// RestartQualalia asks for the application to restart.
    /// </summary>
    public interface IUserDialogsAdapter
    {
        event Action RestartQualalia;
    }
}
