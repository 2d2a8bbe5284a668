using Galrotro.Platform;
namespace Galrotro.Core.Contracts
{
    /// <summary>
    /// Adds access to the underlying QualaliaProgram.
    /// </summary>
    public interface IProgramEx : IProgram
    {
        QualaliaProgram QualaliaProgram { get; }
    }
} // Galrotro.Core.Contracts
