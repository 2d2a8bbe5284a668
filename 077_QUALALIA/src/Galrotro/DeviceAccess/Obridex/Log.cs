/*
 * Enums for synchronous delay kinds, device probe scope and progress bar actions; each defaults to
 * its first member.
 */
namespace Galrotro.DeviceAccess.Obridex
{
  internal enum SyncDelayKind
  {
    Unspecified,
    ManualSelectOperator,
    UssdRequest,
    GetDisconnectionError,
    SacContinue,
    ResumeFromStandby
  }

  internal enum ProbeMethod
  {
    ExcludeAllNewDevices,
    ExcludeUnsupportedNewDevices,
    Complete,
  }

  internal enum ProgressBarAction
  {
    Unknown,
    ManuallySelectOperator,
    ResumeFromStandby
  }
}
