/*
 * Adds to moving rank modules an event whose request carries a callback that receives the module
 * list.
 */
using System;
using Galrotro.Base.Contracts;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.Model
{
  public interface IRankModuleMoving : IMoveable<IL0RankModule>
  {
    event Action<IGetRankModulesRequest> OnGetRankModules;
  }

  public interface IGetRankModulesRequest
  {
    Action<System.Collections.Generic.IList<IL0RankModule>> Response { get; }
  }
}
