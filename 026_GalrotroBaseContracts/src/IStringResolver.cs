/*
 * Maps one input string to a resolved output string.
 */
namespace Galrotro.Base.Contracts
{
    public interface IStringResolver
    {
        string ResolveString(string s);
    }
}
