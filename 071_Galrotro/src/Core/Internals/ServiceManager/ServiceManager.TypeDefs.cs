/*
 * Four flag enums share one bit layout: four state bits (1, 2, 4, 8) plus bits 30 and 31, so
 * values combine with bitwise OR and are tested by masking.
 */
#region Using Directives

using System;

#endregion

namespace Galrotro.Core.Internals.ServiceManager
{
  [Flags]
  internal enum RunWisprLoginResult : uint
  {
    Performable = 1,
    Performing = 2,
    Success = 4,
    Error = 8,
    NoneOf = 1073741824,
    /// <summary>
    /// The enums use uint because 2147483648 (bit 31) exceeds int.MaxValue.
    /// </summary>
    AtLeast = 2147483648,
  }

  [Flags]
  internal enum RunWisprLogoffResult : uint
  {
    Performable = 1,
    Performing = 2,
    Success = 4,
    Error = 8,
    NoneOf = 1073741824,
    AtLeast = 2147483648,
  }

  [Flags]
  internal enum GetWisprImsiAndMsisdnResult : uint
  {
    Performable = 1,
    Performing = 2,
    Success = 4,
    Error = 8,
    NoneOf = 1073741824,
    AtLeast = 2147483648,
  }

  [Flags]
  internal enum RunWisprKeepAliveResult : uint
  {
    Performable = 1,
    Performing = 2,
    /// <summary>
    /// Bit 4 is Timeout here, where the other enums use Success.
    /// </summary>
    Timeout = 4,
    Error = 8,
    NoneOf = 1073741824,
    AtLeast = 2147483648,
  }
}
