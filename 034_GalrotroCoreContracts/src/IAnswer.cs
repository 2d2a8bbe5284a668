/*
 * Settable boolean reply slot used by question, message and file-exists requests.
 */
namespace Galrotro.Core.Contracts
{
    public interface IAnswer
    {
        bool Result { get; set; }       
    }
}
