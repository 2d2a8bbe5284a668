/*
 * Event data that mixes settable properties with three public fields for client type, prompt info
 * and event type.
 */
using System;

namespace Galrotro.Core.Contracts
{
	public class VpnMessageArgs : EventArgs
	{
		public VpnMessageEnum Message { get; set; }

		public string MessageText { get; set; }

		public ClientType clientType;

		public UserPromptInfo userPromptInfo;

		public VpnEventType eventType;
	}
}
