/*
 * A command whose behaviour is a replaceable Action held in a settable property.
 */
using System;

namespace Galrotro.Gui.Interfaces.Common
{
    public interface IAnonymCommand : ICommand
    {
        Action Action { get; set; }
    }
}
