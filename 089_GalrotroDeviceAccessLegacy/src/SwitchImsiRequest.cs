/*
 * Wraps an IMSI switch as a serializable Request: the internal constructor keeps the requested
 * IMSI type and hands the state and callback to the base class, and Execute calls
 * SingleThreadActor.MIII.SwitchImsi and stores the returned status in SwitchStatus.
 */
namespace Galrotro.DeviceAccess.Legacy
{
    #region Using Directives

    using System;

    using Galrotro.Data;

    #endregion

    [Serializable]
    internal sealed class SwitchImsiRequest : Request
    {
        #region Fields
        private readonly ImsiType imsiType;
        #endregion

        #region Properties
        public SwitchStatus SwitchStatus { get; private set; }
        #endregion

        #region Construction
        /// <summary>
        /// Leaves imsiType at its default value and supplies no callback or state to the base
        /// class.
        /// </summary>
        public SwitchImsiRequest()
        {
        }

        internal SwitchImsiRequest(ImsiType imsiType, AsyncCallbackEx client, object state)
            : base(state, client)
        {
            this.imsiType = imsiType;
        }
        #endregion

        #region Implements
        /// <summary>
        /// The state argument is not used; SwitchStatus holds its default until this method has
        /// run.
        /// </summary>
        internal override void Execute(object state)
        {
            this.SwitchStatus = SingleThreadActor.MIII.SwitchImsi(this.imsiType);
        }
        #endregion
    }
}
