/*
 * Exception for SMS errors. It always uses MessageID.sm23 and carries one string parameter,
 * serialized under the key "param".
 */
using System;
using System.Runtime.Serialization;
using Galrotro.Base.Contracts;

namespace Galrotro.Data
{
  [Serializable]
  public class SmsErrorException : QualaliaException
  {
    private string param;

    public string Param {
      get {
        return param;
      }
      set {
        param = value;
      }
    } // Param

    public SmsErrorException()
      : base() {
    }

    public SmsErrorException(string message, string param)
      : base(message, MessageID.sm23) {
      this.param = param;
    }

    /// <summary>
    /// The parameter also serves as the exception message.
    /// </summary>
    public SmsErrorException(string param)
      : base(param, MessageID.sm23) {
      this.param = param;
    }

    protected SmsErrorException(SerializationInfo info, StreamingContext context)
      : base(info, context) {
      param = info.GetString("param");
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      info.AddValue("param", param);
      base.GetObjectData(info, context);
    }

    public override string ToString() {
      // Shows the parameter and message but not the ID.
      return "SmsException: " + param + ";Msg=" + this.Message;
    }

  } // SmsErrorException
} // Galrotro.Data
