namespace Galrotro.JumplistExecuter
{
    using System;
    using System.Reflection;
    using System.Threading;

    /// <summary>
    /// This class validates if an instance is already running.
    /// </summary>
    public class InstanceValidation : IDisposable
    {
        private readonly Mutex mutexSemaphore;

        private bool isNotInstanziated = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="InstanceValidation" /> class.
        /// </summary>
        public InstanceValidation()
            : this(string.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InstanceValidation"/> class.
        /// </summary>
        /// <param name="name">Name of the instance</param>
        public InstanceValidation(string name)
        {
            isNotInstanziated = false;
            // The mutex name is the assembly name plus the given name, so an empty name gives one
            // mutex per assembly and other names give separate instances.
            string instanceMutexName = Assembly.GetExecutingAssembly().GetName().Name + name;
            // Ownership is requested at creation; isNotInstanziated is true only if this call
            // created the mutex, which also means this thread owns it.
            this.mutexSemaphore = new Mutex(true, instanceMutexName, out this.isNotInstanziated);
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="InstanceValidation" /> class.
        /// </summary>
        ~InstanceValidation()
        {
            // The finalizer runs only if Dispose did not already run, because Dispose suppresses
            // finalization. The finalizer thread does not own the mutex, so a release attempted
            // here fails and is ignored; the mutex is given up when its owning thread ends.
            try
            {
                this.ReleaseMutex();
            }
            catch (ApplicationException)
            {
            }
        }

        /// <summary>
        /// Gets a value indicating whether this is the only running instance of the application.
        /// </summary>
        public bool IsSingleton
        {
            get { return this.isNotInstanziated; }
        }

        private void ReleaseMutex()
        {
            // Only the creating owner may release; releasing a mutex not owned by this thread
            // would throw.
            if (this.isNotInstanziated)
            {
                this.mutexSemaphore.ReleaseMutex();
                // Clearing the flag makes a second release a no-op, so Dispose followed by another
                // release does not release twice.
                this.isNotInstanziated = false;
            }
        }

        /// <summary>
        /// This method was calls/invokes on dispose to close the mutex instance.
        /// </summary>
        public void Dispose()
        {
            this.ReleaseMutex();
            // Close runs after the release so that the owned mutex is given up before its handle
            // is closed.
            this.mutexSemaphore.Close();
            GC.SuppressFinalize(this);
        }
    }
}
