using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.View.SecondaryWindows
{
    /// <summary>
    /// The edited profile handed out to be saved; the saver fills in Result.
    /// </summary>
    internal class SaveWlanProfileArguments : ISaveWlanProfileArguments
    {
        public ICreateOrEditWlanProfileArguments Arguments { get; private set; }

        public ISaveWlanProfileResult Result { get; private set; }

        internal SaveWlanProfileArguments(ICreateOrEditWlanProfileArguments arguments)
        {
            this.Arguments = arguments;
            // Result is created here, so it is never null. ProfileIsSaved stays false until set.
            this.Result = new SaveWlanProfileResult();
        }
    }
}
