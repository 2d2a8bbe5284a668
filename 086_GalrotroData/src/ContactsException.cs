/*
 * Exception that carries two counts, a capacity and a number of items to write, along with the log
 * message and MessageID passed to QualaliaException. Both counts go through binary serialization
 * and appear in ToString.
 */
using System;
using System.Runtime.Serialization;
using Galrotro.Base.Contracts;

namespace Galrotro.Data
{
  [Serializable]
  public class ContactsException : QualaliaException
  {
    private int capacity;
    private int nbToWrite;

    public int Capacity {
      get {
        return capacity;
      }
      set {
        capacity = value;
      }
    } // Capacity

    public int NbToWrite {
      get {
        return nbToWrite;
      }
      set {
        nbToWrite = value;
      }
    } // NbToWrite

    #region Constructors

    public ContactsException()
      : base() {
    }

    /// <summary>
    /// Stores the counts as given and does not compare nbToWrite with capacity. The parameterless
    /// constructor leaves both counts at zero.
    /// </summary>
    public ContactsException(string logMessage, MessageID id, int capacity, int nbToWrite)
      : base(logMessage, id) {
      this.capacity = capacity;
      this.nbToWrite = nbToWrite;
    }

    /// <summary>
    /// Reads the keys that GetObjectData writes. If a key is renamed on only one side, GetInt32
    /// throws during deserialization.
    /// </summary>
    protected ContactsException(SerializationInfo info, StreamingContext context)
      : base(info, context) {
      capacity = info.GetInt32("capacity");
      nbToWrite = info.GetInt32("nbToWrite");
    }

    #endregion Constructors

    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      info.AddValue("capacity", capacity);
      info.AddValue("nbToWrite", nbToWrite);
      base.GetObjectData(info, context);
    }

    public override string ToString() {
      return "ContactsException: " + capacity + " " + nbToWrite + ";ID=" + this.Id + ";Msg=" + this.Message;
    }

  } // ContactsException
} // Galrotro.Data
