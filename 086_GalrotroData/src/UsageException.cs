/*
 * Exception that reports a usage value against a limit, with the log message and MessageID passed
 * to QualaliaException. IsShowTime marks whether the numbers are time or data.
 */
using System;
using System.Runtime.Serialization;
using Galrotro.Base.Contracts;

namespace Galrotro.Data
{
  [Serializable]
  public class UsageException : QualaliaException
  {
    private double current;
    private double limit;
    private bool isShowTime;

    public double Current {
      get {
        return current;
      }
      set {
        current = value;
      }
    } // Current

    public double Limit {
      get {
        return limit;
      }
      set {
        limit = value;
      }
    } // Limit

    public bool IsShowTime {
      get {
        return isShowTime;
      }
      set {
        isShowTime = value;
      }
    } // IsShowTime

    #region Constructors

    public UsageException()
      : base() {
    }

    /// <summary>
    /// Only current is rounded to two decimals; for example, 12.3456 becomes 12.35. The limit, and
    /// values set through the properties, are kept as given.
    /// </summary>
    public UsageException(string logMessage, MessageID id, double current, double limit)
      : base(logMessage, id) {
      this.current = Math.Round(current, 2);
      this.limit = limit;
    }

    protected UsageException(SerializationInfo info, StreamingContext context)
      : base(info, context) {
      current = info.GetDouble("current");
      limit = info.GetDouble("limit");
    }

    #endregion Constructors

    /// <summary>
    /// IsShowTime is not written here, so a deserialized instance reports false and ToString labels
    /// it as Data.
    /// </summary>
    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      info.AddValue("current", current);
      info.AddValue("limit", limit);
      base.GetObjectData(info, context);
    }

    public override string ToString() {
      // Only the label differs between time and data; the numbers are printed unformatted in both
      // cases.
      if (isShowTime) {
        return "UsageException(Time): " + current + "/" + limit + ";ID=" + this.Id + ";Msg=" + this.Message;
      } else {
        return "UsageException(Data): " + current + "/" + limit + ";ID=" + this.Id + ";Msg=" + this.Message;
      }
    }

  } // UsageException
} // Galrotro.Data
