/*
 * Presents the device manager to callers. Each public request is handed to the owning SdkHandling
 * together with this instance and the caller's state object. The owner later reports outcomes
 * through the internal Trigger methods, which pass the matching event's handlers to
 * DelegateHandler.AsyncInvoke. Start, Stop, Pause, Resume, device selection and listing device
 * descriptions each pair with one event, and completions that carry data pass it alongside the
 * request result.
 */
using System;
using System.Collections.Generic;
using Galrotro.Jalnetia.Contracts;

namespace CommonObjects.Level1
{
	internal class JalnetiaManager : IJalnetiaManager
	{
		private readonly SdkHandling parent;

		public Version ContractsVersion { get; private set; }

		public void Start(object state)
		{
			parent.ManagerStart(this, state);
		}

		/// <summary>
		/// Same as Start(state), but passes a device instance id to a separate overload on the
		/// owner.
		/// </summary>
		public void Start(string deviceInstanceId, object state)
		{
			parent.ManagerStart(this, deviceInstanceId, state);
		}

		public void Stop(object state)
		{
			parent.ManagerStop(this, state);
		}

		public void Pause(object state)
		{
			parent.ManagerPause(this, state);
		}

		public void Resume(object state)
		{
			parent.ManagerResume(this, state);
		}

		public void SelectDevice(string deviceInstanceId, object state)
		{
			parent.ManagerSelectDevice(this, deviceInstanceId, state);
		}

		public void GetDeviceDescriptions(object state)
		{
			parent.ManagerGetDeviceDescriptions(this, state);
		}

		public event JalnetiaActionWithResult<IList<IJalnetiaDeviceDescription>> OnStart;

		public event JalnetiaActionWithResult<IList<IJalnetiaDeviceDescription>> OnGetDeviceDescriptions;

		public event JalnetiaActionWithResult<IJalnetiaDevice> OnDeviceSelected;

		public event JalnetiaActionWithResult<IJalnetiaDevice> OnResume;

		public event Action<IJalnetiaRequestResult> OnStop;

		public event Action<IJalnetiaRequestResult> OnPause;

		internal void TriggerOnDeviceSelected(IJalnetiaDevice device, IJalnetiaRequestResult result)
		{
			DelegateHandler.AsyncInvoke<IJalnetiaDevice>(OnDeviceSelected, device, result);
		}

		internal void TriggerOnGetDeviceDescriptions(IList<IJalnetiaDeviceDescription> deviceInfoList, IJalnetiaRequestResult result)
		{
			DelegateHandler.AsyncInvoke<IList<IJalnetiaDeviceDescription>>(OnGetDeviceDescriptions, deviceInfoList, result);
		}

		internal void TriggerOnPause(IJalnetiaRequestResult result)
		{
			DelegateHandler.AsyncInvoke<IJalnetiaRequestResult>(OnPause, result);
		}

		/// <summary>
		/// Resume reports a device alongside the result, unlike Pause, which reports only the
		/// result.
		/// </summary>
		internal void TriggerOnResume(IJalnetiaDevice device, IJalnetiaRequestResult result)
		{
			DelegateHandler.AsyncInvoke<IJalnetiaDevice>(OnResume, device, result);
		}

		internal void TriggerOnStart(IList<IJalnetiaDeviceDescription> deviceInfoList, IJalnetiaRequestResult result)
		{
			DelegateHandler.AsyncInvoke<IList<IJalnetiaDeviceDescription>>(OnStart, deviceInfoList, result);
		}

		internal void TriggerOnStop(IJalnetiaRequestResult result)
		{
			DelegateHandler.AsyncInvoke<IJalnetiaRequestResult>(OnStop, result);
		}

		/// <summary>
		/// A null parent is rejected at once because every request method dereferences it.
		/// </summary>
		internal JalnetiaManager(SdkHandling parent)
		{
			if (parent == null)
			{
				throw new ArgumentNullException("parent");
			}
			this.parent = parent;
			this.ContractsVersion = new Version("2.0.5.0");
		}
	}
}
