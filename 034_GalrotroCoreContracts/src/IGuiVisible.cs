/*
 * A named element whose visibility permission can be revoked through ProhibitVisible.
 * INotifyPropertyChanged lets views observe its property changes.
 */
using System.ComponentModel;

namespace Galrotro.Core.Contracts
{
    public interface IGuiVisible : INotifyPropertyChanged
    {
        #region properties

        string Name { get; }

        bool VisibleAllowed { get; }

        #endregion

        #region methods

        void ProhibitVisible();

        #endregion
    }
}
