using System;

using Galrotro.Base.Contracts;
using Galrotro.Common;
using Galrotro.Core;
using Galrotro.Core.Contracts;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;
using Galrotro.Platform;
using Galrotro.Resources;

namespace Galrotro.BusinessLogic
{
	/// <summary>
	/// The QUALALIA ProgramHandler receives periodical requests about updated User Buttons List.
	/// </summary>
	internal sealed class QualaliaProgramsHandler : IQualaliaProgramsHandler
	{
		#region Construction
		private static readonly object singletonLock = new object();
		private static QualaliaProgramsHandler singleton = null;

		/// <summary>
		/// Gets the singleton object.
		/// </summary>
		/// <param name="wlanApi">The Windows wireless library interface.</param>
		/// <param name="coreLogic">The core logic functionality interface.</param>
		/// <returns>The singleton object.</returns>
		public static QualaliaProgramsHandler GetObject(IWin32WlanapiDll wlanApi, IL2CoreLogic coreLogic)
		{
			lock (singletonLock)
			{
				if (singleton == null)
					singleton = new QualaliaProgramsHandler(wlanApi, coreLogic);
				return singleton;
			}
		}

		readonly Logger logger;
		readonly IWin32WlanapiDll wlanApi;
		readonly IL2CoreLogic coreLogic;

		readonly bool opcoAllowsGlobalWifi;

		/// <summary>
		/// Initializes a new instance of the <see cref="QualaliaProgramsHandler"/> class.
		/// </summary>
		/// <param name="wlanApi">The Windows wireless library interface.</param>
		/// <param name="coreLogic">The core logic functionality interface.</param>
		private QualaliaProgramsHandler(IWin32WlanapiDll wlanApi, IL2CoreLogic coreLogic)
		{
			if (wlanApi == null)
				throw new ArgumentNullException("wlanApi");
			if (coreLogic == null)
				throw new ArgumentNullException("coreLogic");

			this.wlanApi = wlanApi;
			this.coreLogic = coreLogic;

			opcoAllowsGlobalWifi = OpcoSettings.Profile.Misc.GlobalWiFi;

			logger = LoggerProvider.GetKnownLogger(KnownLoggerType.BusinessLogic);
		}
		#endregion

		#region IProgramListHandler Members

		public event MisaliaAction UpdateProgramList;

		public event Action<IProgram> StartProgram;

		public void InvokeStartProgram(IProgram program)
		{
			if (StartProgram != null)
				StartProgram(program);
		}

		public void InvokeUpdateProgramList()
		{
			MisaliaAction localCopy = UpdateProgramList;
			if (localCopy != null)
				localCopy();
		}

		/// <summary>
		/// Reads the shortcuts.
		/// </summary>
		/// <returns>An IList of <see cref="IProgram"/>.</returns>
		public System.Collections.Generic.IList<IProgram> GetShortcuts()
		{
			return GetShortcuts(L0Destination.SoftwareControlMenu | L0Destination.PdaHotkey | L0Destination.PCHotkey | L0Destination.QUALALIAStartScreen | L0Destination.QUALALIATrayMenu,
				L0ApplicationType.Program, L0ApplicationType.QUALALIA, L0ApplicationType.Sms, L0ApplicationType.VPN, L0ApplicationType.WLAN);
		}

		public System.Collections.Generic.IList<IProgram> GetShortcuts(L0Destination destination, params L0ApplicationType[] requestedTypes)
		{
			logger.Log(System.Diagnostics.TraceLevel.Verbose, string.Concat("GetShortcuts ", destination, " from ", StackHandler.GetCaller()));
			// Filtering runs before conversion, so buttons hidden by operator features or locks
			// never reach the UI.
			var qualaliaPrograms = MisaliaSettings.Profile.UserButtons.SelectPrograms(
				new QualaliaPrograms.Filter(FilterQualaliaProgram), destination, requestedTypes);
			var shortcuts = new System.Collections.Generic.List<IProgram>(qualaliaPrograms.Count);
			foreach (var prog in qualaliaPrograms)
			{
				var program = new Program(prog);
				if (prog.ProgramType == L0ApplicationType.Sms)
				{
					var img = GuiElements.SmsImage;
					if (img != null)
						program.Image = img;
				}
				else if (prog.ProgramType == L0ApplicationType.VPN) //we need to set vpnParam at this point - the VPN options was updated after the construction of the ButtonHandler
				{
					prog.Param = MisaliaSettings.Profile.VPN.VpnParam;
					prog.Path = MisaliaSettings.Profile.VPN.Location;
				}
				logger.Log(System.Diagnostics.TraceLevel.Verbose, "-GetShortcuts " + program);
				//add translation of the button names
				program.Name = StringsResolverProxy.GetString(program.Name);
				shortcuts.Add(program);
			}
			return shortcuts;
		}

