/*
 * Declares a profile source whose items arrive as a list through the ProfileDataLoaded event,
 * since ProcessLoadProfileData returns nothing.
 */
using System;
using System.Collections.Generic;

using Galrotro.Base.Contracts;

namespace Galrotro.UpdateManager
{
    public interface IProfileDataProvider
    {
        event Action<IList<IProfileDataItem>> ProfileDataLoaded;

        /// <summary>
        /// Загрузка профиля
        /// </summary>
        void ProcessLoadProfileData();
    }
}
