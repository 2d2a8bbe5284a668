/*
 * Extends this namespace's ICommand with a settable MisaliaAction named Action.
 */
using Galrotro.Base.Contracts;

namespace Galrotro.Contracts.Common
{
    public interface IAnonymCommand : ICommand
    {
        MisaliaAction Action { get; set; }       
    }
}
