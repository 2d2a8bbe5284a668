/*
 * Forwards AT command sending and the creation, reading and closing of id-keyed AT queues to one
 * AtCommandsAndAtQueue object. That object is obtained when the manager is constructed, and the
 * manager adds no logic of its own.
 */
using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.Core.Internals.AtCommandsManager
{
    /// <summary>
    /// implements the managing of at commands
    /// and at Queues
    /// </summary>
    internal class AtCommandsManager : IAtCommands, IAtQueue
    {
        #region Fields (1) 

        /// <summary>
        /// Every call is forwarded to this object. GetObject supplies it for the IL1AtCommands
        /// passed to the constructor.
        /// </summary>
        private readonly AtCommandsAndAtQueue atCommandsAndAtQueue;

        #endregion Fields 

        #region Constructors (1) 

        internal AtCommandsManager(IL1AtCommands atCommands)
	    {
            atCommandsAndAtQueue = AtCommandsAndAtQueue.GetObject(atCommands);
        }
        #endregion Constructors 

        #region Methods (4) 

        // Public Methods (4) 

        public void SendATCommand(string atCommand)
        {
            atCommandsAndAtQueue.SendATCommand(atCommand);
        }

        public void CreateAtQueue(string id)
        {
            atCommandsAndAtQueue.CreateAtQueue(id);
        }

        public string[] ReadAtQueue(string id)
        {
            return atCommandsAndAtQueue.ReadAtQueue(id);
        }

        public void CloseAtQueue(string id)
        {
            atCommandsAndAtQueue.CloseAtQueue(id);
        }



        #endregion Methods 
    }
}
