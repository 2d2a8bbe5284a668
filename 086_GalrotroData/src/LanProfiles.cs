using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Galrotro.Common;
using System.Runtime.InteropServices;

namespace Galrotro.Data
  {
  [Serializable()]
  [TypeConverter(typeof(ExpandableObjectConverter))]
  [ComVisible(false)]
  public sealed class LanProfiles
    {
    #region Events
    /// <summary>
    /// Raised when a property changed
    /// </summary>
    [NonSerialized]
    private PropertyChangedEventHandler notifyPropertyChanged;
    /// <summary>
    /// Add and remove lock on this instance, so concurrent subscribers do not lose each other's
    /// handlers.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged
      {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add { notifyPropertyChanged += value; }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove { notifyPropertyChanged -= value; }
      }

    /// <summary>
    /// Method that raises the PropertyChanged event when a property changed
    /// </summary>
    /// <param name="info">Name of the changed property</param>
    private void NotifyPropertyChanged(string info)
      {
      // Reads the field once more after the null check, so a handler removed in between can cause
      // a NullReferenceException.
      if (notifyPropertyChanged != null)
        notifyPropertyChanged(this, new PropertyChangedEventArgs(info));
      }
    #endregion
    //------------------------------------------------------------
    #region Properties 
    [XmlAttribute(AttributeName = "DefaultAutoVPN")]
    public bool DefaultAutoVPN { get; set; }
    #endregion 
    /// <summary>
    /// Holds the profiles in insertion order; names are kept unique only by Add.
    /// </summary>
    private List<Profile> profileList;
    
    //------------------------------------------------------------
    // Constructor(s)
    //------------------------------------------------------------
    #region Constructors
    /// <summary>
    /// Constructor of the LanProfiles object.
    /// Only used internally for creation of an empty LanProfiles list.
    /// </summary>
    public LanProfiles()
      {
      profileList = new List<Profile>();
      }
    #endregion  

    public LanProfiles ReadCloned()
      {
      // Returns an independent copy, so edits to the clone do not affect this list.
      return Galrotro.Common.DeepClone<LanProfiles>.Clone(this);
      }
    
    [XmlElement("LanProfile", typeof(Profile))]
    public List<Profile> ProfileList
      {
      get { return profileList; }
      // A list assigned here bypasses the duplicate-name check in Add and may be null.
      set { profileList = value; }
      }

    public List<string> GetAllProfileNames()
      {
      return profileList.ConvertAll<string>(delegate(Profile p) { return p.Name; });
      }

    /// <summary>
    /// Returns an enumerator over all LAN profiles in the data structure.
    /// </summary>
    /// <remarks>
    /// The enumerator is ordered as the profiles are stored in the list.
    /// </remarks>
    public IEnumerator<Profile> GetEnumerator()
      {
      foreach (Profile d in profileList)
	{
	yield return d;
	}
      }

    public int Count
      {
      get { return profileList.Count; }
      }

    public void Clear()
      {
      profileList.Clear();
      }

    [XmlIgnore]
    public Profile this[int index] 
      {
      get
	{
	// Throws ArgumentOutOfRangeException for any index outside 0 to Count-1 and never returns
	// null.
	if (index < 0 || index >= profileList.Count)
	  throw new ArgumentOutOfRangeException("index");
	return profileList[index];
	}
      }

    [XmlIgnore]
    public Profile this[string name]
      {
      get
	{
	if (name == null)
	  throw new ArgumentNullException("name");
	// Matching is ordinal and case-sensitive; the first match wins, and a missing name returns
	// null rather than throwing.
	foreach (Profile predef in profileList)
	  {
	  if (predef.Name == name)
	    return predef;
	  }
	return null;
	}
      }


    /// <summary>
    /// Adds a new profile with the given <i>name</i> to the list.
    /// </summary>
    /// <param name="name">Name of the profile; must not already be in the list</param>
    /// <param name="autoVPN">Whether VPN is started automatically for the profile</param>
    public Profile Add(string name, bool autoVPN)
      {
      if (name == null)
	throw new ArgumentNullException("name");
      // Rejects an exact, case-sensitive duplicate, so profiles such as "Home" and "home" can both
      // exist.
      foreach (Profile profile in profileList)
	{
	if (profile.Name == name)
	  throw new InvalidOperationException("LanProfiles.Add: Name=" + name + " already in list!");
	}
      Profile r = new Profile(name, autoVPN);
      profileList.Add(r);
      return r;
      }

    /// <summary>
    /// Removes the profile with the given <i>name</i> from the list.
    /// </summary>
    /// <param name="name">Name of the profile to remove</param>
    public void Remove(string name)
      {
      if (name == null)
	throw new ArgumentNullException("name");
      // Searches from the end, so if duplicates were loaded through ProfileList, the last match is
      // removed.
      int Index = profileList.Count - 1;
      for (int i = Index; i >= 0; i--) 
	{
	Profile r = profileList[i];
	if (r.Name == name)
	  {
	  profileList.Remove(r);
	  return;
	  }
	}
      // A missing name throws rather than being ignored.
      throw new InvalidOperationException("LanProfiles.Remove: Name=" + name + " not in list!");
      }

    public override string ToString()
      {
      StringBuilder result = new StringBuilder();
      try
	{
	foreach (Profile profile in profileList)
	  {
	  result.AppendLine(profile.ToString());
	  }
	return result.ToString();
	}
      catch(Exception e) 
      	{
      	return "LanProfiles:Error=" + e.ToString();
      	}
      }
    }
  }
