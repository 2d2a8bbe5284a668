using System;
using System.Security.Principal;
using System.Threading;

namespace Galrotro.Common
{
	/// <summary>
	/// Summary description for AccountHandler.
	/// </summary>
	public static class AccountHandler
	{
		#region Membermethods
		/// <summary>
		/// check if current user account is a guest account
		/// </summary>
		/// <returns>
		/// true = guest account
		/// false = not a guest account
		/// </returns>
		public static bool IsGuestAccount()
		{
			// Setting the policy makes Thread.CurrentPrincipal a WindowsPrincipal, which the cast
			// below needs; the setting applies to the whole AppDomain.
			AppDomain domain = Thread.GetDomain();   
			domain.SetPrincipalPolicy(PrincipalPolicy.WindowsPrincipal);
			WindowsPrincipal principal = (WindowsPrincipal) Thread.CurrentPrincipal;
			return principal.IsInRole(WindowsBuiltInRole.Guest);
		}

		/// <summary>
		/// check if current user account is an admin account
		/// </summary>
		/// <returns>
		/// true = admin account
		/// false = not a admin account
		/// </returns>
		public static bool IsAdminAccount()
		{
			AppDomain domain = Thread.GetDomain(); 
			domain.SetPrincipalPolicy(PrincipalPolicy.WindowsPrincipal);
			// If CurrentPrincipal was set before the policy took effect, it may not be a
			// WindowsPrincipal and the cast throws.
			WindowsPrincipal principal = (WindowsPrincipal) Thread.CurrentPrincipal;
			return principal.IsInRole(WindowsBuiltInRole.Administrator);
		} 

		/// <summary>
		/// check if current user is runs with administrator privileges
		/// </summary>
		/// <returns>
		/// true = admin
		/// false = not admin
		/// </returns>
		public static bool IsElevated()
		{
			bool isAdmin;
			// Reads the process token directly, so under UAC a filtered admin token returns false
			// here; this gives the elevated state rather than group membership.
			WindowsIdentity identity = WindowsIdentity.GetCurrent() ;
			WindowsPrincipal principal = new WindowsPrincipal(identity); 
			isAdmin = principal.IsInRole(WindowsBuiltInRole.Administrator);  

			return isAdmin;
		}
		#endregion
	}
}
