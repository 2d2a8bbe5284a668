using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Galrotro.Common;

namespace RalnoRen
{
    /// <summary>
    /// Class to deal with low level Ux stuff
    /// </summary>
    public class UI
    {

        /// <summary>
        /// Attempt to load any local override OPCO images from Country\OPCO folder
        /// </summary>
        /// <returns> Bitmap image if exists; otherwise null </returns>
        public static Bitmap LoadOpCoImages()
        {
            Bitmap OpCoImage = null; 
            QualaliaSettings qualalia = QualaliaSettings.Instance;
            // Path is InstallPath + "OpCo\<opco> <country>\banner<opco>.png"; InstallPath must end
            // in a separator.
            string ImagePath = qualalia.InstallPath + "OpCo\\" + qualalia.HomeOpCo + " " + qualalia.Country + "\\" + "banner" + qualalia.HomeOpCo + ".png";

            if (File.Exists(ImagePath))
            {
                // The Bitmap keeps the file open while alive.
                OpCoImage = new Bitmap(ImagePath);
            }

            return OpCoImage;
        }

        public static void SetupGpsUiElements(ref Label control)
        {
           control.Text = LanguageMapProxy.GetInstance.GetPhrase("DETECTING_GPS");
        }


        public static void SetupAutoUpdateStatus(ref Label control, RefreshState refreshState)
        {
               // The phrase key is the state's text, "True" or "False", so the language map needs
               // those keys.
               control.Text = LanguageMapProxy.GetInstance.GetPhrase(refreshState.State.ToString());
        }
    }
}
