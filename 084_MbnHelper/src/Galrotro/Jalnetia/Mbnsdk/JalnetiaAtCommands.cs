/*
 * Implements IJalnetiaAtCommands as a thin front for AtCmdWrapper: each method checks for null
 * arguments and forwards the request to the worker queue. Event subscriptions go straight to
 * static events on AtSerCom and AtCmdThread, so handlers attached through any instance are shared
 * by all instances.
 */
using System;
using Galrotro.Jalnetia.Contracts;

namespace Galrotro.Jalnetia.Mbnsdk
{
    class JalnetiaAtCommands : IJalnetiaAtCommands
    {
        public void SendAtCommand(string atCommand, object state)
        {
            if (atCommand == null)
            {
                throw new ArgumentNullException("atCommand");
            }

            if (state == null)
            {
                throw new ArgumentNullException("state");
            }

            // Throws ViaAtCommandsNotStartedException when the AT worker is not running.
            AtCmdWrapper.SendAtCommand(atCommand, state);
        }

        public event JalnetiaActionWithTicks<string> OnAtMonitor
        {
            add { AtSerCom.OnAtMonitor += value; }
            remove { AtSerCom.OnAtMonitor -= value; }
        }

        public event JalnetiaActionWithResult OnStartAtMonitoring
        {
            add { AtCmdThread.OnStartAtMonitoring += value; }
            remove { AtCmdThread.OnStartAtMonitoring -= value; }
        }

        public event JalnetiaActionWithResult OnStopAtMonitoring
        {
            add { AtCmdThread.OnStopAtMonitoring += value; }
            remove { AtCmdThread.OnStopAtMonitoring -= value; }
        }

        public void StartAtMonitoring(object state)
        {
            if (state == null)
            {
                throw new ArgumentNullException("state");
            }

            // Queued like any other request; the worker is expected to raise OnStartAtMonitoring
            // or OnStopAtMonitoring.
            AtCmdWrapper.ATMonitoring(true, state);
        }

        public void StopAtMonitoring(object state)
        {
            if (state == null)
            {
                throw new ArgumentNullException("state");
            }

            AtCmdWrapper.ATMonitoring(false, state);
        }

    }
}
