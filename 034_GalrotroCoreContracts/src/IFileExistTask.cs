/*
 * Pairs a file path with the IAnswer slot that receives the yes-or-no reply.
 */
namespace Galrotro.Core.Contracts
{
    public interface IFileExistTask
    {
        string FilePath { get; }

        IAnswer Answer { get; }
    }
}
