using Galrotro.LogEngine;

namespace Galrotro.SmsContactManager
{
    /// <summary>
    /// This classe can manage personal folders (views) to be displayed from the GUI,
    /// just like the Inbox or Outbox. But It's only a dynamic list of folders, this means
    /// that unlike Inbox, this collection contains objects of type string.
    /// </summary>
    public sealed class PersonalFolders
    {
        /// <summary> Maximum number of personal folder </summary>
        private const int MaxNumberOfPersonalFolders = 3;

        /// <summary>  Add a new View to the collection </summary>
        /// <param name="folderName">view name</param>
        public void Add(string folderName)
        {
            // Count greater than 2 means three folders already exist, so at most three can be
            // stored.
            if (this.Count() > MaxNumberOfPersonalFolders-1)
            {
                // The folder name is passed as the parameter name of the exception, not as its
                // value.
                throw new System.ArgumentOutOfRangeException(folderName, "Too much PersonalFolders!");
            }
            DatabaseFunctions.InsertPersonalFolder(folderName);
        }

        /// <summary>  Remove a di collection </summary>
        /// <param name="folderName">view name</param>
        public void Remove(string folderName)
        {
            // The database is the only storage; this class keeps no state of its own.
            DatabaseFunctions.DeletePersonalFolder(folderName);
        }

        /// <summary>  Number of personal folders </summary>
        public int Count()
        {
            return DatabaseFunctions.GetNumberOfPersonalFolders();
        }

        /// <summary> A boolean which check if the view exist in collection </summary>
        public bool Exist(string folderName)
        {
            return DatabaseFunctions.PersonalFolderExist(folderName);
        }

        /// <summary>  Indexer of personal folders . The index starts from 1.
        /// According the number of the personal folders, a personal folder must key with a index;
        /// if you have 3 personal folders, you must use index 1, 2 or 3  
        /// if you have 1 personal folders, you must use index 1
        /// </summary>
        /// <param name="index">Int index of personal folders if persFolder let 1 else NULL</param>
        public string this[int index]
        {
            get
            {
                // Indexes above the maximum are rejected before the database is queried for the
                // count.
                if (index > MaxNumberOfPersonalFolders)
                {
                    throw new System.ArgumentOutOfRangeException("index", "Too much PersonalFolders!");
                }
                int nbOfPersFolder = this.Count();
                // Indexes 0 and below are not checked here and go straight to the list lookup.
                if (index > nbOfPersFolder)
                {
                    throw new System.ArgumentOutOfRangeException("index", "More than " + nbOfPersFolder.ToString() + " PersonalFolders!");
                }
                // The index is 1-based, so index 1 reads the first element of the returned list.
                return DatabaseFunctions.GetPersonalFolders()[index - 1]; 
            }
        }
    }
}
