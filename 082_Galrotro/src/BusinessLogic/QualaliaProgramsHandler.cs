/*
 * Exposes the profile's user-button entries as program objects and edits that shared list.
 * GetShortcuts selects entries from MisaliaSettings.Profile.UserButtons through
 * FilterQualaliaProgram and wraps each one in a new Program. The two lookup methods are built on
 * GetShortcuts. The editing methods cast IProgram to Program and write through its wrapped
 * QualaliaProgram into the same profile list, so they expect Program instances. One instance is
 * shared through GetObject, and its two events let callers ask for a program start or a list
 * refresh.
 */
namespace Galrotro.BusinessLogic
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;

    using Core.Contracts;
    using DataAccessor;
    using LogEngine;
    using Platform;
    using Resources;

    using Galrotro.Base.Contracts;

    /// <summary>
    /// Manages the programs shown as shortcuts in the user profile.
    /// 
    /// This class is implemented as Singleton. A reference can be retrieved with
    /// <see cref="GetObject(IL2CoreLogic)"/>.
    /// </summary>
    internal sealed class QualaliaProgramsHandler : IQualaliaProgramsHandler
    {
        private readonly Logger logger;

        event Action updateProgramList;

        event Action<IProgram> startProgram;

        /// <summary>
        /// Prepares a new instance.
        /// </summary>
        /// <param name="coreLogic">The core logic.</param>
        /// <exception cref="System.ArgumentNullException">coreLogic</exception>
        private QualaliaProgramsHandler(IL2CoreLogic coreLogic)
        {
            // The argument is only checked for null here, so a null on the first GetObject call
            // throws and leaves no instance created.
            if (coreLogic == null)
            {
                throw new ArgumentNullException("coreLogic");
            }
             logger = LoggerProvider.GetKnownLogger(KnownLoggerType.BusinessLogic);
        }

        /// <summary>
        /// The lock ensures only one instance is created across threads. After the first successful
        /// call, the coreLogic passed by later callers is ignored.
        /// </summary>
        public static QualaliaProgramsHandler GetObject(IL2CoreLogic coreLogic)
        {
            lock (singletonLock)
            {
                if (singleton == null)
                {
                    singleton = new QualaliaProgramsHandler(coreLogic);
                }

                return singleton;
            }
        }

        /// <summary>
        /// Triggered when the program list has to be updated.
        /// </summary>
        public event Action UpdateProgramList
        {
            add { updateProgramList += value; }
            remove { updateProgramList -= value; }
        }

        public event Action<IProgram> StartProgram
        {
            add { startProgram += value; }
            remove { startProgram -= value; }
        }

        public void InvokeStartProgram(IProgram program)
        {
            // Copying the delegate to a local first means a subscriber removed between the null
            // check and the call cannot cause a null invocation.
            var handler = startProgram;
            if (handler != null) handler(program);
        }

        public void InvokeUpdateProgramList()
        {
            var handler = updateProgramList;
            if (handler != null) handler();
        }

        /// <summary>
        /// Every call builds fresh Program wrappers around the profile entries, so callers never
        /// share wrapper objects between calls.
        /// </summary>
        public IList<IProgram> GetShortcuts(L0Destination destination, params L0ApplicationType[] requestedTypes)
        {
            logger.Log(System.Diagnostics.TraceLevel.Verbose, "GetShortcuts " + destination + " from " + Galrotro.Common.StackHandler.GetCaller());
            var sourcePrograms = MisaliaSettings.Profile.UserButtons.SelectPrograms(
                 FilterQualaliaProgram, destination, requestedTypes);
            var results = new List<IProgram>(sourcePrograms.Count);
            Image defaultImage;

            foreach (var sourceProgram in sourcePrograms)
            {
                var converted = new Program(sourceProgram);

                if (sourceProgram.ProgramType == L0ApplicationType.SMSApplication)
                {                    
                    // The SMS image from GuiElements replaces the constructor's built-in SMS image
                    // only when it is non-null.
                    defaultImage = GuiElements.SmsImage;

                    if (defaultImage != null)
                    {
                        converted.Image = defaultImage;
                    }
                }
                else if (sourceProgram.ProgramType == L0ApplicationType.VPNApplication)
                {
                    // These writes go into the profile entry itself. Because the wrapper reads
                    // Path and Arguments through that same entry, it shows the VPN settings too.
                    sourceProgram.Param = MisaliaSettings.Profile.VPN.VpnParam;
                    sourceProgram.Path = MisaliaSettings.Profile.VPN.Location;
                }
                logger.Log(System.Diagnostics.TraceLevel.Verbose, "-GetShortcuts " + converted.ToString());
                // The Name setter stores the resolved string in the entry's Text, so the resolved
                // name is written back into the profile entry.
                converted.Name = StringsResolverProxy.GetString(converted.Name);
                results.Add(converted);
            }

            return results;
        }

        /// <summary>
        /// Only an exact CreateIn match is returned. For example, an entry with
        /// Shortcut|SupportsShortcut does not match a request for Shortcut alone, even if
        /// GetShortcuts selected it.
        /// </summary>
        public IProgram GetFirstShortcutMatchingExactDestination(L0Destination destination, L0ApplicationType requestedType)
        {
            var matchedPrograms = GetShortcuts(destination, requestedType);
            if (matchedPrograms.Count == 0)
            {
                return null;
            }

            foreach (var program in matchedPrograms)
            {
                if (program.CreateIn == destination)
                {
                    return program;
                }
            }

            return null;
        }

        /// <summary>
        /// A match is by UniqueId, and the returned object is a new wrapper, not one returned by an
        /// earlier call.
        /// </summary>
        public IProgram GetProgram(L0Destination createIn, L0ApplicationType programType, Guid uniqueId)
        {
            var matchedPrograms = GetShortcuts(createIn, programType);

            foreach (var program in matchedPrograms)
            {
                if (program.UniqueId == uniqueId)
                {
                    return program;
                }
            }

            return null;
        }

        /// <summary>
        /// VPN entries are dropped whenever the VPN feature is off, whatever their name. The named
        /// entries depend on their own settings, and all other entries pass.
        /// </summary>
        private Boolean FilterQualaliaProgram(QualaliaProgram p)
        {
            if (p.ProgramType == L0ApplicationType.VPNApplication && !OpcoSettings.Profile.Features.VPN)
            {
                return false;
            }

            switch (p.Name)
            {
                case "CallHelpDesk":
                    return !string.IsNullOrEmpty(GuiElements.CustomHelpSupportFileName);
                case "CallSimActivation":
                    return !string.IsNullOrEmpty(GuiElements.SimActivationFileName);
                case "CallMyUsage":
                    return (!IsLocked(L0LockMode.CheckBalanceSms) && OpcoSettings.Profile.UsageView.View != L0UsageViewType.Off);
                case "CallOwnNumber":
                    return OpcoSettings.Profile.OwnNumber.Enabled; 
                case "GetOwnNumber":
                    return OpcoSettings.Profile.OwnNumber.Enabled; 
                case "CallChangeAccountType":
                   return !IsLocked(L0LockMode.OneWaySatToBus);
                default:
                    return true;
            }
        }

        private Boolean IsLocked(L0LockMode lockMode)
        {
            // Locks is a flag set, so the result is true if any bit of lockMode is present in it.
            // For example, Locks of CheckBalanceSms|OneWaySatToBus with a query of CheckBalanceSms
            // gives true.
            L0LockMode lockModeValue = MisaliaSettings.Profile.Locks.Locks;
            return ((lockModeValue & lockMode) != L0LockMode.None);
        }

        /// <summary>
        /// Determines whether something is wrong and we cannot proceed.
        /// </summary>
        /// <param name="program">The program.</param>
        /// <returns>
        ///   <c>true</c> if something is wrong; otherwise, <c>false</c>.
        /// </returns>
        private Boolean IsSomethingWrong(IProgram program)
        {
            return program == null || MisaliaSettings.Profile.UserButtons.ProgramList == null;
        }

        private void AddProgram(IProgram program)
        {
            var platformProgram = ((Program)program).QualaliaProgram;
            if (platformProgram == null)
            {
                return;
            }
            // Unlike RemoveProgram, there is no Contains check before adding.
            MisaliaSettings.Profile.UserButtons.ProgramList.Add(platformProgram);
        }

        private void RemoveProgram(IProgram program)
        {
            var platformProgram = ((Program)program).QualaliaProgram;
            // Returning early when the entry is not in the list keeps Remove from running for
            // entries the profile does not hold.
            if (platformProgram == null || !MisaliaSettings.Profile.UserButtons.ProgramList.Contains(platformProgram))
            {
                return;
            }
            MisaliaSettings.Profile.UserButtons.ProgramList.Remove(platformProgram);
        }

        public void UpdateUserProfile(IProgram program, L2QualaliaProgramAction action)
        {
            if (IsSomethingWrong(program))
            {
                return;
            }

            switch (action)
            {
                case L2QualaliaProgramAction.Add:
                    AddProgram(program);
                    break;

                case L2QualaliaProgramAction.Remove:
                    RemoveProgram(program);
                    break;                
            }
        }

        /// <summary>
        /// Reverse(smallerIndex, 2) swaps the entry at the lower index with the one right after it,
        /// so the two entries must be next to each other. For example, with first at 3 and second
        /// at 2, smallerIndex drops to 2 and positions 2 and 3 are exchanged.
        /// </summary>
        public void SwapProgram(IProgram program, IProgram replaceProgram)
        {
            var first = ((Program)program).QualaliaProgram;
            var second = ((Program)replaceProgram).QualaliaProgram;

            var smallerIndex = MisaliaSettings.Profile.UserButtons.ProgramList.IndexOf(first);
            if (smallerIndex > MisaliaSettings.Profile.UserButtons.ProgramList.IndexOf(second))
            {
                smallerIndex--;
            }

            MisaliaSettings.Profile.UserButtons.ProgramList.Reverse(smallerIndex, 2);
        }

        /// <summary>
        /// Creates a program from its path. The program will be marked as supporting
        /// a shortcut to be shown in arrangement.
        /// </summary>
        /// <param name="path">The path (executable) of the program.</param>
        /// <returns></returns>
        public IProgram CreateProgram(String path)
        {
            // The constructor throws for a null path or a file that does not exist.
            var p = new Program(path);
            // Assigning the flag replaces all flags set by the constructor, so the new entry
            // supports a shortcut but does not show one.
            p.QualaliaProgram.CreateIn = L0Destination.SupportsShortcut;
            // This covers the case where icon extraction failed and the entry yields no 24-pixel
            // image.
            if (p.Image == null)
            {
                p.Image = Images.NoImage;
            }
            return p;
        }

        public void SetIntegrationOption(IProgram program, IntegrationOptions options, IntegrationOptions isOption)
        {
            var p = program as Program;
            if (p == null)
            {
                return;
            }

            // The option is selected only when all bits of isOption are set in options. For
            // example, options of Minimize|Locked with isOption Minimize selects Minimize, and
            // each call changes only that one option.
            p.SetOption(isOption, (options & isOption) == isOption);
        }

        public void SetProgramIndex(IProgram program, Int32 newIndex)
        {
            var p = program as Program;
            if (p == null)
            {
                return;
            }
            // Only the entry's Index value changes here; the order of the profile list stays as it
            // is.
            p.QualaliaProgram.Index = newIndex;
        }

        /// <summary>
        /// The lock object and the cached instance back GetObject.
        /// </summary>
        private static readonly Object singletonLock = new Object();
        private static QualaliaProgramsHandler singleton = null;
    }
}
