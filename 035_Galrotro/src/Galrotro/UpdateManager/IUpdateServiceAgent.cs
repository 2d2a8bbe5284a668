using System;

using Galrotro.Base.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.UpdateManager
{
    /// <summary>
    /// Connection outcome is reported through the two events; callers subscribe before registering
    /// to receive it.
    /// </summary>
    public interface IUpdateServiceAgent
    {
        /// <summary>
        /// Сервер нотификации успешно установил связь
        /// </summary>
        event Action Out_Connected;

        /// <summary>
        /// Сервер нотификации не смог подключиться
        /// </summary>
        event Action Out_NotConnected;

        /// <summary>
        /// Регистрация в сервере нотификации
        /// </summary>
        void RegisterAtNotificationServer(Tracer tracer);

        /// <summary>
        /// Обработка обновлений
        /// </summary>
        void ProcessUpdate(L0UpdateManagerMode updateMode, Tracer tracer);
    }
}
