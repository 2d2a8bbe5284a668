namespace Galrotro.Gui.Interfaces.View
{
  /// <summary>
  /// The standby/hibernate options page: true keeps the connection in standby, false lets it close.
  /// </summary>
  public interface IStandbyOrHibernateView : IView
  {
    bool Standby { get; set; }
  }
}
