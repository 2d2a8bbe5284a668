/*
 * Base taskbar contract that switches the functional tab by name and logs exceptions.
 */
using System;

namespace Galrotro.Contracts.Common
{
    public interface ITaskBarRemoteAccess
    {
        void SetFunction(string functionalTab);

        void LogException(Exception ex);
    }
}
