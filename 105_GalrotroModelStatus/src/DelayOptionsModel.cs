/*
 * Reads and writes the user-profile switching delay kept by the core GUI separation object, and
 * builds the list of choices a view offers for it.
 */
namespace Galrotro.Model.Status
{
    using System.Collections.Generic;
    using System.Diagnostics;

    using Galrotro.Core.Contracts;
    using Galrotro.Gui.Interfaces.Common;
    using Galrotro.Gui.Interfaces.Model;
    using Galrotro.LogEngine;

    class DelayOptionsModel : IDelayOptionsModel
    {
        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.GalrotroSoftware);
        private readonly IL2CoreGuiSeparation coreGuiSeparation;

        public DelayOptionsModel(ICoreInstanceProvider coreInstanceProvider)
        {
            this.coreGuiSeparation = coreInstanceProvider.GetInstanceOf<IL2CoreGuiSeparation>();
        }

        public int PreventWhenNew
        {
            get
            {
                return this.coreGuiSeparation.UserProfileSwitchingPreventWhenNew;
            }
        }

        public void SetDelay(int number)
        {
            // The new value is logged at Verbose level before it is written to the core.
            logger.Log(TraceLevel.Verbose, "Delay: {0}", number.ToString());
            this.coreGuiSeparation.UserProfileSwitchingPreventWhenNew = number;
        }

        /// <summary>
        /// Builds entries 0 to 9, and the third Option argument is true only for the entry equal to
        /// preventWhenNew. A value of 10 or more adds an eleventh entry of its own, also marked
        /// true. For example, 3 yields ten entries with "3" marked, 15 yields eleven entries with
        /// "15" marked, and a negative value yields ten entries with none marked.
        /// </summary>
        public IEnumerable<IOption> CreateDelayOptionsList(int preventWhenNew)
        {
            // A capacity of 11 covers the ten fixed entries plus the optional extra one.
            var optionsList = new List<IOption>(11);

            for (var i = 0; i < 10; i++)
            {
                optionsList.Add(new Option<int>(this.GetDelayString(i), i, preventWhenNew == i, false));
            }

            if (preventWhenNew >= 10)
            {
                optionsList.Add(new Option<int>(this.GetDelayString(preventWhenNew), preventWhenNew, true, false));
            }

            return optionsList;
        }

        private string GetDelayString(int delay)
        {
            return delay.ToString();
        }
    }
}
