/*
 * Ties the location ribbon group and its Home and Abroad state tools to two models. The group is
 * shown only while the Abc model reports full mode, which is checked at construction and on every
 * AbcModeChanged. On each RoamingChanged both tools get an option that is true for the active
 * roaming situation and false for the other. The constructor sets only the group's visibility; the
 * tool states are first set by a roaming change.
 */
using System;
using System.Collections.Generic;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.View;

namespace Galrotro.View.Connection
{
    internal sealed class LocationGroupPresenter
    {
        /// <summary>
        /// Maps each roaming situation to its tool so that UpdateToolState can look a tool up by
        /// situation; it holds exactly Home and Abroad.
        /// </summary>
        private readonly IDictionary<RoamingSituation, IStateTool> toolsList;
        private readonly IConnectionPriorisationModel connectionPriorisationModel;
        private readonly IAbcModel abcModel;
        private readonly IGroup locationGroup;

        public LocationGroupPresenter(
            IConnectionPriorisationModel connectionPriorisationModel,
            IAbcModel abcModel, 
            IGroup locationGroup,
            IStateTool homeTool, 
            IStateTool abroadTool)
        {
            // All five arguments are checked before any field is set or any event subscribed, so a
            // null argument leaves no handler attached.
            if (connectionPriorisationModel == null)
            {
                throw new ArgumentNullException("connectionPriorisationModel");
            }

            if (abcModel == null)
            {
                throw new ArgumentNullException("abcModel");
            }

            if (locationGroup == null)
            {
                throw new ArgumentNullException("locationGroup");
            }

            if (homeTool == null)
            {
                throw new ArgumentNullException("homeTool");
            }

            if (abroadTool == null)
            {
                throw new ArgumentNullException("abroadTool");
            }
            
            this.toolsList = new Dictionary<RoamingSituation, IStateTool>
            {
                { RoamingSituation.Home,        homeTool  },
                { RoamingSituation.Abroad,      abroadTool }
            };

            this.connectionPriorisationModel = connectionPriorisationModel;
            this.abcModel = abcModel;
            this.locationGroup = locationGroup;

            this.abcModel.AbcModeChanged += () => UpdateGroup();
            this.connectionPriorisationModel.RoamingChanged += () => UpdateTools();

            UpdateGroup();
        }
        
        private void UpdateGroup()
        {
            locationGroup.Visible = abcModel.IsAbcFullMode;
        }

        private void UpdateTools()
        {
            this.UpdateToolState(RoamingSituation.Home);
            this.UpdateToolState(RoamingSituation.Abroad);
        }
        
        /// <summary>
        /// Example: with ActiveRoamingSituation Abroad, Home receives Option(Home, false) and
        /// Abroad receives Option(Abroad, true).
        /// </summary>
        private void UpdateToolState(RoamingSituation listType)
        {
            this.toolsList[listType].SetOption(new Option<RoamingSituation>(listType, this.connectionPriorisationModel.ActiveRoamingSituation == listType));
        }
    }
}
