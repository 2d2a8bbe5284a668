/*
 * Event argument types that pass a connection, a service rank module, or a single program or list
 * of programs from an event raiser to its handlers. Each value is set only in a constructor,
 * because the setters are private.
 */
using System;

using Galrotro.Core.Contracts;
using Galrotro.Base.Contracts;

namespace Galrotro.Contracts.Model
{
  public class ConnectionEventArgs : EventArgs
  {
    public IMainConnection Connection { get; private set; }

    public ConnectionEventArgs(IMainConnection connection)
    {
      Connection = connection;
    }
  }

  public class ServiceEventArgs : EventArgs
  {
    public IL0RankModule ServiceModule { get; private set; }

    public bool Connected { get; private set; }

    public ServiceEventArgs(IL0RankModule connection)
    {
      ServiceModule = connection;
    }
  }

  public class ProgramEventArgs : EventArgs
  {
    public IProgram Program { get; private set; }
    public System.Collections.Generic.IEnumerable<IProgram> Programs { get; private set; }

    /// <summary>
    /// Only Program is set, so Programs stays null for arguments built this way.
    /// </summary>
    public ProgramEventArgs(IProgram program)
    {
      Program = program;
    }

    /// <summary>
    /// Only Programs is set, so Program stays null.
    /// </summary>
    public ProgramEventArgs(System.Collections.Generic.IEnumerable<IProgram> programs)
    {
      Programs = programs;
    }
  }
}
