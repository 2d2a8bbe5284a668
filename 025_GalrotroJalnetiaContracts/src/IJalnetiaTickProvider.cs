/*
 * Abstracts a 64-bit tick counter behind one method.
 */
namespace Galrotro.Jalnetia.Contracts
{
    public interface IJalnetiaTickProvider
    {
        //Methods

        long GetTickCount();
    }
}
