/*
 * Base for paths built from settings. The constructor stores the settings and then calls the
 * subclass's ConstructFilePath, and GetPath returns the PathString that call stored.
 */
namespace RalnoRen
{
    using System.IO;

    public abstract class Path
    {
        #region Fields

        protected string PathString;

        protected AppSettings Settings;

        #endregion

        #region Constructors

        protected Path(AppSettings settings)
        {
            Settings = settings;
            ConstructFilePath();
        }

        #endregion

        #region Abstract Methods

        public abstract void ConstructFilePath();

        #endregion

        #region Virtual Methods

        public virtual string GetPath()
        {
            return PathString;
        }

        /// <summary>
        /// Leaves Settings and PathString null and builds no path, so GetPath returns null unless a
        /// subclass sets PathString.
        /// </summary>
        protected Path()
        {
        }

        #endregion
    }
}
