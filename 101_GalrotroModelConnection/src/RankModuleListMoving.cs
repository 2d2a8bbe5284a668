/*
 * Moves ranked modules up or down in a list this class does not hold, and reports where a module
 * sits in that list. Move and PositionOf each raise OnGetRankModules with a request that carries a
 * callback, and that callback works on the list it is given in place. Wcdma and ThreeGPreferred
 * entries bound the range used for First and Last. A successful move is logged and raises Moved
 * with the new index.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Galrotro.Base.Contracts;
using Galrotro.Data;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.LogEngine;

namespace Galrotro.Model.Connection
{
    public sealed class RankModuleListMoving : IRankModuleMoving
    {
        private static readonly Logger Logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Gui);

        public event System.Action<IGetRankModulesRequest> OnGetRankModules;
        public event System.Action<PriorizationChangedEventArgs<IL0RankModule>> Moved;

        public void Move(PriorizationDirection direction, IL0RankModule item)
        {
            IGetRankModulesRequest request = new GetRankModulesRequest(rankModules => InternalProcessMoveRankModule(item, rankModules, direction));
            OnGetRankModules(request);
        }

        public ListPosition PositionOf(IL0RankModule item)
        {
            // PositionOf returns whatever the callback assigned, so it stays 0 unless the callback
            // has run by the time OnGetRankModules returns.
            ListPosition position = 0;

            IGetRankModulesRequest request = new GetRankModulesRequest(rankModules => position = PositionOf(rankModules, item));
            OnGetRankModules(request);

            return position;
        }

        public ListPosition PositionOf(IList<IL0RankModule> items, IL0RankModule item)
        {
            if (item == null || item.ModuleType == RankModuleType.Wcdma || item.ModuleType == RankModuleType.ThreeGPreferred)
            {
                return ListPosition.Other;
            }

            var wcdmaIndex = PositionOf(items, RankModuleType.Wcdma);
            var threeGPreferredIndex = PositionOf(items, RankModuleType.ThreeGPreferred);

            // The range starts at 1 when a Wcdma entry exists and ends just before ThreeGPreferred
            // when that exists. For example, in [Wcdma, A, B, ThreeGPreferred] first is 1 and last
            // is 2, so A is First and B is Last; in [A] alone, A is both First and Last.
            var first = wcdmaIndex == -1 ? 0 : 1;
            var last = threeGPreferredIndex == -1 ? items.Count - 1 : threeGPreferredIndex - 1;

            ListPosition position = 0;
            // An absent item gets -1. In an empty list last is also -1, so such an item is
            // reported as Last.
            var itemIndex = items.IndexOf(item);

            if (itemIndex == first)
            {
                position |= ListPosition.First;
            }

            if (itemIndex == last)
            {
                position |= ListPosition.Last;
            }

            return position;
        }

        /// <summary>
        /// Returns the index of the first entry with the given module type, or -1 if there is none.
        /// </summary>
        private int PositionOf(IList<IL0RankModule> items, RankModuleType bearer)
        {
            foreach (var item in items)
            {
                if (item.ModuleType == bearer)
                {
                    return items.IndexOf(item);
                }
            }

            return -1;
        }

        private void InternalProcessMoveRankModule(IL0RankModule item, IList<IL0RankModule> rankModules, PriorizationDirection direction)
        {
            if (item == null)
            {
                return;
            }
            // Wcdma and ThreeGPreferred are pinned entries and never move.
            if (item.ModuleType == RankModuleType.Wcdma || item.ModuleType == RankModuleType.ThreeGPreferred)
            {
                return;
            }
            if (rankModules.Count < 2)
            {
                return;
            }

            var index = rankModules.IndexOf(item);
            if (index < 0)
            {
                return;
            }
            // For example, index 2 moving Up gives 1; an item at the end moving Down would fall
            // out of range and is left where it is.
            int newIndex = direction == PriorizationDirection.Up ? index - 1 : index + 1;
            if (newIndex < 0 || newIndex >= rankModules.Count)
            {
                return;
            }

            // Because the two indices differ by one, removing and then inserting at newIndex swaps
            // the item with its neighbour.
            rankModules.RemoveAt(index);
            rankModules.Insert(newIndex, item);

            Logger.Log(TraceLevel.Info, "Moved {0} {1}", item.ModuleType, direction);
            InvokeMoved(new PriorizationChangedEventArgs<IL0RankModule>(direction, item, newIndex));
        }

        private void InvokeMoved(PriorizationChangedEventArgs<IL0RankModule> args)
        {
            var handler = Moved;
            if (handler != null)
            {
                handler(args);
            }
        }
    }
}
