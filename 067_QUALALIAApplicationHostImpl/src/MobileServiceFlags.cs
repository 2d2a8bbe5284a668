/*
 * Declares a bit-flag enumeration whose members can be combined with bitwise OR and tested with
 * bitwise AND.
 */
using System;

using Galrotro.Base.Contracts;
using Galrotro.Contracts.Model;
using Galrotro.Contracts.Presenter;
using Galrotro.Contracts.Adapter;
using Galrotro.Contracts.Common.Devices;
using Galrotro.Core.BusinessEntityProvider;
using Galrotro.DataAccessor;
using Galrotro.Core.Interfaces;
using Galrotro.ReportingManager;
using System.Timers;
using Galrotro.Core.BusinessLogic;
using Galrotro.InstanceProvider.Impl;
using Galrotro.Contracts.Common.Startup;

namespace QUALALIA.ApplicationHost.Impl
{
    [Flags]
    enum MobileServiceFlags
    {
        None = 0x0000,
        /// <summary>
        /// Each member holds its own bit, so Mobile | WebSession gives 0x0003, while None stays
        /// zero and sets no bit.
        /// </summary>
        Mobile = 0x0001,
        WebSession = 0x0002
    }
}
