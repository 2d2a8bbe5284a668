using System;
using System.Security.Permissions;
using Galrotro.Base.Contracts;
using Galrotro.DataAccessor;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.DeviceAccess.Internals.TrafficOptimiser
{
	/// <summary>
	/// class to controll and start the right traffic optimiser applications. Currently it supports
	/// only ByteMobile.
	/// </summary>
	internal class TrafficOptimiser : ITrafficOptimiser, IUpdateTrafficOptimiser
	{
		private const string BytemobileInstallationName = "Galrotro Mobile Broadband";

		/// <summary>
		/// sganleton to the inner optimiser.
		/// </summary>
		private static ITrafficOptimiser trafficOptimiser;

		/// <summary>
		/// Flag to indicate that the object has been disposed
		/// </summary>
		private static bool isDisposed;

		/// <summary>
		/// gets the traffic optimiser.
		///
		/// the inner access is synchonized.
		/// </summary>
		/// <param name="kernel32Api">api for win32 calls.</param>
		/// <returns>the traffic optimiser to use.</returns>
		public static ITrafficOptimiser GetTrafficOptimiser(IWin32Kernel32Dll kernel32Api)
		{
			Tracer tracer = new Tracer();
			try
			{
				lock (padLock)
				{
					// The inner optimiser is created at most once per process, and only under
					// padLock, so concurrent callers share one instance.
					if (trafficOptimiser == null)
					{
						if (OpcoSettings.Profile.OptimisationClient.Allowed)
						{
							switch (OpcoSettings.Profile.OptimisationClient.Use)
							{
								case Galrotro.Data.OptimizationMode.None:
									tracer.WriteTraceLine(OpcoSettings.Profile.OptimisationClient.Use.ToString());
									break;

								case Galrotro.Data.OptimizationMode.ByteMobile:
									// The ByteMobile wrapper is built only after the installation
									// check succeeds, so a missing install leaves the field null.
									if (ByteMobile.IsInstalled(kernel32Api))
									{
										trafficOptimiser =
											new ByteMobile(BytemobileInstallationName, kernel32Api);
									}
									else
									{
										tracer.WriteTraceLine("Galrotro Mobile Broadband is not installed");
									}
									break;

								default:
									tracer.WriteErrorLine("Default " + OpcoSettings.Profile.OptimisationClient.Use.ToString());
									break;
							}
						}
						else
						{
							tracer.WriteTraceLine("Traffic Optimiser: Allowed by OPCO =  "
								+ OpcoSettings.Profile.OptimisationClient.Allowed.ToString());
						}
					}

					// Null is returned when optimisation is not allowed, the mode is None or
					// unknown, or the optimiser is not installed; callers must check for it. A
					// null result is not cached, so the next call evaluates the settings again.
					return trafficOptimiser;
				}
			}
			catch (Exception ex)
			{
				// Any exception while reading the settings or creating the optimiser is logged and
				// reported as null rather than passed to the caller.
				tracer.WriteErrorLine(ex);
				return null;
			}
			finally
			{
				tracer.Dispose();
			}
		}

		/// <summary>
		/// private constructor to prevent any creation.
		/// </summary>
		private TrafficOptimiser()
		{
		}

		/// <summary>
		/// Implemtation of the Dispose pattern
		/// </summary>
		/// <param name="windowsSessionEnding">Boolean that inducates if the application is still running or if it is shutting down</param>
		public void Finalize(bool windowsSessionEnding)
		{
			using (new Tracer())
			{
				// Each forwarding member checks the static disposed flag before it touches the
				// inner optimiser.
				if (isDisposed)
				{
					throw new Exception("Already disposed!");
				}

				// If the inner Finalize throws, isDisposed stays false and a later Finalize tries
				// again.
				trafficOptimiser.Finalize(windowsSessionEnding);

				// The flag is static, so after one Finalize every later call on any instance
				// throws, and the optimiser cannot be used again in this process.
				isDisposed = true;
				// The finaliser is empty, but suppressing it saves the runtime from queueing this
				// object for finalisation.
				GC.SuppressFinalize(this);
			}
		}

		/// <summary>
		/// the destructor
		/// </summary>
		~TrafficOptimiser()
		{
		}

		/// <summary>
		/// Gets a flag to indicate that the object is already in use
		/// </summary>
		public bool IsActive
		{
			[EnvironmentPermission(SecurityAction.LinkDemand, Unrestricted = true)]
			get
			{
				using (new Tracer())
				{
					if (isDisposed)
					{
						throw new Exception("Already disposed!");
					}

					return trafficOptimiser.IsActive;
				}
			}
		}

		/// <summary>
		/// this method should be called befor any internet connection will be established.
		/// </summary>
		public void PreConnect()
		{
			using (new Tracer())
			{
				if (isDisposed)
				{
					throw new Exception("Already disposed!");
				}

				trafficOptimiser.PreConnect();
			}
		}

		/// <summary>
		/// start the traffic optimisation.
		/// </summary>
		public void Start()
		{
			using (new Tracer())
			{
				if (isDisposed)
				{
					throw new Exception("Already disposed!");
				}

				trafficOptimiser.Start();
			}
		}

		/// <summary>
		/// stop the traffic optimization.
		/// </summary>
		public void Stop()
		{
			using (new Tracer())
			{
				if (isDisposed)
				{
					throw new Exception("Already disposed!");
				}

				trafficOptimiser.Stop();
			}
		}

		/// <summary>
		/// Update the traffic optimization settings, currently only user profile and optimziation level.
		/// </summary>
		public void Update()
		{
			using (new Tracer())
			{
				if (isDisposed)
				{
					throw new Exception("Already disposed!");
				}

				((IUpdateTrafficOptimiser)trafficOptimiser).Update();
			}
		}

		/// <summary>
		/// lock object for the synchronized access to the inner optimiser.
		/// </summary>
		private static readonly object padLock = new object();
	}
}
