/*
 * Keeps one replaceable implementation of T behind a ReaderWriterLock, which derived wrappers read
 * under reader locks. Replacing it takes the writer lock. The old implementation's events are
 * detached through UnregisterEvents before it is dropped, and then the new one is stored and
 * attached through RegisterEvents, with each step logged.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Galrotro.Base.Contracts;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.DeviceAccess.Factory
{
  internal abstract class IndependentBase<T>
  {
    protected readonly IL0DelegateHandler delegateHandler;
    protected readonly ReaderWriterLock interfaceLock;
    protected T sdkDependentInterface;

    protected abstract void RegisterEvents();
    protected abstract void UnregisterEvents();

    internal IndependentBase()
    {
      interfaceLock = new ReaderWriterLock();
      sdkDependentInterface = default(T);
    }

    internal IndependentBase( IL0DelegateHandler delegateHandler )
      : this()
    {
      if( delegateHandler == null )
      {
        throw new ArgumentNullException( "delegateHandler" );
      }

      this.delegateHandler = delegateHandler;
    }

    internal virtual void SetSdkDependentInterface( T sdkInterface )
    {
      // Waits until every wrapper call that holds a reader lock has released it, so no call runs
      // against a half-swapped implementation.
      interfaceLock.AcquireWriterLock( Timeout.Infinite );

      try
      {
        var isInterfaceNull = sdkDependentInterface == null;
        var isNewInterfaceNull = sdkInterface == null;
        // If both are null, or both hold the same instance by Equals, nothing changes, so the same
        // handlers are never registered twice.
        if( isInterfaceNull == isNewInterfaceNull )
        {
          if( isInterfaceNull )
          {
            return;
          }

          if( sdkDependentInterface.Equals(sdkInterface) )
          {
            return;
          }
        }

        // Passing null only removes the current implementation, after which the wrappers fall back
        // to their cached results.
        if( isInterfaceNull == false )
        {
          UnregisterEvents();
          sdkDependentInterface = default(T);
          DeviceAccessFactory.FactoryLogger.Log( TraceLevel.Info, "Old {0} is removed" , typeof( T ) );
        }

        if( isNewInterfaceNull == false )
        {
          sdkDependentInterface = sdkInterface;
          RegisterEvents();
          DeviceAccessFactory.FactoryLogger.Log( TraceLevel.Info , "New {0} is added" , typeof( T ) );
        }
      }
      finally
      {
        interfaceLock.ReleaseWriterLock();
      }
    }
  }
}
