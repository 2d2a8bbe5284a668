/*
 * Option list tool. Entries are added with a display name, an IOption and a selected state, and
 * they can be cleared or reset. Single entries are addressed by value to rename, enable, show or
 * check for availability.
 */
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.View
{
  public interface IOptionTool
  {
    void SetOption(IOption option);

    void SetOption(IOption option, bool enable);

    void Add(string displayName, IOption option, bool selected);

    void Clear();

    void ResetOptions();

    void SetOptionName(object value, string displayName);

    void EnableOption<T>(T optionValue, bool enable);

    bool IsOptionAvailable<T>(T optionValue);

    void ShowOption<T>(T optionValue, bool visible);
  }
}
