using System;
using Galrotro.Data;

namespace Galrotro.Core.Remoting
{
    public sealed class QualaliaApiActionEventArgs : EventArgs
    {
        private QualaliaAction action;
        public QualaliaAction Action { get { return this.action; } set { this.action = value; } }

        /// <summary>
        /// A new instance defaults to None until Action is set.
        /// </summary>
        public QualaliaApiActionEventArgs() { this.action = QualaliaAction.None; }

        public override string ToString() { return this.action.ToString(); }
    }
}
