using System;

namespace Galrotro.Platform
{
    #region UpdateFrequency

    /// <summary>
    /// UpdateFrequency
    /// </summary>
    public enum UpdateFrequency
    {
        /// <summary>
        /// Never update
        /// </summary>
        Never = 0,
        /// <summary>
        /// Daily Update
        /// </summary>
        Daily = 1,
        /// <summary>
        /// Always update
        /// </summary>
        Always = 2
    }
    #endregion UpdateFrequency

    #region UpdateRoaming

    /// <summary>
    /// Defines when update is required
    /// </summary>
    public enum UpdateRoaming
    {
        /// <summary>
        /// do not update when roaming
        /// </summary>
        No = 0,
        /// <summary>
        /// update only when roaming
        /// </summary>
        Yes = 1,
        /// <summary>
        /// always update
        /// </summary>
        Always = 2
    }

    #endregion UpdateRoaming

    #region UpdateType

    /// <summary>
    /// update channel
    /// </summary>
    public enum UpdateType
    {
        /// <summary>
        /// SMS
        /// </summary>
        SMS = 0,
        /// <summary>
        /// USSD
        /// </summary>
        USSD = 1,
        /// <summary>
        /// WebService;
        /// </summary>
        WebService = 2
    }
    #endregion UpdateType

    #region WsParamType

    /// <summary>
    /// Defines the WS Param Type
    /// </summary>
    public enum WsParamType
    {
        /// <summary>
        /// String
        /// </summary>
        String = 0,
        /// <summary>
        /// Integer
        /// </summary>
        Integer = 1,
        /// <summary>
        /// Boolean
        /// </summary>
        Boolean = 2,
        /// <summary>
        /// Decimal
        /// </summary>
        Decimal = 3,
        /// <summary>
        /// DateTime
        /// </summary>
        DateTime = 4
    }
    #endregion WsParamType
}
