/*
 * Exception that carries an array of string parameters along with its log message and MessageID.
 * The array is serialized under the key "param" and listed in ToString.
 */
using System;
using System.Runtime.Serialization;
using Galrotro.Base.Contracts;

namespace Galrotro.Data
{
  [Serializable]
  public class MultipleInsertsException : QualaliaException
  {
    public string[] Params { get; set; }

    public MultipleInsertsException()
      : base() {
    }
    public MultipleInsertsException(string logMessage, MessageID id, string[] param)
      : base(logMessage, id) {
      Params = param;
    }

    protected MultipleInsertsException(SerializationInfo info, StreamingContext context)
      : base(info, context) {
      // Must use the same key and array type that GetObjectData writes.
      Params = (string[]) info.GetValue("param", typeof(string[]));
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      info.AddValue("param", Params);
      base.GetObjectData(info, context);
    }

    public override string ToString() {
      string pars = ";Params="; 
      if (Params != null) {
        // Each parameter is followed by ";", so {"a","b"} gives ";Params=a;b;". A null array
        // leaves just ";Params=".
        foreach (string str in Params) {
          pars += str + ";";
        }
      }
      return "OneParamException: " + Params + "; ID=" + this.Id + ";Msg=" + this.Message + pars;
    }

  } // multipleinsertsexception
} // Galrotro.Data
