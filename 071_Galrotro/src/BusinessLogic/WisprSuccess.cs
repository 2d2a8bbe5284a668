/*
 * Carries the details of a successful WISPr result as public mutable fields: a success kind, a URL
 * and a number. The class has no logic of its own.
 */
using Microsoft.Win32;
using Galrotro.BusinessLogic.Exceptions;
using Galrotro.BusinessLogic.Main;
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.DeviceAccess.Factory;
using Galrotro.DataAccessor.Utilities;
using Galrotro.Data;
using Galrotro.Base.Factory;
using Galrotro.Base.Contracts;
using Galrotro.LogEngine;
using Galrotro.Common;
using Galrotro.SettingsManager;
using Galrotro.SmsContactManager;

namespace Galrotro.BusinessLogic
{
    class WisprSuccess : WisprResult
    {
        public WisprSuccessType type;
        public string url;

        public int number;
    }
}
