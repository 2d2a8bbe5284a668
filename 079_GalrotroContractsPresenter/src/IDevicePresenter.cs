namespace Galrotro.Contracts.Presenter
{
    /// <summary>
    /// Takes no argument, so the implementer decides which device is removed.
    /// </summary>
    public interface IDevicePresenter
    {
        void RemoveDevice();
    }
}
