using System;
using Galrotro.Data;

namespace Galrotro.Core.Remoting
{
    public sealed class QualaliaApiExitModeEventArgs : EventArgs
    {
        private QualaliaExitMode exit;
        public QualaliaExitMode Exit { get { return this.exit; } set { this.exit = value; } }

        /// <summary>
        /// A new instance defaults to None until Exit is set.
        /// </summary>
        public QualaliaApiExitModeEventArgs() { this.exit = QualaliaExitMode.None; }

        public override string ToString() { return this.exit.ToString(); }
    }
}
