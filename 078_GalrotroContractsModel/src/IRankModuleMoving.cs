using System;
using Galrotro.Base.Contracts;
using Galrotro.Contracts.Common;

namespace Galrotro.Contracts.Model
{
    /// <summary>
    /// This model allows to move IL0RankModules from one ConnectionMgr to another by substituting the module in the ranked modules list only.
    /// The interchange of the module itself must be done in global access, because the module is also listed in other lists.
    /// </summary>
    public interface IRankModuleMoving : IMoveable<IL0RankModule>
    {
        /// <summary>
        /// Raised to fetch the ranked module list in which the module is substituted.
        /// </summary>
        event Action<IGetRankModulesRequest> OnGetRankModules;
    }
}
