using System;
using System.Runtime.InteropServices;

using Telviro.Common.Base.BasicTypes;

namespace Telviro.Common.Base.Utils
{
	/// <summary>
	/// Implements the OS service installing/uninstalling calls.
	/// </summary>
	public class CServiceInstall
	{
		//Service manager
		private const int SC_MANAGER_CREATE_SERVICE = 0x0002;
		//service type
		private const int SERVICE_WIN32_OWN_PROCESS = 0x00000010;
		//error control severity
		private const int SERVICE_ERROR_NORMAL = 0x00000001;
		//generic rights code
		private const int STANDARD_RIGHTS_REQUIRED = 0xF0000;
		private const int GENERIC_WRITE = 0x40000000;
		//right needed to delete a service
		private const int DELETE = 0x10000;
		//service access rights
		private const int SERVICE_QUERY_CONFIG = 0x0001;
		private const int SERVICE_CHANGE_CONFIG = 0x0002;
		private const int SERVICE_QUERY_STATUS = 0x0004;
		private const int SERVICE_ENUMERATE_DEPENDENTS = 0x0008;
		private const int SERVICE_START = 0x0010;
		private const int SERVICE_STOP = 0x0020;
		private const int SERVICE_PAUSE_CONTINUE = 0x0040;
		private const int SERVICE_INTERROGATE = 0x0080;
		private const int SERVICE_USER_DEFINED_CONTROL = 0x0100;
		/// <summary>
		/// The rights combine to 0xF01FF: the standard required rights plus the nine service rights
		/// from 0x001 to 0x100.
		/// </summary>
		private const int SERVICE_ALL_ACCESS = (STANDARD_RIGHTS_REQUIRED | SERVICE_QUERY_CONFIG | SERVICE_CHANGE_CONFIG | SERVICE_QUERY_STATUS | SERVICE_ENUMERATE_DEPENDENTS | SERVICE_START | SERVICE_STOP | SERVICE_PAUSE_CONTINUE | SERVICE_INTERROGATE | SERVICE_USER_DEFINED_CONTROL);
		//type of service start
		private const int SERVICE_DEMAND_START = 0x00000003;	// started by the StartService function

		//import of standard OS API functions needed to install/uninstall a service
		//Win32 API functions these are in the advapi32.ddl
		[DllImport("advapi32.dll", EntryPoint = "OpenSCManager")]
		private static extern IntPtr OpenSCManager(string i_sMachineName, string i_sDatabaseName, int i_nDesiredAccess);

		[DllImport("advapi32.dll", EntryPoint = "CreateService")]
		private static extern IntPtr CreateService(IntPtr i_pnScHandle, string i_sSvcName, string i_sDisplayName, int i_nDesiredAccess, int i_nServiceType, int i_nStartType, int i_nErrorControl, string i_sPathName, string i_sLoadOrderGroup, int i_nTagId, string i_sDependencies, string i_sServiceStartName, string i_sPassword);

		[DllImport("advapi32.dll", EntryPoint = "CloseServiceHandle")]
		private static extern void CloseServiceHandle(IntPtr i_pnScHandle);

		[DllImport("advapi32.dll", EntryPoint = "OpenService", SetLastError = true)]
		private static extern IntPtr OpenService(IntPtr i_pnScHandle, string i_sSvcName, int i_nDesiredAccess);

		[DllImport("advapi32.dll", EntryPoint = "DeleteService")]
		private static extern int DeleteService(IntPtr i_pnSvHandle);

		[DllImport("kernel32.dll", EntryPoint = "GetLastError")]
		public static extern int GetLastError();

		//installs a new service
		public static bool Install(string i_sName, string i_sDisplayedName, string i_sPath, string i_sDepends)
		{
			// null, not an empty string, tells CreateService that the service has no dependencies.
			string sDepends = null;
			// Commas become nulls and one extra null is added, and the marshaler appends the final
			// terminator. "Tcpip,Dhcp" becomes "Tcpip\0Dhcp\0\0" in memory.
			if (!CStringExt.IsNullOrEmpty(i_sDepends))
			{
				//the list of dependencies must end with two null characters
				sDepends = i_sDepends.Replace(',', '\0') + "\0";
			}

			//OpenSCManager
			IntPtr pnScHandle = OpenSCManager(null, null, SC_MANAGER_CREATE_SERVICE);
			// The service is created to start on demand. A null account name makes it run as
			// LocalSystem, and a null password goes with that account.
			if (pnScHandle != IntPtr.Zero)
			{
				//CreateService
				IntPtr pnSvHandle = CreateService(pnScHandle, i_sName, i_sDisplayedName, SERVICE_ALL_ACCESS, SERVICE_WIN32_OWN_PROCESS, SERVICE_DEMAND_START, SERVICE_ERROR_NORMAL, i_sPath,
					null, 0, sDepends, null, null);
				//if service cannot be created - failed, answer false
				if (pnSvHandle == IntPtr.Zero)
				{
					// The manager handle is closed on every path. A false return carries no error
					// detail.
					CloseServiceHandle(pnScHandle);
					return false;
				}
				//answer success
				CloseServiceHandle(pnScHandle);
				CloseServiceHandle(pnSvHandle);
				return true;
			}
			//ScManager failed -> answer false

			return false;
		}

		//uninstalls a service
		public static bool Remove(string i_sName)
		{
			try
			{
				//get the handle to service manager
				IntPtr pnScHandle = OpenSCManager(null, null, GENERIC_WRITE);
				if (pnScHandle != IntPtr.Zero)
				{
					//get service handle
					IntPtr pnSvHandle = OpenService(pnScHandle, i_sName, DELETE);
					if (pnSvHandle != IntPtr.Zero)
					{
						//try to delete service
						int nRet = DeleteService(pnSvHandle);
						//nonzero result - success
						if (nRet != 0)
						{
							// DeleteService only marks the service for deletion. Windows removes
							// it once it is stopped and all handles to it are closed.
							CloseServiceHandle(pnScHandle);
							CloseServiceHandle(pnSvHandle);
							return true;
						}
						//failed -> answer false
						CloseServiceHandle(pnScHandle);
						CloseServiceHandle(pnSvHandle);
						return false;
					}
					//if none service handle -> answer false
					CloseServiceHandle(pnScHandle);
					return false;
				}
				//if none service manager handle -> answer false
				return false;
			}
			catch (Exception)
			{
				// Any exception, such as a failed DLL load, becomes false.
				return false;
			}
		} //end of function
	} //end of class
}
