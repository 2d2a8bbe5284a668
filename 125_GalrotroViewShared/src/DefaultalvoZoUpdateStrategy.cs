/*
 * Sets a connection link's state from the connection's state and router flag; the service type is
 * passed in at construction, so one class can serve several modes.
 */
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Data;

namespace Galrotro.View.Shared
{
    public class DefaultalvoZoUpdateStrategy : SpecialConnectionStateLinkUpdateStrategyBase, ILinkUpdateStrategy
    {
        public ServiceType Mode
        {
            get;
            private set;
        }

        public DefaultalvoZoUpdateStrategy(ServiceType mode)
        {
            this.Mode = mode;
        }

        public void UpdateFrom(IMainConnection connection)
        {
            this.Reset();

            // Text defaults to the connection name and keeps it unless the router case below
            // replaces it.
            this.Text = connection.ConnectionName;

            // Both state checks return early, so the router check runs only when neither matches;
            // with no match and no router the link stays hidden.
            if (connection.State == State.SimLockOrPukErrorMobileDevice)
            {
                this.SpecialState = SpecialState.PinRequired;
                this.Visible = true;
                return;
            }

            if (connection.State == State.DeviceLocked)
            {
                this.SpecialState = SpecialState.DeviceLocked;
                this.Visible = true;
                return;
            }

            if (connection.IsRouter)
            {
                this.SpecialState = SpecialState.WebApplication;
                this.Visible = true;
                this.Text = connection.ServiceTypeName;
            }
        }
    }
}
