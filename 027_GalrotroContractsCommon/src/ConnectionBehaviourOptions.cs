/*
 * Three connection behaviours backed by int, numbered 0 to 2 in declaration order.
 */
namespace Galrotro.Contracts.Common
{
    public enum ConnectionBehaviourOptions : int
    {
        Automatic,
        Prompt,
        Manual
    }  
}
