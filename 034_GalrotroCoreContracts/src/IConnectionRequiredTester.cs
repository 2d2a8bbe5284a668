/*
 * A single yes/no check made against one IProgram instance.
 */
namespace Galrotro.Core.Contracts
{
	public interface IConnectionRequiredTester
	{
		bool CheckQualaliaProg(IProgram program);
	}
}
