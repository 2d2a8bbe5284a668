/*
 * Saves a conflicting-application block to a file and loads it back through
 * ConflictingApplicationBlockSerializer, behind one lazily created instance for the whole process.
 * Saving first copies the caller's block into a ConflictingApplicationBlock, so the serializer
 * always gets that concrete type. Loading either returns the block itself or copies its
 * applications into a list the caller supplies. Null arguments throw, while file and format
 * failures become a false result. Only the list-filling load logs the exception.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Galrotro.Base.Contracts;

namespace Galrotro.Base.Internals
{
    internal class ConflictingApplicationHandler : IConflictingApplicationHandler
    {
        #region Properties - Singleton

        /// <summary>
        /// The lock makes the null check and the creation happen as one step, so concurrent first
        /// calls still create only one instance.
        /// </summary>
        public static ConflictingApplicationHandler GetObject()
        {
            lock (singletonLock)
            {
                if (singleton == null)
                {
                    singleton = new ConflictingApplicationHandler();
                }

                return singleton;
            }
        }

        #endregion

        #region Methods - Singleton

        private static readonly object singletonLock;

        private static ConflictingApplicationHandler singleton;

        static ConflictingApplicationHandler()
        {
            singletonLock = new object();
            singleton = null;
        }

        #endregion

        #region Methods - IConflictingApplicationHandler Members

        /// <summary>
        /// StreamWriter overwrites any existing file. If serialization throws partway through, the
        /// method returns false, and whatever was already written stays in the file.
        /// </summary>
        public bool CreateFileAndSaveApplications(string filename, IConflictingApplicationBlock applicationBlock)
        {
            if (filename == null)
            {
                throw new System.ArgumentNullException("filename");
            }

            if (applicationBlock == null)
            {
                throw new System.ArgumentNullException("applicationBlock");
            }

            try
            {
                var serializer = new ConflictingApplicationBlockSerializer();
                var typedApplicationBlock = new ConflictingApplicationBlock(applicationBlock);
                using (var writer = new StreamWriter(filename))
                {
                    serializer.Serialize(writer, typedApplicationBlock);
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool LoadApplications(string filename, out IConflictingApplicationBlock applicationBlock)
        {
            if (filename == null)
            {
                throw new System.ArgumentNullException("filename");
            }

            // This is cleared before the file is checked, so a missing file, or content that is
            // not a ConflictingApplicationBlock, leaves it null along with the false result.
            applicationBlock = null;

            try
            {
                if (File.Exists(filename) == false)
                {
                    return false;
                }

                var serializer = new ConflictingApplicationBlockSerializer();
                using (var reader = new StreamReader(filename))
                {
                    // The as cast gives null for any other deserialized type, and the null check
                    // below turns that into false.
                    applicationBlock = serializer.Deserialize(reader) as ConflictingApplicationBlock;
                }

                if (applicationBlock == null)
                {
                    return false;
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The list is cleared before anything else, so a missing file or content that cannot be
        /// read leaves it empty. A block whose Applications is null counts as success and leaves
        /// the list empty.
        /// </summary>
        public bool LoadApplications(string filename, IList<IConflictingApplicationInfo> applications)
        {
            if (filename == null)
            {
                throw new System.ArgumentNullException("filename");
            }

            if (applications == null)
            {
                throw new System.ArgumentNullException("applications");
            }

            applications.Clear();

            try
            {
                if (File.Exists(filename) == false)
                {
                    return false;
                }

                var serializer = new ConflictingApplicationBlockSerializer();
                ConflictingApplicationBlock internalApplications = null;
                using (var reader = new StreamReader(filename))
                {
                    internalApplications = serializer.Deserialize(reader) as ConflictingApplicationBlock;
                }

                if (internalApplications == null)
                {
                    return false;
                }

                if (internalApplications.Applications == null)
                {
                    return true;
                }

                foreach (var application in internalApplications.Applications)
                {
                    applications.Add(application);
                }

                return true;
            }
            catch (Exception ex)
            {
                // Unlike the other two methods, this one logs the exception before returning
                // false.
                BaseLogger.LogException(ex);
                return false;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// The constructor is protected, so outside this class and its subclasses an instance can
        /// come only from GetObject.
        /// </summary>
        protected ConflictingApplicationHandler()
        {
        }

        #endregion
    }
}
