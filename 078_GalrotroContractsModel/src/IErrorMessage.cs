/*
 * Error shown to the user as a short message plus detail text.
 */
namespace Galrotro.Contracts.Model
{
  public interface IErrorMessage
  {
    string Message { get; }
    string Detail { get; }
  }
}