		public IProgram GetFirstShortcutMatchingExactDestination(L0Destination destination, L0ApplicationType requestedType)
		{
			// The destination is a flag set, so the filter may return buttons whose CreateIn only
			// overlaps it; the loop keeps an exact match.
			var shortcuts = GetShortcuts(destination, requestedType);
			if (shortcuts.Count == 0)
				return null;

			foreach (var shortcut in shortcuts)
				if (shortcut.CreateIn == destination)
					return shortcut;

			return null;
		}

		/// <summary>
		/// Gets the program to start.
		/// </summary>
		/// <param name="createIn">The create in destination.</param>
		/// <param name="programType">Type of the program.</param>
		/// <param name="uniqueId">The unique identifier.</param>
		/// <returns>The <see cref="IProgram"/> to start.</returns>
		public IProgram GetProgram(L0Destination createIn, L0ApplicationType programType, Guid uniqueId)
		{
			var shortcuts = GetShortcuts(createIn, programType);
			foreach (var shortcut in shortcuts)
				if (shortcut.UniqueId == uniqueId)
					return shortcut;
			return null;
		}

		public IProgram GetQualaliaProgramAsProgram(QualaliaProgram qualaliaProgram)
		{
			return GetProgram(qualaliaProgram.CreateIn, qualaliaProgram.ProgramType, qualaliaProgram.UniqueId);
		}

		private bool FilterQualaliaProgram(QualaliaProgram p)
		{
			L0ApplicationType pType = p.ProgramType;
			// VPN buttons are hidden unless the operator enables the VPN feature.
			if (pType == L0ApplicationType.VPN && !OpcoSettings.Profile.Features.VPN)
				return false;
			if (pType == L0ApplicationType.WLAN)
			{
				if (!OpcoSettings.Profile.Features.WLAN)
					return false;
				// WLAN buttons are shown only when the wireless library is not loaded and the
				// operator enables WLAN.
				if (wlanApi.Loaded)
					return false;
				return true;
			}
			else switch (p.Name)
				{
					case "CallHelpDesk":
						return !string.IsNullOrEmpty(GuiElements.CustomHelpSupportFileName);
					case "CallSimActivation":
						return !string.IsNullOrEmpty(GuiElements.SimActivationFileName);
					case "CallMyUsage":
						// My Usage needs both no usage lock and a usage view that has data.
						return !IsLocked(L0LockMode.LockServiceUsage) &&
								OpcoSettings.Profile.UsageView.View != L0UsageViewType.NoUsagesAvailable;
					case "CallOwnNumber":
						return OpcoSettings.Profile.OwnNumber.Enabled;
					case "GetOwnNumber":
						return OpcoSettings.Profile.OwnNumber.Enabled;
					case "CallUpdates":
						if (MisaliaSettings.Profile.UpdateMobileConnect.Update == UpdateMode.NotActive)
							return false;
						return !IsLocked(L0LockMode.LockUpdate);
					case "CallChangeAccountType":
						return !IsLocked(L0LockMode.LockChangeAccountType);
					case "GlobalWiFi":
						if (!opcoAllowsGlobalWifi)
							return false;
						return true;
					default:
						return true;
				}
		}

		/// <summary>
		/// Determines whether the specified Lock is active.
		/// </summary>
		/// <param name="lockMode">The Lock mode.</param>
		/// <returns>
		/// 		<c>true</c> if the specified lockMode is active; otherwise, <c>false</c>.
		/// </returns>
		private bool IsLocked(L0LockMode lockMode)
		{
			L0LockMode locks = MisaliaSettings.Profile.Locks.Locks;
			// True when any bit of the requested lock is set, so a combined mask passes if one of
			// its locks is active.
			return (locks & lockMode) != L0LockMode.NoLocks;
		}
		#endregion

		#region Compare Membber

		/// <summary>
		/// Guards every profile edit: a null program or a missing button list turns the request
		/// into a no-op.
		/// </summary>
		private bool IsSomethingWrong(IProgram program)
		{
			return (program == null || MisaliaSettings.Profile.UserButtons.ProgramList == null);
		}
		#endregion

		#region private helper members
		/// <summary>
		/// Moves the down program.
		/// </summary>
		/// <param name="qualalia">The qualalia program.</param>
		/// <param name="index">The current index.</param>
		private void MoveDownProgram(QualaliaProgram qualalia, int index)
		{
			// Here index is already the target position; moving the last item down gives Count and
			// is ignored.
			if (index >= MisaliaSettings.Profile.UserButtons.ProgramList.Count)
				return;
			MisaliaSettings.Profile.UserButtons.ProgramList.Remove(qualalia);
			MisaliaSettings.Profile.UserButtons.ProgramList.Insert(index, qualalia);
		}

		/// <summary>
		/// Moves the up program.
		/// </summary>
		/// <param name="qualalia">The qualalia program.</param>
		/// <param name="index">The current index.</param>
		private void MoveUpProgram(QualaliaProgram qualalia, int index)
		{
			// Moving the first item up gives -1 and is ignored.
			if (index < 0)
				return;
			MisaliaSettings.Profile.UserButtons.ProgramList.Remove(qualalia);
			MisaliaSettings.Profile.UserButtons.ProgramList.Insert(index, qualalia);
		}

