/*
 * Builds market segment view models from the globally read market segment definitions and tracks
 * two selections: the segment in effect at set-up time and the one the user picks. With set-up
 * enabled, the constructor reads the definitions and marks the entry whose MS equals the OPCO's
 * current segment as both selections, falling back to the first entry. The UI assigns
 * SelectedMarketSegment, and IsMarketSegmentChanged compares the two selections by Index. SetData
 * then switches the profile's market segment, removes OPCO programs and stores the new name on the
 * current SIM.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;
using Galrotro.Platform;

namespace Galrotro.BusinessLogic
{
    internal class AccountAndMarketSegmentViewData : IAccountAndMarketSegmentViewData, IAccountAndMarketSegmentRequestResult
    {
        string opcoRootPartnernname;

        #region Private fields Market segment data
        readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.UICore);
        #endregion // Private fields

        #region Private members
        /// <summary>
        /// Market segment name taken from the OPCO data; each definition's MS is compared against
        /// it during set-up.
        /// </summary>
        string currentMS;
        /// <summary>
        /// Baseline for IsMarketSegmentChanged. It is assigned only during set-up and stays null if
        /// set-up is skipped or finds no definitions.
        /// </summary>
        IMarketSegmentViewModel currentSelectedMarketSegment;
        /// <summary>
        /// The user's choice, exposed through SelectedMarketSegment. It starts out as the same
        /// object as the baseline.
        /// </summary>
        IMarketSegmentViewModel selectedMarketSegment;
        /// <summary>
        /// Filled only by SetUpViewData. MarketSegmentViewModels returns this list object itself.
        /// </summary>
        readonly IList<IMarketSegmentViewModel> marketSegmentViewModels;
        #endregion // Private members

        #region IAccountAndMarketSegmentRequestResult properties & methods



        /// <summary>
        /// This property is set to true if the user clicks OK. Otherwise it is set to false.
        /// </summary>
        public bool DialogOk
        {
            get;
            set;
        }

        #endregion

        /// <summary>
        /// Without set-up the list stays empty and both selections stay null, so no change is
        /// reported unless SelectedMarketSegment is assigned. The list needs only the OPCO data, not
        /// the mobile core.
        /// </summary>
        internal AccountAndMarketSegmentViewData(IOpcoData opcoData, Galrotro.Core.Interfaces.IMobileCore mobileCore, bool setUpMarketSegments)
        {
            this.marketSegmentViewModels = new List<IMarketSegmentViewModel>();

            if (setUpMarketSegments)
            {
                SetUpViewData(opcoData);
            }
        }

        /// <summary>
        /// Reads the definitions and creates one view model per definition in list order. It
        /// records the matching entry as both selections.
        /// </summary>
        void SetUpViewData(IOpcoData opcoData)
        {
            opcoRootPartnernname = Opcos.List.GetFullPartnerName(opcoData.VF_PLMN);
            this.currentMS = opcoData.MarketSegment;

            //Market Segment setup
            MarketSegments.Read();
            this.logger.Log(TraceLevel.Info, "GetMarketSegments MS#= {0}", MarketSegments.List.Count.ToString());

            // With no definitions, both selections stay null and the fallback below never indexes
            // an empty list.
            if (MarketSegments.List.Count == 0)
            {
                return;
            }

            // Position in the list, stored as the view model's Index that change detection
            // compares. For example, the third definition gets Index 2.
            int i = 0;
            bool markedAsSelected = false;

            foreach (MarketSegmentDef msd in MarketSegments.List)
            {
                string displayName = LocalizedDisplayName(msd);
                string tooltipStr = LocalizedTooltip(msd);

                var vm = new MarketSegmentViewModel(msd.MS, msd.Account, msd.Access, i, displayName, tooltipStr);
                this.marketSegmentViewModels.Add(vm);

                this.logger.Log(TraceLevel.Verbose, msd);

                // If several definitions match currentMS, the loop keeps overwriting, so the last
                // match wins.
                if (AreEqualMarketSegments(msd.MS, this.currentMS))
                {
                    this.selectedMarketSegment = this.currentSelectedMarketSegment = vm;
                    markedAsSelected = true;
                }
               

                ++i;
            }

            // ensure some MS is selected
            if (!markedAsSelected)
            {
                // The list cannot be empty here because of the early return, so index 0 exists.
                this.selectedMarketSegment = this.currentSelectedMarketSegment = this.marketSegmentViewModels[0];
            }
        }

        /// <summary>
        /// Uses C# string equality, which is ordinal and case-sensitive. Two nulls count as equal.
        /// </summary>
        static bool AreEqualMarketSegments(string MS, string currentMS)
        {
            return MS == currentMS;
        }

        /// <summary>
        /// The default text is the resource resolved from ms.DisplayName. If the localized result
        /// is exactly "Contract" or "Prepay", it is replaced by the OPCO profile's display name for
        /// that type.
        /// </summary>
        string LocalizedDisplayName(MarketSegmentDef ms)
        {
            string localizedDisplayName = ms.Locs.ReadLocalizedText("DisplayName", Utilities.ReadResource(ms.DisplayName));
            switch (localizedDisplayName)
            {
                case "Contract":
                    localizedDisplayName = OpcoSettings.Profile.DisplayNames.Contract;
                    break;
                case "Prepay":
                    localizedDisplayName = OpcoSettings.Profile.DisplayNames.Prepay;
                    break;
            }
            return localizedDisplayName;
        }

        /// <summary>
        /// The fallback explanations apply only when the localized tooltip is null or empty. The
        /// switch tests the raw DisplayName, not the localized text.
        /// </summary>
        string LocalizedTooltip(MarketSegmentDef ms)
        {
            string localizedTooltip = ms.Locs.ReadLocalizedText("ToolTip", Utilities.ReadResource(ms.Description));
            if (String.IsNullOrEmpty(localizedTooltip))
            {
                switch (ms.DisplayName)
                {
                    case "Contract":
                        localizedTooltip = Utilities.ReadResource("%RESX:ContractExplanation");
                        break;
                    case "Prepay":
                        localizedTooltip = Utilities.ReadResource("%RESX:PrepayExplanation");
                        break;
                }
            }
            return localizedTooltip;
        }

        #region IAccountAndMarketSegmentViewData Members

        public IEnumerable<IMarketSegmentViewModel> MarketSegmentViewModels
        {
            get
            {
                return this.marketSegmentViewModels;
            }
        }

        public IMarketSegmentViewModel SelectedMarketSegment
        {
            get
            {
                return this.selectedMarketSegment;
            }
            set
            {
                this.selectedMarketSegment = value;
            }
        }

        /// <summary>
        /// Both null gives false, and exactly one null gives true. Otherwise the Index values are
        /// compared, not the references: a baseline with Index 1 and a selection with Index 3 gives
        /// true, and the same index gives false.
        /// </summary>
        public bool IsMarketSegmentChanged
        {
            get
            {
                if (this.currentSelectedMarketSegment == null && this.selectedMarketSegment == null)
                {
                    return false;
                }
                if ((this.currentSelectedMarketSegment == null && this.selectedMarketSegment != null) ||
                    (this.currentSelectedMarketSegment != null && this.selectedMarketSegment == null))
                {
                    return true;
                }

                return this.currentSelectedMarketSegment.Index != this.selectedMarketSegment.Index;
            }
        }



        #endregion

        /// <summary>
        /// This function must be declared here because of interface
        /// </summary>
        public void SetData()
        {
            // The profile change and program removal happen before the SIM is updated. If there is
            // no current SIM, those two steps still run and only the save is skipped.
            if (this.SelectedMarketSegment != null && this.IsMarketSegmentChanged)
            {
                this.logger.Log(TraceLevel.Info, "MarketSegment=" + this.selectedMarketSegment.Name);
                ProfilesData.ChangeMarketSegment(this.selectedMarketSegment.Name);
                MisaliaSettings.RemoveOpcoPrograms();
                this.SaveMarketSegment(selectedMarketSegment.Name);
            }
        }
        /// <summary>
        /// Writes the name onto the current SIM and persists the settings. Nothing happens when no
        /// SIM is current.
        /// </summary>
        public void SaveMarketSegment(string ms)
        {
            Galrotro.Data.SimCard sim = MisaliaSettings.Profile.Sims.Current;
            if (sim != null)
            {
                sim.MarketSegment = ms;
                MisaliaSettings.Save();
            }
        }
    }
}
