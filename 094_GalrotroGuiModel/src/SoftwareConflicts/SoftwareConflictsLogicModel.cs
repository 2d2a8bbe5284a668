/*
 * Reacts to two core events about software conflicts by posting a decision step through the
 * synchronization model. That step shows dialogs through the secondary windows model and writes
 * the user's choice back to the conflict handler. One flag, guarded by a lock, lets only one
 * decision run at a time, and a request that arrives during a decision is dropped rather than
 * queued. The management-mode decision can move back and forth between the choose-option dialog
 * and the manage-conflicts dialog, while the resolution decision shows the manage-conflicts dialog
 * once. A confirmed choice is rebuilt as ConflictInfo entries that carry a deactivated flag for
 * each index.
 */
namespace Galrotro.Gui.Model.SoftwareConflicts
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Threading;
    using System.Windows.Forms;
    using Galrotro.Core.Contracts;
    using Galrotro.Gui.Interfaces.Common;
    using Galrotro.Gui.Interfaces.Model;
    using Galrotro.LogEngine;

    internal class SoftwareConflictsLogicModel
    {
        /// <summary>
        /// Records the user's decisions and any exception thrown while a decision runs.
        /// </summary>
        private readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.L3SoftwareConflicts);

        /// <summary>
        /// The reference do the <see cref="ISecondaryWindowsModel"/>.
        /// </summary>
        private readonly ISecondaryWindowsModel secondaryWindows;

        /// <summary>
        /// The reference do the <see cref="IUserDialogsModel"/>.
        /// </summary>
        private readonly IUserDialogsModel userDialogs;

        /// <summary>
        /// The reference do the <see cref="ISynchronizationLogicModel"/>.
        /// </summary>
        private readonly ISynchronizationLogicModel synchronization;

        /// <summary>
        /// The link to the core layer gui separation
        /// </summary>
        private readonly IL2CoreGuiSeparation coreGuiSeparation;

        /// <summary>
        /// The link to the software conflict provider
        /// </summary>
        private readonly IL2ConflictHandling conflictHandling;

        /// <summary>
        /// Determines whether a decision about conflicts is ongoing.
        /// </summary>
        private bool decisionOngoing;

        /// <summary>
        /// Synchronization object for <see cref="decisionOngoing"/> instance field.
        /// </summary>
        private readonly object decisionOngoingLock;
        
        /// <summary>
        /// Invoked when the core delegates to the GUI layer
        /// the decision how to deal with software conflicts.
        /// </summary>
        private void OnDecideConflictManagementMode()
        {
            // The decision is wrapped in a callback and handed to the synchronization model, so
            // the dialogs are not shown directly inside the core event handler.
            SendOrPostCallback onDecideConflictManagementModeCallback = (param) =>
                {
                    var lockTaken = false;
                    try
                    {
                        // Monitor.Enter with lockTaken lets the finally block release the lock
                        // only if it was actually acquired.
                        Monitor.Enter(this.decisionOngoingLock, ref lockTaken);
                        if (this.decisionOngoing)
                        {
                            // A decision started by either event is already running, so this
                            // request is dropped, not queued or retried.
                            return;
                        }

                        // The flag is set while the lock is still held, so two callbacks cannot
                        // both pass the check above.
                        this.decisionOngoing = true;
                    }
                    finally
                    {
                        if (lockTaken)
                        {
                            Monitor.Exit(this.decisionOngoingLock);
                        }
                    }

                    try
                    {
                        // Any exception is logged and swallowed, so the flag below is still
                        // cleared. Without that, every later conflict event would be ignored.
                        this.DecideAboutConflictManagementMode();
                    }
                    catch (Exception ex)
                    {
                        this.logger.Log(TraceLevel.Error, ex);
                    }

                    lockTaken = false;
                    try
                    {
                        Monitor.Enter(this.decisionOngoingLock, ref lockTaken);
                        // Clearing the flag lets the next event start a new decision.
                        this.decisionOngoing = false;
                    }
                    finally
                    {
                        if (lockTaken)
                        {
                            Monitor.Exit(this.decisionOngoingLock);
                        }
                    }
                };

            this.synchronization.Post(onDecideConflictManagementModeCallback);
        }
        
        /// <summary>
        /// Invoked when the core delegates to the GUI layer
        /// the decision how to deal with software conflicts.
        /// </summary>
        private void OnDecideConflictResolution()
        {
            // Uses the same guard and the same flag as the management-mode callback, so a
            // resolution prompt and a mode prompt never run at the same time.
            SendOrPostCallback onDecideConflictResolutionCallback = (param) =>
                {
                    var lockTaken = false;
                    try
                    {
                        Monitor.Enter(this.decisionOngoingLock, ref lockTaken);
                        if (this.decisionOngoing)
                        {
                            return;
                        }

                        this.decisionOngoing = true;
                    }
                    finally
                    {
                        if (lockTaken)
                        {
                            Monitor.Exit(this.decisionOngoingLock);
                        }
                    }

                    try
                    {
                        this.DecideAboutConflictResolution();
                    }
                    catch (Exception ex)
                    {
                        this.logger.Log(TraceLevel.Error, ex);
                    }

                    lockTaken = false;
                    try
                    {
                        Monitor.Enter(this.decisionOngoingLock, ref lockTaken);
                        this.decisionOngoing = false;
                    }
                    finally
                    {
                        if (lockTaken)
                        {
                            Monitor.Exit(this.decisionOngoingLock);
                        }
                    }
                };

            this.synchronization.Post(onDecideConflictResolutionCallback);
        }

        /// <summary>
        /// Starts with the choose-option dialog. Choosing Manual switches to the manage-conflicts
        /// dialog, and Abort there returns to the choose-option dialog. The loop ends once a mode
        /// is set, the decision is postponed or any other dialog result comes back.
        /// </summary>
        private void DecideAboutConflictManagementMode()
        {
            var conflicts = new List<IL2Conflict>();
            var firstConflictDetection = true;

            while (true)
            {
                DialogResult dialogResult;
                if (firstConflictDetection)
                {
                    var chooseConflictManagementOptionArguments = new ChooseConflictManagementOptionArguments(
                        this.userDialogs.MainForm,
                        this.coreGuiSeparation.OpcoProfileDisplayApplicationName);
                    this.secondaryWindows.DisplayChooseConflictManagementOption(chooseConflictManagementOptionArguments);

                    // The flags are checked in the order Auto, Manual, Ignore, so if more than one
                    // were true, Auto would win.
                    var deactivateConflicts = chooseConflictManagementOptionArguments.Result.Auto;
                    var notifyAfterEveryRepeat = chooseConflictManagementOptionArguments.Result.Manual;
                    var ignoreAllConflicts = chooseConflictManagementOptionArguments.Result.Ignore;
                    dialogResult = chooseConflictManagementOptionArguments.Result.DialogResult;

                    switch (dialogResult)
                    {
                        case DialogResult.Cancel:
                            this.logger.Log(TraceLevel.Info, "User has postponed conflict mode decision");
                            this.conflictHandling.PostponeConflictModeDecision();
                            break;

                        // If OK comes back with none of the three flags set, no mode is assigned
                        // and the method returns.
                        case DialogResult.OK:
                        {
                            if (deactivateConflicts)
                            {
                                this.logger.Log(TraceLevel.Info, "User has decided to deactivate all conflicts");
                                this.conflictHandling.ManagementMode = L2ConflictManagementMode.Deactivate;
                            }
                            else if (notifyAfterEveryRepeat)
                            {
                                // Manual sets no mode yet. The next pass shows the
                                // manage-conflicts dialog, which sets Notify.
                                firstConflictDetection = false; // try it again
                                continue;
                            }
                            else if (ignoreAllConflicts)
                            {
                                this.logger.Log(TraceLevel.Info, "User has decided to ignore all conflicts");
                                this.conflictHandling.ManagementMode = L2ConflictManagementMode.Ignore;
                            }
                        }

                        break;
                    }

                    // Every result of the choose-option dialog ends the method here, except OK
                    // with Manual, including results other than OK and Cancel.
                    return;
                }

                // The conflicts collected here are shown by the dialog, and the indexes it returns
                // refer to positions in this list.
                this.conflictHandling.GetConflicts(true, conflicts);
                // If there are no conflicts to show, Notify is set at once and no dialog appears.
                if (conflicts.Count < 1)
                {
                    this.logger.Log(TraceLevel.Info, "User has decided to be notified about all conflicts");
                    this.conflictHandling.ManagementMode = L2ConflictManagementMode.Notify;
                    return;
                }

                var manageConflictsArguments = new ManageConflictsArguments(
                    this.userDialogs.MainForm,
                    this.coreGuiSeparation.OpcoProfileDisplayApplicationName,
                    conflicts,
                    true);
                this.secondaryWindows.DisplayManageConflicts(manageConflictsArguments);

                var deactivatedConflictIndexList = manageConflictsArguments.Result.DeactivatedConflictIndexList;
                dialogResult = manageConflictsArguments.Result.DialogResult;

                switch (dialogResult)
                {
                    // OK first sets Notify and then resolves the listed conflicts.
                    case DialogResult.OK:
                        this.logger.Log(TraceLevel.Info, "User has decided to be notified about all conflicts");
                        this.conflictHandling.ManagementMode = L2ConflictManagementMode.Notify;

                        this.logger.Log(TraceLevel.Info, "User has decided conflict resolution");
                        var count = conflicts.Count;
                        var allConflicts = new List<IL2Conflict>(count);
                        // Each conflict is copied with its Id and Name and marked deactivated when
                        // its index is in the returned list. For example, with three conflicts and
                        // indexes {0, 2}, the first and third are deactivated and the second is
                        // not.
                        for (var i = 0; i < count; i++)
                        {
                            var deactivated = deactivatedConflictIndexList.Contains(i);
                            var conflict = new ConflictInfo(conflicts[i].Id, conflicts[i].Name, deactivated);
                            allConflicts.Add(conflict);
                        }

                        this.conflictHandling.ResolveConflicts(true, allConflicts);

                        return;
                    case DialogResult.Cancel:
                        this.logger.Log(TraceLevel.Info, "User has postponed conflict mode decision");
                        this.conflictHandling.PostponeConflictModeDecision();
                        return;
                    // Abort makes the next pass show the choose-option dialog again.
                    case DialogResult.Abort:
                        firstConflictDetection = true; // try it again
                        break;
                    // Any other result returns and leaves the mode unchanged.
                    default:
                        return;
                }
            }
        }

        /// <summary>
        /// Shows the manage-conflicts dialog once, with firstConflictDetection set to false, and
        /// returns without a dialog if there are no conflicts.
        /// </summary>
        private void DecideAboutConflictResolution()
        {
	        var conflicts = new List<IL2Conflict>();
	        this.conflictHandling.GetConflicts(true, conflicts);

            if (conflicts.Count < 1)
            {
                return;
            }

	        var manageConflictsArguments = new ManageConflictsArguments(
		        this.userDialogs.MainForm,
		        this.coreGuiSeparation.OpcoProfileDisplayApplicationName,
		        conflicts,
		        false);
            this.secondaryWindows.DisplayManageConflicts(manageConflictsArguments);

		    var deactivatedConflictIndexList = manageConflictsArguments.Result.DeactivatedConflictIndexList;
	        var dialogResult = manageConflictsArguments.Result.DialogResult;

	        // Only OK and Cancel act here; any other result leaves the conflicts as they are.
	        switch (dialogResult)
	        {
		        case DialogResult.OK:
		        {
			        this.logger.Log(TraceLevel.Info, "User has decided conflict resolution");
			        var count = conflicts.Count;
			        var allConflicts = new List<IL2Conflict>(count);
			        for (var i = 0; i < count; i++)
			        {
				        var deactivated = deactivatedConflictIndexList.Contains(i);
				        var conflict = new ConflictInfo(conflicts[i].Id, conflicts[i].Name, deactivated);
				        allConflicts.Add(conflict);
			        }

			        this.conflictHandling.ResolveConflicts(true, allConflicts);
		        }

		        break;
		        case DialogResult.Cancel:
			        this.logger.Log(TraceLevel.Info, "User has postponed conflict resolution");
			        // Unlike the mode decision, postponing here passes the current conflict list
			        // to the handler.
			        this.conflictHandling.PostponeConflictResolution(conflicts);
			        break;
	        }
        }

        /// <summary>
        /// Both core events are subscribed here, so creating the model is what connects it to the
        /// conflict handler. The separation and the conflict handler are fetched once and kept for
        /// the object's lifetime.
        /// </summary>
        internal SoftwareConflictsLogicModel(
            ISecondaryWindowsModel secondaryWindows,
            ICommonDialogsModel commonDialogs,
            IUserDialogsModel userDialogs,
            ISynchronizationLogicModel synchronization,
            ICoreInstanceProvider coreInstanceProvider)
        {
            this.secondaryWindows = secondaryWindows;
            this.userDialogs = userDialogs;
            this.synchronization = synchronization;

            this.coreGuiSeparation = coreInstanceProvider.GetInstanceOf<IL2CoreGuiSeparation>();
            this.conflictHandling = coreInstanceProvider.GetInstanceOf<IL2ConflictHandling>();
            this.conflictHandling.DecideConflictManagementMode += this.OnDecideConflictManagementMode;
            this.conflictHandling.DecideConflictResolution += this.OnDecideConflictResolution;

            this.decisionOngoing = false;
            this.decisionOngoingLock = new object();
        }
    }
}
