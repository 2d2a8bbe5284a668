/*
 * Holds the wizard's working copy of the ABC settings. Load reads them from the delay, switching,
 * ABC, prompts and connections models, the pages edit the properties, and Save writes them back.
 * Service modules are kept in three lists: a combined one, one for home and one for roaming.
 * RoamingSituationHome and RoamingSituationAbroad point serviceModules at one of the latter two,
 * so MoveModule reorders the list that Save later passes to UpdateModuleList. Load must run before
 * the module members are used, because the lists are null until then.
 */
using System.Collections.Generic;

namespace Galrotro.Gui.View.AbcHelp
{
    using Base.Contracts;
    using Data;
    using Interfaces.Model;
    using Interfaces.Common;

    internal class AbcHelpSelectedOptions : IMagicItem
    {
        readonly IDelayOptionsModel delayOptionsModel;
        private readonly ISwitchingOptionsModel switchingOptionsModel;
        private readonly IAbcModel abcModel;
        private readonly IConnectionsModel connectionsModel;
        readonly IRankModuleMoving rankModuleMoving;
        private readonly IPromptsModel promptsModel;


        /// <summary>
        /// Both per-situation lists are fresh copies made by Load, so reordering them does not
        /// touch the connections model until Save.
        /// </summary>
        private List<IL0RankModule> serviceModules4Home;
        private List<IL0RankModule> serviceModules4Abroad;
        /// <summary>
        /// After Load this is a separate copy of the combined modules. Only after a roaming
        /// situation is chosen does it share the list object that Save writes out.
        /// </summary>
        private List<IL0RankModule> serviceModules;


        internal AbcHelpSelectedOptions(IAbcModel abcModel, IDelayOptionsModel delayOptionsModel,
            ISwitchingOptionsModel switchingOptionsModel, IConnectionsModel connectionsModel,
            IRankModuleMoving rankModuleMoving, IPromptsModel promptsModel, IStatusModel statusModel)
        {
            this.abcModel = abcModel;
            this.switchingOptionsModel = switchingOptionsModel;
            this.connectionsModel = connectionsModel;
            this.rankModuleMoving = rankModuleMoving;
            this.promptsModel = promptsModel;
            this.delayOptionsModel = delayOptionsModel;
        }

        public PromptOptions Prompts { get; set; }
        public SwitchingBehaviourMode SwitchingBehaviour { get; set; }


        public bool DelayOption
        {
            // A delay of 0 means no delay, so 0 gives false and 5 gives true.
            get { return PreventWhenNew != 0; }
        }

        public int PreventWhenNew { get; set; }
        public SwitchingOptions RoamingOption { get; set; }
        public SwitchingOptions WebSessionOption { get; set; }
        public SwitchingOptions DataOption { get; set; }
        public SwitchingOptions VpnOption { get; set; }

        public IEnumerable<IL0RankModule> ServiceModules
        {
            get { return serviceModules; }
        }

        public bool HasWebSessions { get; set; }

        public bool ShowHomeZonePrompt { get; set; }


        public void RoamingSituationHome()
        {
            serviceModules = serviceModules4Home;
        }

        public void RoamingSituationAbroad()
        {
            serviceModules = serviceModules4Abroad;
        }



        public void Load()
        {
            Prompts = promptsModel.Options;
            PreventWhenNew = delayOptionsModel.PreventWhenNew;
            RoamingOption = switchingOptionsModel.RoamingMode;
            WebSessionOption = switchingOptionsModel.WebSessionsMode;
            VpnOption = switchingOptionsModel.VpnMode;
            DataOption = switchingOptionsModel.DataMode;
            SwitchingBehaviour = abcModel.SwitchingMode;

            // The connections model reads its modules from the core when it is initialised, as the priorities
            // dialog's presenter initialises it; until then its lists are null.
            connectionsModel.InitFromData();

            serviceModules = new List<IL0RankModule>();
            serviceModules.AddRange(connectionsModel.RankModules);
            // Web sessions are looked for in the combined RankModules copy, before serviceModules
            // is switched to a per-situation list.
            Check4WebSession();

            serviceModules4Home = new List<IL0RankModule>();
            serviceModules4Home.AddRange(connectionsModel.RankModules4Home);

            serviceModules4Abroad = new List<IL0RankModule>();
            serviceModules4Abroad.AddRange(connectionsModel.RankModules4Roaming);

            ShowHomeZonePrompt = promptsModel.ShowHomeZonePromptOption;
        }

        public void Save()
        {
            abcModel.SetAbcBehaviour(SwitchingBehaviour);
            delayOptionsModel.SetDelay(PreventWhenNew);
            switchingOptionsModel.SetRoamingOptions(RoamingOption);
            switchingOptionsModel.SetWebSessionsOptions(WebSessionOption);
            switchingOptionsModel.SetVpnOptions(VpnOption);
            switchingOptionsModel.SetDataOptions(DataOption);
            promptsModel.Options = Prompts;

            // Only the home and roaming lists are written, so moves made while serviceModules
            // still pointed at the combined copy are not saved.
            connectionsModel.UpdateModuleList(serviceModules4Home, RoamingSituation.Home);
            connectionsModel.UpdateModuleList(serviceModules4Abroad, RoamingSituation.Roaming);

            connectionsModel.ResetModuleList();
        }

        public bool MoveModule(PriorizationDirection direction, IL0RankModule serviceModule)
        {
            // A single module has nowhere to move, so this returns false before any index work.
            if (serviceModules.Count == 1)
            {
                // only one module to manage
                return false;
            }

            var index = serviceModules.IndexOf(serviceModule);

            // Up means a lower index. With [A, B, C], moving B up gives index 1 and newIndex 0,
            // and the list becomes [B, A, C]. Moving A up gives -1, which is refused below.
            var newIndex = direction == PriorizationDirection.Up ? index - 1 : index + 1;

            if (newIndex < 0 || newIndex >= serviceModules.Count)
            {
                // can't move it anymore
                return false;
            }

            // Because the two indices differ by one, removing and then inserting at newIndex swaps
            // the module with its neighbour.
            serviceModules.RemoveAt(index);
            serviceModules.Insert(newIndex, serviceModule);
            
            return true;
        }

        public ListPosition GetSelectedItemPosition(IL0RankModule selectedItem)
        {
            // The position is worked out on the current list, so it reflects the active roaming
            // situation and any moves made so far.
            return rankModuleMoving.PositionOf(serviceModules, selectedItem);
        }

        private void Check4WebSession()
        {
            // Reset first so that a second Load does not keep a stale true.
            HasWebSessions = false;

            foreach (var module in serviceModules)
            {
                if (module.ModuleType == RankModuleType.WEBSESSION)
                {
                    HasWebSessions = true;
                    break;
                }
            }
        }
    }
}
