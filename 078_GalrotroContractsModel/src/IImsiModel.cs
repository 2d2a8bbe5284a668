/*
 * Exposes IMSI switch options and tool visibility, raises ImsiUpdated, and applies options through
 * SetImsiOptions.
 */
namespace Galrotro.Contracts.Model
{
  public interface IImsiModel
  {
    Galrotro.Contracts.Model.ImsiSwitchOptions ImsiOptions { get; }

    bool ImsiSwitchToolVisible { get; }
    bool IsI13yRoaming { get; }

    event Galrotro.Base.Contracts.MisaliaAction ImsiUpdated;

    void SetImsiOptions();
  }
}
