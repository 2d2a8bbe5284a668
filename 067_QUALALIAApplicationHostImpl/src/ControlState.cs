namespace QUALALIA.ApplicationHost.Impl
{
    /// <summary>
    /// Indexes of the main window's functions that the host switches to (IGuiAdapter.DoSetControlTo):
    /// the first function shows the connection.
    /// </summary>
    internal static class ControlState
    {
        internal const int Connecting = 0;
    }
}
