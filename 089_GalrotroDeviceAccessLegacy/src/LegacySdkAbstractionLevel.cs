/*
 * Exposes one lazily created M3SingleThreadCalls object through several handler interfaces, and
 * starts and stops it. The constructor null-checks and stores five collaborators. The first
 * GetSdkImplementation call passes them to M3SingleThreadCalls.GetObject, under a lock, so
 * concurrent first callers share one instance. Every handler property except LocationHandler
 * returns that instance; LocationHandler returns null.
 */
using System;
using Galrotro.Base.Contracts;
using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.DeviceAccess.Interfaces;

namespace Galrotro.DeviceAccess.Legacy
{
   internal class LegacySdkAbstractionLevel : ILegacySdkAbstractionLevel, ISdkAbstractionLevel
   {
      /// <summary>
      /// The usage of this member is prohibited at the construction phase.
      /// </summary>
      private readonly IL0DelegateHandler delegateHandler;
      private readonly IWin32Cfgmgr32Dll configManager;
      private readonly IL0ProcessToServiceCommunicator communicator;
      private readonly IOpcoIdCorrector opcoIdCorrector;
      private readonly IL1SpeedCalculator speedCalculator;

      private M3SingleThreadCalls sdkImplementation;
      private readonly object sdkImplementationLock;

      /// <summary>
      /// In the startup phase StartSdk is not called: DeviceArrival and then ConnectStart are
      /// signalled with tick count 0, and the result is true. Outside startup, the implementation's
      /// StartSdk result is returned.
      /// </summary>
      public bool StartSdk(bool startupPhase)
      {
         M3SingleThreadCalls _sdkImplementation = GetSdkImplementation();

         if (startupPhase)
         {
            _sdkImplementation.Signal(OpCode.DeviceArrival, 0);
            _sdkImplementation.Signal(OpCode.ConnectStart, 0);
            return true;
         }

         return _sdkImplementation.StartSdk();
      }

      public bool StopSdk()
      {
         // Returns true without creating the implementation when none has been created yet.
         return (null == sdkImplementation) || sdkImplementation.StopSdk();
      }

      public IL1AtCommands AtCommands
      {
         get { return GetSdkImplementation(); }
      }

      public IL1UssdCommands UssdCommands
      {
         get { return GetSdkImplementation(); }
      }

      public IL1MobileDeviceAccess MobileDeviceAccess
      {
         get { return GetSdkImplementation(); }
      }

      public IL1PhonebookHandler PhonebookHandler
      {
         get { return GetSdkImplementation(); }
      }

      public IL1SmsHandler SmsHandler
      {
         get { return GetSdkImplementation(); }
      }
      
      public IL1LocationHandler LocationHandler
      {
         get { return null; }
      }

      /// <summary>
      /// The null check and the assignment both sit inside the lock, so two threads cannot each
      /// create an instance.
      /// </summary>
      private M3SingleThreadCalls GetSdkImplementation()
      {
         lock (sdkImplementationLock)
         {
            if (null == sdkImplementation)
            {
               sdkImplementation = M3SingleThreadCalls.GetObject(delegateHandler, configManager, opcoIdCorrector,
                                                                 speedCalculator, communicator);
            }
         
            return sdkImplementation;
         }
      }

      /// <summary>
      /// Each dependency is checked before any field is assigned. An ArgumentNullException names
      /// the first null argument in parameter order.
      /// </summary>
      public LegacySdkAbstractionLevel(IL0DelegateHandler delegateHandler, IWin32Cfgmgr32Dll configManager,
                                        IL0ProcessToServiceCommunicator communicator,
                                        IOpcoIdCorrector opcoIdCorrector, IL1SpeedCalculator speedCalculator)
      {
         if (null == delegateHandler)
         {
            throw new ArgumentNullException("delegateHandler");
         }

         if (null == configManager)
         {
            throw new ArgumentNullException("configManager");
         }

         if (null == communicator)
         {
            throw new ArgumentNullException("communicator");
         }

         if (null == opcoIdCorrector)
         {
            throw new ArgumentNullException("opcoIdCorrector");
         }

         if (null == speedCalculator)
         {
            throw new ArgumentNullException("speedCalculator");
         }

         this.delegateHandler = delegateHandler;
         this.configManager = configManager;
         this.communicator = communicator;
         this.opcoIdCorrector = opcoIdCorrector;
         this.speedCalculator = speedCalculator;
         sdkImplementation = null;
         sdkImplementationLock = new object();
      }
   }
}
