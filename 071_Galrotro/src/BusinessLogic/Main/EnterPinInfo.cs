/*
 * Holds a PIN string and a flag telling whether it is the second PIN. Both values are fixed by the
 * constructor and can only be read afterwards, because their setters are private.
 */
using Galrotro.BusinessLogic.Exceptions;
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.Data;
using Galrotro.Data.Entities;
using Galrotro.DataAccessor.Access;
using Galrotro.DataAccessor.Entities;
using Galrotro.DataAccessor.Exceptions;
using Galrotro.DataAccessor.Utilities;
using Galrotro.DataAccessor.Utilities.Enumerator;
using Galrotro.DataAccessor.Utilities.XmlEntities;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.DeviceAccess.Factory;
using Galrotro.LanWlanManager;
using Galrotro.Platform;
using Galrotro.ReportingManager;
using Galrotro.Vpn;
using System.Net.Sockets;
using Galrotro.Common;
using Galrotro.Base.Factory;
using Galrotro.Base.Contracts;
using Galrotro.LogEngine;
using Galrotro.SettingsManager;
using Galrotro.SmsContactManager;
using Galrotro.SmsProfileManager;

namespace Galrotro.BusinessLogic.Main
{
    class EnterPinInfo
    {
        internal string Pin { get; private set; }
        internal bool IsPin2 { get; private set; }

        /// <summary>
        /// No check is made on the arguments, so a null or empty PIN is stored as given.
        /// </summary>
        internal EnterPinInfo(string pin, bool isPin2)
        {
            this.Pin = pin;
            this.IsPin2 = isPin2;
        }
    }
}
