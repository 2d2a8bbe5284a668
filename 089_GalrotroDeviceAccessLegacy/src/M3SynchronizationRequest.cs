/*
 * Defines requests that run on SingleThreadActor's worker thread. StopRequest drives shutdown.
 * Each execution before its deadline waits briefly, then re-adds a copy at the queue's tail from a
 * separate background thread, so requests queued behind it get to run. Once the deadline has
 * passed, it puts a QuitRequest at the head of the queue. SendAtCommandRequest passes one AT
 * command string to AtCommandsOnLegacy when executed.
 */
namespace Galrotro.DeviceAccess.Legacy
{
    #region Using Directives

    using System;
    using System.Diagnostics;
    using System.Threading;

    using Galrotro.Base.Contracts;
    using Galrotro.Data;

    #endregion

    /// <summary>
    ///		This class wraps the calling sequence for each middleware call
    /// </summary>
    internal class StopRequest : Request
        {
        #region Fields

        private readonly long quitAfter;
        private readonly SingleThreadActor singleThreadActor;

        #endregion

        /// <summary>
        /// State and callback are passed as null. quitAfter is an absolute TickProvider tick value,
        /// not a duration.
        /// </summary>
        internal StopRequest(SingleThreadActor sta, long quitAfter)
            : base(null, null)
            {
            singleThreadActor = sta;
            this.quitAfter = quitAfter;
            }

        #region Overrides

        internal override void Execute(object state)
            {
            try
                {
                // Example: with quitAfter set to now + 15000, each pass before that tick sleeps
                // 100 ms and requeues. The first execution at or after that tick queues the quit.
                if (TickProvider.GetTickCount() < quitAfter)
                    {
                    // we need a timeout here because
                    //    we may dive in a suspended-thread!
                    Thread.Sleep(100);

                    if (singleThreadActor != null)
                        {
                        // A fresh request with the same deadline is enqueued, not this one. The
                        // enqueue happens on a background thread named "stop" that carries the
                        // current cultures, so this Execute returns without enqueuing from the
                        // worker thread itself.
                        StopRequest request = new StopRequest(singleThreadActor, quitAfter);
                        EnvironmentData.BaseLogger.Log(TraceLevel.Verbose, "StopRequest:->stop");
                        stopThread = new Thread(request.Run);
                        stopThread.Name = "stop";
                        stopThread.IsBackground = true;
                        stopThread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
                        stopThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                        stopThread.Start();
                        }
                    }
                else
                    {
                    EnvironmentData.BaseLogger.Log(TraceLevel.Verbose, "StopRequest:PrioEnqueue");
                    // PrioEnqueue places the QuitRequest ahead of everything still queued, so the
                    // worker loop ends on its next dequeue.
                    singleThreadActor.PrioEnqueue(new QuitRequest());
                    }
                }
            catch (Exception e)
                {
                EnvironmentData.BaseLogger.Log(TraceLevel.Error, e, "StopRequest");
                }
            }

        #endregion

        /// <summary>
        /// Holds only the most recently started stop thread.
        /// </summary>
        private static Thread stopThread;

        internal void Run()
            {
            try
                {
                EnvironmentData.BaseLogger.Log(TraceLevel.Verbose, "StopRequest:Enqueue");
                singleThreadActor.Enqueue(this);
                }
            catch (Exception e)
                {
                EnvironmentData.BaseLogger.Log(TraceLevel.Error, e, "StopRequest: Enqueue");
                }
            }
        }

    /// <summary>
    ///		Sends an AT command
    /// </summary>
    [Serializable]
    internal sealed class SendAtCommandRequest : Request
        {
        #region Fields

        private readonly AtCommandsOnLegacy atCommands;
        private readonly string command;

        #endregion

        #region Public Instance Constructors (On Vmt and IDataCard Interface)

        /// <summary>
        /// XmlSerializer, used by SerializeTest, needs a public parameterless constructor. An
        /// instance built this way has no AT command target and no command.
        /// </summary>
        public SendAtCommandRequest()
            {
            }

        internal SendAtCommandRequest(AtCommandsOnLegacy atCommands, string command, AsyncCallbackEx client, Object state)
            : base(state, client)
            {
            this.atCommands = atCommands;
            this.command = command;
            }

        #endregion

        #region Overrides

        /// <summary>
        /// The state argument is unused. The command runs synchronously on the worker thread that
        /// executes the request.
        /// </summary>
        internal override void Execute(Object state)
            {
            atCommands.SendAtCommand(command);
            }

        #endregion
        }
}
