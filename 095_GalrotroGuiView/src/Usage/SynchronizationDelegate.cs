/*
 * A one-argument void delegate shaped like Action<T>, yet a distinct type that does not convert
 * implicitly to or from Action<T>.
 */
namespace Galrotro.Gui.View.Usage
{
  internal delegate void SynchronizationDelegate<T>(T parameter);
}
