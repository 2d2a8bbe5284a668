/*
 * Generic selectable value for option lists. It implements IOption by keeping the value as object
 * and casting it back in TypedValue.
 */
using System;

namespace Galrotro.Contracts.Model
{
  public class Option<T> : IOption
  {

    #region Properties

    public string DisplayName { get; private set; }

    public object Value { get; private set; }

    public bool Selected { get; set; }

    public T TypedValue
    {
      get { return (T)Value; }
    }

    #endregion

    #region Constructors

    /// <summary>
    /// Leaves DisplayName null; the other constructors set it afterwards.
    /// </summary>
    public Option(T value, bool selected)
    {
      Value = value;
      Selected = selected;
    }
    /// <summary>
    /// Resource lookup is on by default.
    /// </summary>
    public Option(string displayName, T value, bool selected)
      : this(displayName, value, selected, true)
    { }


    public Option(string displayName, T value, bool selected, bool useResource)
      : this(value, selected)
    {
      // A non-empty name is used as a resource key. ResourceManager.GetString returns null for a
      // missing key, which then becomes DisplayName.
      if (useResource && !string.IsNullOrEmpty(displayName))
      {
        displayName = Resources.Strings.ResourceManager.GetString(displayName);
      }
      DisplayName = displayName;
    }

    public Option(string displayName, T value)
      : this(displayName, value, false)
    { }


    public Option(T value)
      : this(value, false)
    {
      // Uses the value's ToString as the display name, with no resource lookup; an enum value Home
      // shows as Home.
      string name = value.ToString();
      DisplayName = name;
    }

    #endregion

    #region Methods

    public override string ToString()
    {
      return string.Format("Option \"{0}\" = {1}, Selected = {2}", DisplayName, Value, Selected);
    }

    #endregion
  }
}
