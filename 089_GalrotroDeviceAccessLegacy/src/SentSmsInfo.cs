/*
 * Immutable result record for one sent SMS: an id, a success flag and error text, all set in the
 * internal constructor and read through IL1SentSmsInfo.
 */
using System;
using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.DeviceAccess.Legacy
{
  internal class SentSmsInfo : IL1SentSmsInfo
  {
    #region IL1SentSmsInfo Members

    public Guid Id { get; private set; }

    public Boolean Success { get; private set; }

    public String ErrorInfo { get; private set; }

    #endregion

    #region Internal Members

    internal SentSmsInfo(Guid id, Boolean success, String errorInfo)
    {
      this.Id = id;
      this.Success = success;
      this.ErrorInfo = errorInfo;
    }

    #endregion
  }
}
