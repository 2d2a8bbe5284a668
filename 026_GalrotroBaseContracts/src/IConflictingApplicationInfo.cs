/*
 * Identifying data for a conflicting application: a short Id, GuiName and category.
 */
namespace Galrotro.Base.Contracts
{
    public interface IConflictingApplicationInfo
    {
        short Id { get; }
        string GuiName { get; }
        ConflictingApplicationType Type { get; }
    }
}
