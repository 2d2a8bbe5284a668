/*
 * Reports whether an object has been modified.
 */
namespace Galrotro.Contracts.Model
{
  public interface IModifyable 
  {
    bool IsModified { get; }
  }
}
