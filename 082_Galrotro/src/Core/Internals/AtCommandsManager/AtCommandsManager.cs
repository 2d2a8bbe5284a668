using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.Core.Internals.AtCommandsManager
{
    /// <summary>
    /// Class to manage the AtCommandsManager
    /// </summary>
    internal class AtCommandsManager : IAtCommands, IAtQueue
    {
        /// <summary>
        /// Every manager shares the one queue object, so queue ids are global across them.
        /// </summary>
        private readonly AtCommandsAndAtQueue atCommandsAndAtQueue;

        /// <summary>
        /// Initializes a new instance of the <see cref="AtCommandsManager" /> class.
        /// </summary>
        /// <param name="atCommands">The AT commands.</param>
        internal AtCommandsManager(IL1AtCommands atCommands)
        {
            this.atCommandsAndAtQueue = AtCommandsAndAtQueue.GetObject(atCommands);
        }


        #region IAtCommands Members
        /// <summary>
        /// Sends the AT command.
        /// </summary>
        /// <param name="atCommand">The AT command.</param>
        public void SendATCommand(string atCommand)
        {
            this.atCommandsAndAtQueue.SendATCommand(atCommand);
        }

        #endregion

        #region IAtQueue Members

        /// <summary>
        /// Creates the AT queue.
        /// </summary>
        /// <param name="id">The ID.</param>
        public void CreateAtQueue(string id)
        {
            // Throws once five queues exist; there is no check that the id is unique.
            this.atCommandsAndAtQueue.CreateAtQueue(id);
        }

        /// <summary>
        /// Reads the AT queue.
        /// </summary>
        /// <param name="id">The ID.</param>
        public string[] ReadAtQueue(string id)
        {
            // Reading drains the queue, so two readers of one id each see only part of the lines.
            return this.atCommandsAndAtQueue.ReadAtQueue(id);
        }

        /// <summary>
        /// Closes the AT queue.
        /// </summary>
        /// <param name="id">The ID.</param>
        public void CloseAtQueue(string id)
        {
            // Throws ArgumentException for an unknown id, but returns silently when there is no
            // device access.
            this.atCommandsAndAtQueue.CloseAtQueue(id);
        }

        #endregion
    }
}
