using RalnoRen;

namespace RalnoRen
{
    /// <summary>
    /// Refresh State class, used to determine the current auto-refresh state of MyLocation
    /// </summary>
    public class RefreshState
    {
        /// <summary>
        /// Defaults to true through the parameterless constructor.
        /// </summary>
        private bool _state;
        /// <summary>
        /// Create instance of the RefreshState class
        /// </summary>
        /// <param name="initialState">Initial refresh state</param>
        public RefreshState(bool initialState)
        {
            _state = initialState;
        }
        /// <summary>
        /// Create instance of the RefreshState class, setting the initial state to true
        /// </summary>
        public RefreshState()
        {
            _state = true;
        }
        /// <summary>
        /// get current state
        /// </summary>
        public bool State
        {
            get { return _state; }
        }
        /// <summary>
        /// Flip the current state from true to false, or from false to true
        /// </summary>
        public void FlipState()
        {
            _state = !_state;
        } 
    }
}
