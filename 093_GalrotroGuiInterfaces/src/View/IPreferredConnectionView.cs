namespace Galrotro.Gui.Interfaces.View
{
    /// <summary>
    /// The preferred connection panel of the standard window: the connection shown, with its
    /// state, time, volume and signal.
    /// </summary>
    public interface IPreferredConnectionView : IConnectionViewBase, IUserControl
    {
    }
}
