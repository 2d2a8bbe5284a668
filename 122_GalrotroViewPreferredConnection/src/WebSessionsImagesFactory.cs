/*
 * Picks the connection-type image for web session connections from their connected and data state,
 * and pairs it with the shared signal-strength image from the base class.
 */
using Galrotro.Contracts.Model;
using Galrotro.Resources;
using D = Galrotro.Resources.Images;

namespace Galrotro.View.PreferredConnection
{
    sealed class WebSessionsImagesFactory : SignalStrengthImagesFactory, IImagesFactory
    {
        // ReSharper disable InconsistentNaming
        static readonly System.Drawing.Image WebSessions_No_Data_70x83 = D.WebSessions_No_Data_70x83;
        /// <summary>
        /// Static readonly, so each resource image is fetched once and shared by every instance of
        /// this factory.
        /// </summary>
        static readonly System.Drawing.Image WebSessions_Connected_No_Data_ani_70x83 = D.WebSessions_Connected_No_Data_ani_70x83;
        static readonly System.Drawing.Image WebSessions_Connected_With_Data_70x83 = D.WebSessions_Connected_With_Data_70x83;

        /// <summary>
        /// Example: a disconnected connection keeps the no-data image; connected without data gets
        /// the animated connected image; connected with data gets the with-data image. HasData is
        /// only checked once IsConnected is true.
        /// </summary>
        public IStandardViewImages CreateImages(IMainConnection mainConnection)
        {
            var connectionTypeImage = WebSessions_No_Data_70x83;
            if (mainConnection.IsConnected)
            {
                connectionTypeImage = WebSessions_Connected_No_Data_ani_70x83;
                if (mainConnection.HasData)
                {
                    connectionTypeImage = WebSessions_Connected_With_Data_70x83;
                }
            }

            var signalStrengthImage = this[mainConnection.ConnectionStrength];

            return new StandardViewImages(connectionTypeImage, signalStrengthImage);
        }
    }
}
