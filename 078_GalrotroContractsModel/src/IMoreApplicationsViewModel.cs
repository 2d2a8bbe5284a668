using System.Collections.Generic;

using Galrotro.Core.Contracts;
using Galrotro.Base.Contracts;

namespace Galrotro.Contracts.Model
{
  /// <summary>
  /// Model interface for demands related to "more applications".
  /// </summary>
  public interface IMoreApplicationsViewModel 
  {
    /// <summary>
    /// Event fired when the view should be updated.
    /// </summary>
    event MisaliaAction Updated;

    /// <summary>
    /// Updates the view according to new values in the model.
    /// </summary>
    IList<IProgram> Applications { get; }

    /// <summary>
    /// Retrieves the SMS application, or null if no one has been specified ("SMS" integration point).
    /// </summary>
    IProgram SmsApplication { get; }

    /// <summary>
    /// Executes a program (of IntegrationPoint.MoreApplications type).
    /// </summary>
    void ExecuteApplication(IProgram program);
  }
}
