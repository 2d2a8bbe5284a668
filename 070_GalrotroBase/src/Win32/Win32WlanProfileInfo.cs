/*
 * Holds one stored profile entry: its name plus flags for group-policy and user profiles. The bool
 * accessors marshal as one byte across interop, as in Win32WlanAvailableNetwork. The two flags are
 * independent, so both may be true or both false.
 */
using Galrotro.Base.Contracts;
using System.Runtime.InteropServices;
namespace Galrotro.Base.Win32
{
	internal class Win32WlanProfileInfo : IWin32WlanProfileInfo
	{
		string profileName;
		bool isGroupPolicyProfile;
		bool isUserProfile;

		public virtual string ProfileName
		{
			get
			{
				return profileName;
			}
			set
			{
				profileName = value;
			}
		}                    
		public virtual bool IsGroupPolicyProfile
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return isGroupPolicyProfile;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				isGroupPolicyProfile = value;
			}
		}                    
		public virtual bool IsUserProfile
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return isUserProfile;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				isUserProfile = value;
			}
		}                    
	}


}
