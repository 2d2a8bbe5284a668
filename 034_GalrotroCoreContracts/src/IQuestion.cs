/*
 * Yes-or-no question: the message text plus the answer slot to set.
 */
namespace Galrotro.Core.Contracts
{
    public interface IQuestion
    {
        string QuestionMessage { get; }

        IAnswer Answer { get; }
    }
}
