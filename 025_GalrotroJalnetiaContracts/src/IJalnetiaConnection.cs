namespace Galrotro.Jalnetia.Contracts
{
    /// <summary>
    /// Event shape for values stamped with a tick count, such as those from IJalnetiaTickProvider.
    /// </summary>
    public delegate void JalnetiaActionWithTicks<T>(T obj, long tickCount);

    public delegate void JalnetiaActionWithTicks<T1, T2>(T1 obj1, T2 obj2, long tickCount);

    /// <summary>
    /// Connection statistics; upload and download are unsigned byte-style counters.
    /// </summary>
    public interface IJalnetiaConnection
    {
        //Properties
        
        JalnetiaConnectionState State { get; }

        ulong DataUpload { get; }

        ulong DataDownload { get; }


        //Events

        event JalnetiaActionWithTicks<ulong, ulong> OnDataTransferred;

        event JalnetiaActionWithTicks<JalnetiaConnectionState> OnStateChange;
    }
}
