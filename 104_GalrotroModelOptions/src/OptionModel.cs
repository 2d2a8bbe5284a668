/*
 * Turns Restart and SaveProfile calls into RestartNow and BlSaveProfile events, passing the reset
 * flag as event data. With no subscribers, either call does nothing.
 */
using System;

namespace Galrotro.Model.Options
{
    using Data;
    using Contracts.Adapter;
    using Contracts.Model;

    internal class OptionModel : IOptionModel, IOptionsAdapter
    {
        public event EventHandler RestartNow;

        public event EventHandler<GenericEventArgs<bool>> BlSaveProfile;

        public void Restart()
        {
            if (RestartNow != null)
            {
                RestartNow(this, EventArgs.Empty);
            }
        }

        public void SaveProfile(bool reset)
        {
            if (BlSaveProfile != null)
            {
                BlSaveProfile(this, new GenericEventArgs<bool>(reset));
            }
        }
    }
}
