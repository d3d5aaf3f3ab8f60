/*
 * Grants the current Windows user full control of a registry key by writing a newly built security
 * descriptor onto it.
 */
using System;
using System.Security.AccessControl;
using Microsoft.Win32;

namespace SystemOptimizer.Helpers
{
	/// <summary>
	/// This class represents the helper class for registry.
	/// </summary>
	public class RegistryHelper
	{
		public static void MakeRegkeyDeletable(RegistryKey rk)
		{
			RegistrySecurity rs = new RegistrySecurity();
			var name = Environment.UserDomainName + "\\" + Environment.UserName;
			RegistryAccessRule rar = new RegistryAccessRule(name, RegistryRights.FullControl, AccessControlType.Allow); 
			rs.AddAccessRule(rar);
			rk.SetAccessControl(rs);
		}
	}
}
