/*
 * Lets a component receive or expose an ITaskBar through a settable property.
 */
namespace Galrotro.Contracts.Common
{
    public interface ITaskBarExtension
    {
        ITaskBar TaskBar { get; set; }
    }
}
