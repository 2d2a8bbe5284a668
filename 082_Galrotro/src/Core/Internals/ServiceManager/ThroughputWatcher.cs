/*
 * Watches a connection's throughput samples and calls idleNotification once each time the
 * connection becomes idle, meaning fewer than idleThreshold bytes moved within the last idleTime
 * seconds. The connection's Changed event adds samples to a list kept in ascending Number order
 * and trimmed of old entries, then runs CheckGotIdle. The timer runs CheckGotIdle again when the
 * oldest recent sample ages out. Both paths lock syncRoot around the list and wasIdle, and
 * Deinitialize unsubscribes and disposes the timer.
 */
using Galrotro.Core.Interfaces;
using Galrotro.LogEngine;

using System;
using System.Diagnostics;
using System.Threading;
using System.Collections.Generic;
using Galrotro.Core.Contracts;
using Galrotro.DeviceAccess.Contracts;
using IConnection = Galrotro.Core.Interfaces.IConnection;


namespace Galrotro.Core.Internals.ServiceManager
{
  using KLT = KnownLoggerType;

  internal class ThroughputWatcher
  {
    public ThroughputWatcher(IConnection connection, Action idleNotification, 
                             long idleTime, long idleThreshold)
    {
      this.connection = connection;
      this.idleNotification = idleNotification;
      this.idleTime = idleTime;
      this.idleThreshold = idleThreshold;
      this.sampleList = new List<ThroughputSample>();
      // This Timer constructor sets no due time, so the timer fires only after CheckGotIdle calls
      // Change.
      this.checkTimer = new Timer( CheckGotIdle );
      
      if( this.connection == null )  
        return;
      
      this.connection.Changed += AcceptThroughputSample;
    }
    
    IConnection Connection { get { return connection ?? Session.nullConnection;} }

    internal void Deinitialize()
    {
      if( connection != null )
      {
        connection.Changed -= AcceptThroughputSample;
        connection = null;
      }      

      if( checkTimer != null )
      {
        checkTimer.Dispose();
        checkTimer = null;
      }

      sampleList        = null;
      idleNotification  = null;
      logger.Log( TraceLevel.Info, "ThroughputWatcher.Deinitialize(): return;" );
    }

    internal bool IsConnectionIdle( bool loggerOn )
    {
      RemoveOldSamples();

      if( sampleList.Count < 1 )
      {
        logger.Log( TraceLevel.Info, "IsConnectionIdle(1): yes; sampleList.Count = 0" );
        return true;
      }

      ThroughputSample sample = sampleList[ sampleList.Count - 1 ];

      if( IsOldSample( sample ) )
      {
        logger.Log( TraceLevel.Info, "IsConnectionIdle(2): yes; sample is old;" );
        return true;
      }

      // With one sample, that sample's own total is used. With more, the oldest kept sample's
      // total is subtracted: oldest 1000, newest 1500 and threshold 1000 give 500, so the
      // connection counts as idle.
      long bytesTransferred = (long)(sample.BytesReceived + sample.BytesTransmitted);

      if( sampleList.Count > 1 )  // => check, if this sample is different
      {
        sample            = sampleList[ 0 ];
        bytesTransferred -= (long)( sample.BytesReceived + sample.BytesTransmitted );
      }

      bool connectionIsIdle = ( bytesTransferred < idleThreshold );
      
      if( loggerOn )
        { logger.Log( TraceLevel.Info,"IsConnectionIdle(3): {0}; bytesTransferred: {1};",
                      connectionIsIdle.ToString(), bytesTransferred.ToString() );
        }
      
      return connectionIsIdle;
    }

    void AddSample( ThroughputSample sample )
    {
      RemoveOldSamples();
      
      // Drops any sample whose Number does not exceed the newest one, which keeps the list
      // ascending and free of duplicates.
      if( sampleList.Count > 0 && sample.Number <= sampleList[ sampleList.Count - 1 ].Number )
        return;
      
      sampleList.Add( sample );
    }

    void RemoveOldSamples()
    {
      int index = 0;

      try
      {
        while( index < sampleList.Count && IsOldSample( sampleList[ index ] )  )
          index++;

        if( index > 0 )
          sampleList.RemoveRange( 0, index - 1 );  // only the last old sample will remain
      }
      catch( Exception ex )
      {
        sampleList.Clear();
        logger.Log( TraceLevel.Warning, "RemoveOldSamples(): => " + ex.ToString() );
      }
    }

    long FirstNewSampleAge()
    {
      int index = 0;

      while( index < sampleList.Count && IsOldSample(sampleList[index] ) )
        index++;

      // When no sample is recent, the full window of idleTime seconds in milliseconds is returned,
      // so CheckGotIdle computes a zero delay and schedules nothing.
      if( index == sampleList.Count )
        return 1000L * idleTime;

      // Age of the oldest recent sample, capped at the window length.
      long age = Platform.Utilities.DurationInMilliseconds( sampleList[ index ].Timestamp );

      if( age > 1000L * idleTime )
        return 1000L * idleTime;
      
      return age;
    }

    bool IsOldSample( ThroughputSample sample )
    {
      return Platform.Utilities.DurationInSeconds( sample.Timestamp ) >= idleTime;
    }
    
    void AcceptThroughputSample( IConnection sender )
    {
      try
      {
        if( ! Connection.IsValidObject )    return;
        if( sender != Connection )                        return;
        lock( syncRoot )
        {
          // A sample numbered 0 discards all history instead of being added.
          if( Connection.Throughput.Number == 0 ) { sampleList.Clear(); return; }
        
          AddSample( Connection.Throughput );
        }
        // Called after the lock is released; CheckGotIdle takes the lock itself.
        CheckGotIdle( null );
      }
      catch( Exception ex ) { logger.Log( TraceLevel.Error, ex ); }
    }

    void CheckGotIdle( object unused )
    {
      try
      {
        bool notify;
        lock( syncRoot )
        {
        bool idle = IsConnectionIdle( false );
        // Notifies only on the change from not idle to idle, not on every idle check.
        notify = idle && ! wasIdle;
        
        if( ! idle )
        {
          // For example, with idleTime 10 and the oldest recent sample 3000 ms old, the timer
          // fires once in 7000 ms, when that sample becomes old.
          long delayMilliseconds = ( 1000L * idleTime ) - FirstNewSampleAge();

          if( delayMilliseconds > 0 )
            checkTimer.Change( delayMilliseconds, -1 );
        }
        
        wasIdle = idle;
        }
        if( notify )
          idleNotification();
      }
      catch( Exception ex ) { logger.Log( TraceLevel.Error, ex ); }
    }

    static Logger         logger  = LoggerProvider.GetKnownLogger( KLT.UNITTEST, "*TPW*" );

    IConnection           connection;
    /// <summary>
    /// Measured in seconds: IsOldSample compares sample ages in seconds, and the timer arithmetic
    /// multiplies by 1000.
    /// </summary>
    readonly long         idleTime;
    readonly long         idleThreshold;

    List<ThroughputSample> sampleList;
    Timer                 checkTimer;
    bool                  wasIdle = false;
    readonly object       syncRoot = new object();
    
    Action                idleNotification;
  }
}
