/*
 * Lazily builds one process-wide traffic optimiser, chosen from the operator profile settings, and
 * keeps it in a static field. GetTrafficOptimiser reads the settings under a lock and, in Galrotro
 * mode, creates a ByteMobile object. It returns that object itself, or null when nothing was
 * created. The instance members check a static disposed flag and then forward each call to the
 * shared object. Once Finalize has succeeded, every forwarding member, Finalize included, throws.
 */
using System;
namespace Galrotro.DeviceAccess.Internals.TrafficOptimiser
{
    using Galrotro.DataAccessor;
    using Galrotro.DeviceAccess.Contracts;
    using Galrotro.LogEngine;
    using global::Galrotro.Data;
    /// <summary>
    /// ITrafficOptimiser implementation
    /// </summary>
    internal class TrafficOptimiser : ITrafficOptimiser, IUpdateTrafficOptimiser
    {
        /// <summary>
        /// This installation name is passed to the ByteMobile constructor when the Galrotro mode is
        /// chosen.
        /// </summary>
        const string BytemobileInstallationName = "Galrotro Mobile Broadband";
        /// <summary>
        /// Shared ITrafficOptimiser instance
        /// </summary>
        static ITrafficOptimiser trafficOptimiser = null;

        /// <summary>
        /// The flag is static, so it is shared by every instance of this class. One successful
        /// Finalize makes all later calls on any instance throw.
        /// </summary>
        static bool isDisposed = false;

        /// <summary>
        /// Synchronization object for lock
        /// </summary>
        private static readonly object padLock = new object();

        /// <summary>
        /// Returns ITrafficOptimiser instance
        /// </summary>
        /// <returns>ITrafficOptimiser instance</returns>
        public static ITrafficOptimiser GetTrafficOptimiser()
        {
            // The using block disposes the tracer on the normal return and on the exception path
            // alike.
            using (Tracer tracer = new Tracer())
            {
                try
                {
                    // The null check and the creation sit under one lock, so callers racing on the
                    // first call create at most one ByteMobile.
                    lock (padLock)
                    {
                        if (trafficOptimiser == null)
                        {
                            // When the profile disallows the optimiser, nothing is created and the
                            // caller receives null.
                            if (OpcoSettings.Profile.OptimisationClient.Allowed)
                            {
                                switch (OpcoSettings.Profile.OptimisationClient.Use)
                                {
                                    // None mode only traces the mode name and leaves the shared
                                    // field null.
                                    case OptimizationMode.None:
                                        tracer.WriteTraceLine(OpcoSettings.Profile.OptimisationClient.Use.ToString());
                                        break;
                                    case OptimizationMode.Galrotro:
                                        // Galrotro mode creates the ByteMobile helper only when it
                                        // is installed; if it is missing, null is returned and a
                                        // later call tries again.
                                        if (ByteMobile.IsInstalled)
                                        {
                                            trafficOptimiser = new ByteMobile(BytemobileInstallationName);
                                        }
                                        else
                                        {
                                            tracer.WriteTraceLine("Galrotro Mobile Broadband is not installed");                                            
                                        }
                                        break;
                                    // Any mode value other than None or Galrotro is logged as an
                                    // error and also leaves the field null.
                                    default:
                                        tracer.WriteErrorLine("Default " + OpcoSettings.Profile.OptimisationClient.Use.ToString());
                                        break;
                                }
                            }
                            else
                            {
                                tracer.WriteTraceLine("Traffic Optimiser: Allowed by OPCO =  " + OpcoSettings.Profile.OptimisationClient.Allowed.ToString());                                
                            }
                        }
                    }
                    // A non-null instance is reused by later calls without the settings being read
                    // again. A null result lets each later call re-evaluate the settings.
                    return trafficOptimiser;
                }
                catch (Exception exception)
                {
                    // Exceptions from reading settings or constructing ByteMobile are logged, not
                    // propagated. A throwing constructor never reaches the assignment, so the
                    // shared field stays null.
                    tracer.WriteErrorLine(exception);
                    return null;
                }
            }
        }

        /// <summary>
        /// Initializes a new instance
        /// </summary>
        private TrafficOptimiser()
        {            
        }

        /// <summary>
        /// Finalizes traffic optimiser instance
        /// </summary>
        /// <param name="windowsSessionEnding"></param>
        public void Finalize(bool windowsSessionEnding)
        {
            using (Tracer tracer = new Tracer())
            {
                // A second Finalize throws instead of forwarding to the shared optimiser again.
                if (isDisposed)
                {
                    throw new Exception("Already disposed!");
                }                
                // The call is forwarded before the flag is set. If the shared optimiser's Finalize
                // throws, the flag stays false and Finalize can be called again.
                trafficOptimiser.Finalize(windowsSessionEnding);
                isDisposed = true; 
                // Removes this object from the finalization queue once the shared optimiser has
                // been finalized.
                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// Finalizes an instance of the TrafficOptimiser class
        /// </summary>
        ~TrafficOptimiser()
        {
        }

        /// <summary>
        /// Gets if Traffic Optimiser is Active
        /// </summary>
        public bool IsActive
        {
            // The link demand requires the immediate caller to hold unrestricted environment
            // permission when the getter is linked.
            [System.Security.Permissions.EnvironmentPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, Unrestricted = true)]
            get
            {
                using (Tracer tracer = new Tracer())
                {
                    if (isDisposed)
                    {
                        throw new Exception("Already disposed!");
                    }
                    
                    // The result comes straight from the shared instance, so every wrapper reports
                    // the same state.
                    return trafficOptimiser.IsActive;
                }
            }
        }

        /// <summary>
        /// Request ITrafficOptimiser to connect through optimised path
        /// </summary>
        public void PreConnect()
        {
            using (Tracer tracer = new Tracer())
            {
                if (isDisposed)
                {
                    throw new Exception("Already disposed!");
                }                
                // Forwards to the shared optimiser. The order of PreConnect, Start and Stop is
                // left to the caller and the shared implementation.
                trafficOptimiser.PreConnect();
            }
        }

        /// <summary>
        /// Request ITrafficOptimiser to start
        /// </summary>
        public void Start()
        {
            using (Tracer tracer = new Tracer())
            {
                if (isDisposed)
                {
                    throw new Exception("Already disposed!");
                }                
                // The start request goes to the single shared optimiser, so it affects every
                // holder of it.
                trafficOptimiser.Start();
            }
        }

        /// <summary>
        /// Request ITrafficOptimiser to stop
        /// </summary>
        public void Stop()
        {
            using (Tracer tracer = new Tracer())
            {
                if (isDisposed)
                {
                    throw new Exception("Already disposed!");
                }                
                // Stopping does not set the disposed flag, so Start can be forwarded again
                // afterwards.
                trafficOptimiser.Stop();
            }
        }

        /// <summary>
        /// Request ITrafficOptimiser to update
        /// </summary>
        public void Update()
        {
            // Update requires the shared object to also implement IUpdateTrafficOptimiser. The
            // cast throws InvalidCastException when it does not.
            using (Tracer tracer = new Tracer())
            {
                if (isDisposed)
                {
                    throw new Exception("Already disposed!");
                }
                ((IUpdateTrafficOptimiser)trafficOptimiser).Update();
            }
        }
    }
}
