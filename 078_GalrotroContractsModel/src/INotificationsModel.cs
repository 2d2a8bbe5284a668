/*
 * Extends the options model with one read-write setting that holds a Notifications.Show value.
 */
using Galrotro.Data;
using Galrotro.Data.MobileConnectProfile;
using Galrotro.Contracts.Common;

namespace Galrotro.Contracts.Model
{
    public interface INotificationsModel : IOptionsModel 
    {
        Notifications.Show Notifications { get; set;}
    }
}
