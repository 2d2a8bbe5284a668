/*
 * Takes extra exceptions to record and can alter connection and event data records.
 */
using System;
using Galrotro.Data;

namespace Galrotro.Core.Contracts
{
    public interface IL2RemotingDataManager
    {
        void AddExtraException(Exception extraException);

        void ManipulateData(ConnectionData data);

        void ManipulateData(EventData data);
    }
}