		/// <summary>
		/// Moves the program.
		/// </summary>
		/// <param name="program">The program.</param>
		/// <param name="action">The action.</param>
		private void MoveProgram(IProgram program, L2QualaliaProgramAction action)
		{
			// With fewer than two buttons there is nothing to reorder.
			if (MisaliaSettings.Profile.UserButtons.ProgramList.Count < 2)
				return;
			// Throws InvalidCastException if the program is not a Program instance.
			QualaliaProgram qualalia = ((Program)program).QualaliaProgram;
			//Programm nicht in der offiziellen Liste ?
			if (qualalia == null || !MisaliaSettings.Profile.UserButtons.ProgramList.Contains(qualalia))
				return;
			int currentIndex = MisaliaSettings.Profile.UserButtons.ProgramList.IndexOf(qualalia);
			if (currentIndex < 0)
				return;
			switch (action)
			{
				case L2QualaliaProgramAction.MoveDown:
					// Example: item at 2 moves down; Remove shifts later items back, then Insert
					// at 3 places it after its old neighbour.
					MoveDownProgram(qualalia, ++currentIndex);
					break;
				case L2QualaliaProgramAction.MoveUp:
					MoveUpProgram(qualalia, --currentIndex);
					break;
				default:
					break;
			}
		}

		private void AddProgram(IProgram program)
		{
			// Duplicates are not checked; adding the same button twice lists it twice.
			var qualaliaPorgram = ((Program)program).QualaliaProgram;
			if (qualaliaPorgram != null)
				MisaliaSettings.Profile.UserButtons.ProgramList.Add(qualaliaPorgram);
		}

		private void RemoveProgram(IProgram program)
		{
			QualaliaProgram qualalia = ((Program)program).QualaliaProgram;
			if (qualalia == null || !MisaliaSettings.Profile.UserButtons.ProgramList.Contains(qualalia))
				return;
			MisaliaSettings.Profile.UserButtons.ProgramList.Remove(qualalia);
		}
		#endregion

		#region public helper members
		/// <summary>
		/// Updates the user profile.
		/// </summary>
		/// <param name="program">The program.</param>
		/// <param name="action">The action.</param>
		public void UpdateUserProfile(IProgram program, L2QualaliaProgramAction action)
		{
			// Unknown actions fall through the switch and change nothing.
			if (IsSomethingWrong(program))
				return;
			switch (action)
			{
				case L2QualaliaProgramAction.Add:
					AddProgram(program);
					break;
				case L2QualaliaProgramAction.Delete:
					RemoveProgram(program);
					break;
				case L2QualaliaProgramAction.MoveUp:
				case L2QualaliaProgramAction.MoveDown:
					MoveProgram(program, action);
					break;
			}
		}

		/// <summary>
		/// Swaps the program.
		/// </summary>
		/// <param name="program">The current program.</param>
		/// <param name="replaceProgram">The new program.</param>
		public void SwapProgram(IProgram program, IProgram replaceProgram)
		{
			var currentProgram = ((Program)program).QualaliaProgram;
			var newProgram = ((Program)replaceProgram).QualaliaProgram;
			int index = MisaliaSettings.Profile.UserButtons.ProgramList.IndexOf(currentProgram);
			// Reverse needs the lower of the two positions. Example: current at 4, new at 3 gives
			// index 3, swapping 3 and 4. This assumes the two buttons are adjacent; Reverse throws
			// when the range runs past the end.
			if (index > MisaliaSettings.Profile.UserButtons.ProgramList.IndexOf(newProgram))
				index--;
			MisaliaSettings.Profile.UserButtons.ProgramList.Reverse(index, 2);
		}

		/// <summary>
		/// Creates a new program.
		/// </summary>
		/// <param name="path">The path to the program (or application within the programpath).</param>
		/// <returns>A <see cref="IProgram"/>.</returns>
		public IProgram CreateProgram(string path)
		{
			Program program = new Program(path);
			// New buttons created from a path always belong to the user button area.
			program.QualaliaProgram.CreateIn = L0Destination.UserButton;
			if (program.Image == null)
				program.Image = Images.NoImage;
			return program;
		}

		/// <summary>
		/// Sets the integration option.
		/// </summary>
		/// <param name="program">The program.</param>
		/// <param name="options">All integration options.</param>
		/// <param name="isOption">The integration option.</param>
		public void SetIntegrationOption(IProgram program, IntegrationOptions options, IntegrationOptions isOption)
		{
			var p = program as Program;
			if (p == null)
				return;

			// Sets the single option isOption to on or off, depending on whether it is set in the
			// options mask.
			p.SetOption(isOption, (options & isOption) == isOption);
		}

		/// <summary>
		/// Sets the new index for the program.
		/// </summary>
		/// <param name="program">The program that should get the new index.</param>
		/// <param name="newIndex">The new index.</param>
		public void SetProgramIndex(IProgram program, int newIndex)
		{
			var p = program as Program;
			if (p == null)
				return;
			p.QualaliaProgram.Index = newIndex;
		}
		#endregion
	}
}
