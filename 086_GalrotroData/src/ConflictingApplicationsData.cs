using System;
using System.Diagnostics;

using Microsoft.Win32;
using Galrotro.Base.Contracts;

namespace Galrotro.Data
  {
  /// <summary>
  /// Stores the data calculated during setup installation in user registry.
  /// Fields are read from VF registry key (HBB) during constructor execution.
  /// </summary>
  internal class ConflictingApplicationsData : IConflictingApplicationsData
    {
    /// <summary>
    /// All fields are static, so each new instance overwrites the values every other instance
    /// reports.
    /// </summary>
    private static ConflictManagerType conflictManagerType;
    private static ConflictingAppsMode confAppsMode;
    private static ConflictingAppsMode confAppsModeStatus;
    private static ConflictingAppsMode conflictingApps;

    /// <summary>
    /// Constructor for conflicting applications data class.
    /// Reads the conflicting applications found during setup and sets the mgr type to use then <see cref="ConflictManagerType"/>.
    /// For a full setup the mode and the mode status are recalculated.
    /// </summary>
    /// <param name="newBuild">Type of the setup that is going to run</param>
    public ConflictingApplicationsData(SetupType newBuild)
      {
      // A missing or empty value means Normal; any other text is parsed case-insensitively and
      // throws if it is not a member name.
      String confAppString = RegistryData.ReadVfMISALIA("ConflictingApps");
      if (string.IsNullOrEmpty(confAppString))
	conflictingApps = ConflictingAppsMode.Normal;
      else
	conflictingApps = (ConflictingAppsMode)Enum.Parse(typeof(ConflictingAppsMode), confAppString, true);
      // ConflictingManagerTypes runs in every case and loads the mode and status; only a full
      // setup then recalculates the status here.
      ConflictingManagerTypes();
      if (newBuild == SetupType.FullSetup)
	{
	confAppsMode = GetConflictingAppsMode();
	confAppsModeStatus = GetConflictingAppsModeStatus();
	// Assigning through the property also writes to the user registry when a manager type is
	// known; that type has been loaded above.
	ConfAppsModeStatus = confAppsModeStatus;
	}
      }

    public override String ToString()
      {
      return "ConflictingApplicationsData: Type=" + conflictManagerType + "; Mode=" + confAppsMode + "; Status=" + confAppsModeStatus;
      }

    /// <summary>
    /// The Conflicting Applications run during setup.
    /// </summary>
    public ConflictingAppsMode ConflictingApps
      {
      get { return conflictingApps; }
      }

    /// <summary>
    /// Stores the type of the Conflicting Application.
    /// </summary>
    public ConflictManagerType ConflictManagerType
      {
      get { return conflictManagerType; }
      }

    /// <summary>
    /// Stores the type of the Conflicting Applications mode calculated.
    /// </summary>
    public ConflictingAppsMode ConfAppsMode
      {
      get { return confAppsMode; }
      }

    /// <summary>
    /// Gets/sets the Conflicting Applications mode status (clean,not uninstalled or uninstalled)
    /// The read value is from the user registry if not set it returns
    /// the not uninstalled mode.
    /// </summary>
    public ConflictingAppsMode ConfAppsModeStatus
      {
      // The getter reads the registry each time and ignores the cached field; no stored value
      // yields NotUnInstalled.
      get
	{
	String confAppModeStr = RegistryData.ReadVfUser("ConfAppsModeStatus", true);
	if (String.IsNullOrEmpty(confAppModeStr))
	  return ConflictingAppsMode.NotUnInstalled;
	return (ConflictingAppsMode)Enum.Parse(typeof(ConflictingAppsMode), confAppModeStr, true);
        }
      set
	{
	confAppsModeStatus = value;
	// With no manager type the value is cached in memory only and not persisted.
	if (conflictManagerType != ConflictManagerType.None)
	  {
	  RegistryData.WriteVfUser("ConfAppsModeStatus", confAppsModeStatus.ToString());
	  }
	}
      }

    /// <summary>
    /// Calculates the conflicting applications mode.
    /// </summary>
    /// <returns>The status of the conflicting applications</returns>
    private ConflictingAppsMode GetConflictingAppsModeStatus()
      {
      // Picks one status flag by priority: Clean over NotUnInstalled, and UnInstalled as the
      // fallback even when no flag is set.
      try
	{
	ConflictingAppsMode appMode = ConflictingApps;
	if ((appMode & ConflictingAppsMode.Clean) == ConflictingAppsMode.Clean)
	  {
	  appMode = ConflictingAppsMode.Clean;
	  }
	else if ((appMode & ConflictingAppsMode.NotUnInstalled) == ConflictingAppsMode.NotUnInstalled)
	  {
	  appMode = ConflictingAppsMode.NotUnInstalled;
	  }
	else
	  {
	  appMode = ConflictingAppsMode.UnInstalled;
	  }
	return appMode;
	}
      catch (Exception err)
	{
	EnvironmentData.Logger.Log(System.Diagnostics.TraceLevel.Error, "CA set InstallParameters: " + ConflictingAppsMode.Clean + Environment.NewLine + err);
	return ConflictingAppsMode.Clean;
	}
      }

    /// <summary>
    /// Calculates the Conflicting application installation mode from the cached modes.
    /// </summary>
    /// <returns>The type to be used for removing conflicting applications</returns>
    private ConflictingAppsMode GetConflictingAppsMode()
      {
      // Removes the highest-priority status flag present and keeps the rest; for example, Clean
      // combined with another flag leaves that other flag. When no status flag is set, the value
      // is returned unchanged.
      try
	{
	ConflictingAppsMode appMode = ConflictingApps;
	if ((appMode & ConflictingAppsMode.Clean) == ConflictingAppsMode.Clean)
	  {
	  appMode = appMode ^ ConflictingAppsMode.Clean;
	  }
	else if ((appMode & ConflictingAppsMode.NotUnInstalled) == ConflictingAppsMode.NotUnInstalled)
	  {
	  appMode = appMode ^ ConflictingAppsMode.NotUnInstalled;
	  }
	else if ((appMode & ConflictingAppsMode.UnInstalled) == ConflictingAppsMode.UnInstalled)
	  {
	  appMode = appMode ^ ConflictingAppsMode.UnInstalled;
	  }
	return appMode;
	}
      catch (Exception err)
	{
	EnvironmentData.Logger.Log(System.Diagnostics.TraceLevel.Error, "CA set InstallParameters - Mode: " + ConflictingAppsMode.Default + Environment.NewLine + err);
	return ConflictingAppsMode.Default;
	}
      }

    /// <summary>
    /// Reads the conflicting applications managers found on the system. 
    /// If none defined Manager type is set to None.
    /// </summary>
    private void ConflictingManagerTypes()
      {
      try
	{
	// Enum.Parse here is case-sensitive and throws on a missing or unknown value, which the catch
	// turns into None.
	conflictManagerType = (ConflictManagerType)Enum.Parse(typeof(ConflictManagerType), RegistryData.ReadVfMISALIA(CommonStrings.RegistryValueConflictManagerType));
	}
      catch
	{
	EnvironmentData.Logger.Log(TraceLevel.Warning, "ConflictingManagerTypes: None");
	conflictManagerType = ConflictManagerType.None;
	}
      // The mode is recomputed here even when the constructor already set it.
      confAppsMode = GetConflictingAppsMode();
      String confAppModeStr = RegistryData.ReadVfUser("ConfAppsModeStatus", true);
      // A stored status takes priority; only when none exists is the computed status written back,
      // and that write is skipped if the type is None.
      if (String.IsNullOrEmpty(confAppModeStr))			//if no mode status is defined then set it to the calculated mode status
	ConfAppsModeStatus = GetConflictingAppsModeStatus();
      else
	confAppsModeStatus = (ConflictingAppsMode)Enum.Parse(typeof(ConflictingAppsMode), confAppModeStr, true);
      }
    }
  }
