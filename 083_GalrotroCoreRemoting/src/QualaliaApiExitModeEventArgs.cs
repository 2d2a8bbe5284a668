using System;
using Galrotro.Data;

namespace Galrotro.Core.Remoting
{
    public sealed class QualaliaApiExitModeEventArgs : EventArgs
    {
        private QualaliaExitMode exit;
        public QualaliaExitMode Exit { get { return this.exit; } set { this.exit = value; } }

        /// <summary>
        /// A new instance defaults to DefaultSilent until Exit is set.
        /// </summary>
        public QualaliaApiExitModeEventArgs() { this.exit = QualaliaExitMode.DefaultSilent; }

        public override string ToString() { return this.exit.ToString(); }
    }
}
