/*
 * Event data that carries a two-way state and a channel type; both can be set after construction,
 * and the text form joins them.
 */
using System;
using Galrotro.Base.Contracts;

namespace Galrotro.Data
{
  [Serializable]
  public sealed class CompletedEventArgs : EventArgs
  {
    public TwoWayState State { get; set; }
    public ChannelType Type { get; set; }

    public CompletedEventArgs()
    {
      // With no arguments, the state starts as NotStarted on a Standard channel.
      State = TwoWayState.NotStarted;
      Type = ChannelType.Standard;
    }

    public CompletedEventArgs(TwoWayState state, ChannelType type)
    {
      State = state;
      Type = type;
    }

    public override string ToString()
    {
      // Writes the type before the state, so the defaults give "Standard:NotStarted".
      return string.Concat(Type, ":", State);
    }
  }
}
