namespace QUALALIA.ConnectionServices.InterfaceWrapper.WwanWrapper
{
    /// <summary>
    /// One operator found by a network search, as passed to OperatorInfoReady. An OperatorId of 0
    /// marks an entry without a numeric operator.
    /// </summary>
    public struct MOperatorInfo
    {
        /// <summary>
        /// Numeric operator id (MCC and MNC).
        /// </summary>
        public int OperatorId { get; internal set; }

        /// <summary>
        /// Long operator name as the network sends it.
        /// </summary>
        public string LongName { get; internal set; }

        /// <summary>
        /// Whether the operator is available, current or forbidden.
        /// </summary>
        public OpInfoStat Status { get; internal set; }

        /// <summary>
        /// Radio access technology of the operator entry.
        /// </summary>
        public OpInfoAct AccessTech { get; internal set; }
    }
}
