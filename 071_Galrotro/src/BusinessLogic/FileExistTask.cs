using Galrotro.Core.Contracts;

namespace Galrotro.BusinessLogic
{
    /// <summary>
    /// Represends a task to get 'file is exist' status;
    /// </summary>
    sealed internal class FileExistTask : IFileExistTask
    {
        #region IFileExistTask implementation

        /// <summary>
        /// Gets the full file path;
        /// </summary>
        /// <value>
        /// The full file path.
        /// </value>
        public string FilePath { get; private set; }

        /// <summary>
        /// Gets task result container;
        /// </summary>
        /// <value>
        /// Object implements <see cref="IAnswer">IAnswer</see> interface.
        /// </value>
        public IAnswer Answer { get; private set; }
        #endregion

        /// <summary>
        /// Construct a task object;
        /// </summary>
        /// <param name="filePath">The full file path</param>
        public FileExistTask(string filePath)
        {
            this.FilePath = filePath;
            this.Answer = new Answer();
        }
    }
}
