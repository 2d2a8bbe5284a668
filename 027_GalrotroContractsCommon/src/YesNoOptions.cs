/*
 * Three int-backed choices: Yes 0, No 1 and Invisible 2.
 */
namespace Galrotro.Contracts.Common
{
    public enum YesNoOptions : int
    {
        Yes = 0,
        No,
        Invisible
    }  
}
