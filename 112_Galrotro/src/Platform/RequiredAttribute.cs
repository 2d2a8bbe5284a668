using System;

namespace Galrotro.Platform
{
    /// <summary>
    /// Set on a plug-in assembly: the conditions that must hold before QualaliaPlugin.Execute runs
    /// the plug-in, and what to do when one fails (ShowMessage throws a message, Byepass skips the
    /// run quietly). Read by <see cref="Attributes.GetAttribute"/>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false)]
    public sealed class RequiredAttribute : Attribute
    {
        /// <summary>
        /// RequiredAttribute
        /// </summary>
        /// <param name="any">Some network interface must be up.</param>
        /// <param name="sms">The SIM must be accessible.</param>
        /// <param name="wwan">A WWAN service must be connected.</param>
        /// <param name="networkAvailable">A network must be available.</param>
        public RequiredAttribute(bool any, bool sms, bool wwan, bool networkAvailable)
        {
            this.Any = any;
            this.SMS = sms;
            this.WWAN = wwan;
            this.NetworkAvailable = networkAvailable;
        }

        /// <summary>
        /// Any network interface must be up.
        /// </summary>
        public bool Any { get; set; }

        /// <summary>
        /// The SIM must be accessible.
        /// </summary>
        public bool SMS { get; set; }

        /// <summary>
        /// A WWAN service must be connected.
        /// </summary>
        public bool WWAN { get; set; }

        /// <summary>
        /// A network must be available.
        /// </summary>
        public bool NetworkAvailable { get; set; }

        /// <summary>
        /// A failed condition cancels the run without a message.
        /// </summary>
        public bool Byepass { get; set; }

        /// <summary>
        /// A failed condition is shown as a message (QualaliaException).
        /// </summary>
        public bool ShowMessage { get; set; }

        public override string ToString()
        {
            return "Required Any=" + this.Any + ";SMS=" + this.SMS + ";WWAN=" + this.WWAN + ";Network=" + this.NetworkAvailable
                + ";Byepass=" + this.Byepass + ";ShowMessage=" + this.ShowMessage;
        }
    }
}
