/*
 * Event argument telling handlers whether a balance request succeeded, fixed at construction.
 */
using System;

namespace Galrotro.Contracts.Model
{
  public class BalanceRequestEventArgs:EventArgs
  {
    public bool RequestSuccessful {get;private set;}

    public BalanceRequestEventArgs(bool requestSuccessful) 
    {
      RequestSuccessful = requestSuccessful;
    }
  }
}
