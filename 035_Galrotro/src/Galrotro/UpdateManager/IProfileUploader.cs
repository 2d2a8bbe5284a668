/*
 * Declares one void operation that receives a whole list of profile data items to upload.
 */
using System.Collections.Generic;

using Galrotro.Base.Contracts;

namespace Galrotro.UpdateManager
{
    public interface IProfileUploader
    {
        /// <summary>
        /// Выгрузка профиля
        /// </summary>
        void ProcessUploadProfileData(IList<IProfileDataItem> profileDataItems);
    }
}
