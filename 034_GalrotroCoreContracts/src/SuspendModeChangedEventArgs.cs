#region using

using System;
using Galrotro.Data;

#endregion

namespace Galrotro.Core.Contracts
{
    /// <summary>
    /// Conatins information about suspend mode changed data
    /// </summary>
    public class SuspendModeChangedEventArgs : EventArgs
    {
        #region Fields

        /// <summary>
        /// A null suspendedMode means suspend mode is off. Any non-null value means it is on,
        /// whatever that value is.
        /// </summary>
        private SwitchingBehaviourMode? suspendedMode;
        private SwitchingBehaviourMode currentMode;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="SuspendModeChangedEventArgs"/> class.
        /// </summary>
        /// <param name="suspendedMode">The suspended mode.</param>
        /// <param name="currentMode">The current mode.</param>
        public SuspendModeChangedEventArgs(SwitchingBehaviourMode? suspendedMode,
            SwitchingBehaviourMode currentMode)
        {
            // The nullable is kept as given, so SuspendMode can tell "not suspended" apart from
            // "suspended in some mode".
            this.suspendedMode = suspendedMode;
            this.currentMode = currentMode;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the value indicating whether suspend mode is enabled
        /// </summary>
        public bool SuspendMode
        {
            // This depends only on whether suspendedMode is present, never on currentMode.
            get { return suspendedMode.HasValue; }
        }

        /// <summary>
        /// Gets the suspended mode value
        /// </summary>
        public SwitchingBehaviourMode SuspendedMode
        {
            // When nothing is suspended, this returns currentMode. With suspendedMode = null and
            // currentMode = M, SuspendMode is false and SuspendedMode is M. Check SuspendMode
            // before reading this value.
            get { return suspendedMode ?? currentMode; }
        }

        /// <summary>
        /// Returns a <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns>A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.</returns>
        /// <filterpriority>2</filterpriority>
        public override string ToString()
        {
            // SuspendedMode is printed only while SuspendMode is true. Otherwise the fallback to
            // currentMode would make the output look as if a mode were suspended.
            return "SuspendModeChangedEventArgs: "
                + "SuspendMode=" + SuspendMode
                + (SuspendMode ? "; SuspendedMode=" + SuspendedMode : "");
        }

        #endregion
    }

    /// <summary>
    /// Contains information about abc method set
    /// </summary>
    public class AbcMethodSetEventArgs : EventArgs
    {
        #region Fields

        private AbcMethodType abcMethod;

        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="AbcMethodSetEventArgs"/> class.
        /// </summary>
        /// <param name="abcMethod">The abc method value.</param>
        public AbcMethodSetEventArgs(AbcMethodType abcMethod)
        {
            this.abcMethod = abcMethod;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the abc method set
        /// </summary>
        public AbcMethodType AbcMethod { get { return abcMethod; } }

        /// <summary>
        /// Returns a <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns>A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.</returns>
        /// <filterpriority>2</filterpriority>
        public override string ToString()
        {
            return "AbcMethodSetEventArgs:"
                + "AbcMethod=" + abcMethod;
        }
        #endregion
    }
}
