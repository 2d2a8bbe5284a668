using System;
using System.Collections.Generic;

namespace Galrotro.Core.Contracts
{
    /// <summary>
    /// Contract for L2ConflictManager functionality
    /// </summary>
    public interface IL2ConflictManager
    {
        /// <summary>
        /// This interface has no doc comment here. The only shown contract is that it is a
        /// read-only flag.
        /// </summary>
        bool IsAvailableInOptionModel { get; }
        /// <summary>
        /// Load state and current options from L2ConflictManager component used as an artificial conflict source
        /// </summary>
        /// <param name="areConflictsManaged">Value that defines if L2 Manager is conflict source</param>
        /// <param name="isAutomaticResolution">Value that defines if L2 Manager should log conflicts automatically</param>
        /// <param name="detectedConflicts">List of fake conflicts (used only to show results and check conflicts resolution effects)</param>
        void GetValuesToOptionModel(out bool areConflictsManaged, out bool isAutomaticResolution, IList<IL2ConflictInfo> detectedConflicts);
        /// <summary>
        /// Apply state and current options to L2ConflictManager component used as an artificial conflict source
        /// </summary>
        /// <param name="areConflictsManaged">Value that defines if L2 Manager is conflict source</param>
        /// <param name="isAutomaticResolution">Value that defines if L2 Manager should log conflicts automatically</param>
        /// <param name="detectedConflicts">List of fake conflicts (used only to show results and check conflicts resolution effects)</param>
        void SetValuesFromOptionModel(bool areConflictsManaged, bool isAutomaticResolution, IEnumerable<IL2ConflictInfo> detectedConflicts);

        /// <summary>
        /// Occurs when conflicts are found
        /// </summary>
        event Action<ConflictsFoundEventArgs> ConflictsFound;

        /// <summary>
        /// Searches fo L2Cm conflicts from specified list
        /// </summary>
        /// <param name="conflicts">List of specified conflicts</param>
        void ManageConflicts(IEnumerable<IL2ConflictInfo> conflicts);

        /// <summary>
        /// Cancels conflicts resolution
        /// </summary>
        void CancelConflictResolution(bool isFirstRun);

        /// <summary>
        /// When called resolves all conflicts found and collected in L2ConflictManager automatically.
        /// </summary>
        void ChooseAutomaticConflictResolution();

        /// <summary>
        /// Per the StopConflictResolution remarks, calling this method,
        /// ChooseAutomaticConflictResolution or ManageConflicts restarts a manager that was
        /// stopped.
        /// </summary>
        void ChooseManualConflictResolution();

        /// <summary>
        /// When called the L2ConflictManager is stopped and can be started by call
        /// ChooseAutomaticConflictResolution, ChooseManualConflictResolution,
        /// or ManageConflicts.
        /// </summary>
        void StopConflictResolution();

        /// <summary>
        /// Both values are out parameters, so every implementation must assign them on every return
        /// path, even when resolution is stopped.
        /// </summary>
        void GetCurrentConflictResolution(out bool isStopped, out bool isAutomatic);

        void GuiIsFinished();
    }

    /// <summary>
    /// Contains information about conflict occurence.
    /// </summary>
    public class ConflictsFoundEventArgs : EventArgs
    {
        /// <summary>
        /// Gets list of conflicts found (e.g. active application list).
        /// </summary>
        public IEnumerable<IL2ConflictInfo> FoundConflicts { get; private set; }
        
        /// <summary>
        /// Gets the value that determines if conflicts found are generaly caused by occupied resource.
        /// </summary>
        /// <remarks>
        /// Resource occupied returns true where common connection type to be setup 
        /// does not sinchronize to found conflicts, in this case only common text program 
        /// information can be displayed. Other eg. asyncPort set occupied returns true where 
        /// we know of quality of owners, and we can inform user about apps names causing it.
        /// </remarks>

        public bool GeneralResolution { get; private set; }

        /// <summary>
        /// foundConflicts may be a lazy sequence. Every handler that enumerates FoundConflicts runs
        /// it again.
        /// </summary>
        public ConflictsFoundEventArgs(IEnumerable<IL2ConflictInfo> foundConflicts, bool generalResolution)
        {
            // The sequence is stored as passed, with no copy or null check. Later changes to the
            // source list show through, and a null stays null.
            FoundConflicts = foundConflicts;
            GeneralResolution = generalResolution;
        }
    }
}
