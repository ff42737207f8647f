using System;
using System.Runtime.InteropServices;
using System.IO.Ports ;
using System.Text.RegularExpressions;
using DrareNo ;

namespace DrareNo
{
	/// <summary>
	/// Classe presentant les fonctionnalités permettant de manipuler les périphériques usb
	/// </summary>
	public static class UsbToolkit
	{
		#region Déclaration des fonctions importées du dll (win32 probmgr)
		private const int  CR_SUCCESS = 0 ;
		private const int  CR_NO_SUCH_DEVNODE = 13 ;
		private const int DN_REMOVABLE = 0x00004000 ;
		
		/// <summary>
		/// All imports use the ANSI entry points and return CONFIGRET codes, where 0 (CR_SUCCESS)
		/// is success and 13 (CR_NO_SUCH_DEVNODE) is the end-of-list result handled below.
		/// </summary>
		[DllImport ("setupapi.dll", CharSet = CharSet.Ansi, SetLastError = true)]
		private static extern int CM_Request_Device_EjectA (int dnDevInst, ref int pVetoType, System.Text.StringBuilder pszVetoName, int ulNameLength, int ulFlags) ;
		
		[DllImport ("setupapi.dll", CharSet = CharSet.Ansi, SetLastError = true)]
		private static extern int CM_Get_Sibling (ref int pdnDevInst, int DevInst, int ulFlags) ;
		
		[DllImport ("setupapi.dll", CharSet = CharSet.Ansi, SetLastError = true)]
		private static extern int CM_Get_Child (ref int pdnDevInst, int dnDevInst, int ulFlags) ;
		
		[DllImport ("setupapi.dll", CharSet = CharSet.Ansi, SetLastError = true)]
		private static extern int CM_Get_Device_IDA (int dnDevInst, System.Text.StringBuilder Buffer, int BufferLen, int ulFlags) ;
		
		[DllImport ("setupapi.dll", CharSet = CharSet.Ansi, SetLastError = true)]
		private static extern int CM_Get_Device_ID_Size (ref int pulLen, int dnDevInst, int ulFlags) ;
		
		[DllImport ("setupapi.dll", CharSet = CharSet.Ansi, SetLastError = true)]
		private static extern int CM_Get_DevNode_Status (ref int pulStatus, ref int pulProblemNumber, int dnDevInst, int ulFlags) ;
		
		[DllImport ("setupapi.dll", CharSet = CharSet.Ansi, SetLastError = true)]
		private static extern int CM_Locate_DevNodeA (ref int pdnDevInst, string pDeviceID, int ulFlags) ;
		#endregion
		
		/// <summary>
		/// Cette methode éjecte sous windows les périphériques amovibles dont l'identifiant correspond à la pattern.
		/// Par exemple la méthode Eject("USB\XXXXXXX") éjecte tous les éléments USB amovibles
		/// dont l'identifiant de périphérique contient USB\XXXXXXXX
		/// </summary>
		/// <param name="pattern">Expression régulière appliquée à l'identifiant du périphérique</param>
		/// <returns>0 en cas de succés</returns>
		public static int Eject (string pattern)
		{
			Regex myRegex = new Regex(pattern);
			int devInst = 0 ;
			
			// A null device ID with flags 0 locates the root of the device tree, so the walk below
			// covers every device node.
			int ret = CM_Locate_DevNodeA (ref devInst, null, 0) ;
			if (ret != CR_SUCCESS)
				return -1 ;

			return Eject (devInst, myRegex)  ;
		}
		
		/// <summary>
		/// Walks one level of siblings iteratively and recurses into each child, ejecting removable
		/// nodes whose ID matches. Any unexpected error aborts with -1; a failed child recursion or
		/// eject request makes the method return -1 without stopping the walk.
		/// </summary>
		private static int Eject (int deviceInstance, Regex myRegex)
		{
			int status = 0 ;
			int problem = 0 ;
			int result = 0 ;
	        bool found = true ;
			
			while (found)
			{
				// CR_NO_SUCH_DEVNODE is tolerated here, so status and problem keep their previous
				// values for this node.
				int ret = CM_Get_DevNode_Status(ref status, ref problem, deviceInstance, 0) ;
				if (ret == CR_NO_SUCH_DEVNODE)
				{
				} else if (ret != CR_SUCCESS) {
					return -1 ;
				}
				
				int bufferLen = 0 ;
				ret = CM_Get_Device_ID_Size (ref bufferLen, deviceInstance, 0) ;
				if (ret != CR_SUCCESS)
					return -1 ;
				System.Text.StringBuilder deviceID = new System.Text.StringBuilder (10000) ;
				// The buffer holds 10000 characters, and the length passed includes one extra for
				// the terminating null.
				ret = CM_Get_Device_IDA (deviceInstance, deviceID, bufferLen + 1, 0) ;
				if (ret != CR_SUCCESS)
					return -1 ;
				
				// A node that reports a problem is not ejected, but its children and siblings are
				// still visited.
				bool hasProblem = (problem != 0) ;
				
				int childreninstance = 0 ;
				ret = CM_Get_Child (ref childreninstance, deviceInstance, 0) ;
				if (ret == CR_NO_SUCH_DEVNODE)
				{
				} else {
					if (ret != CR_SUCCESS)
						return - 1 ;
					if (Eject (childreninstance, myRegex) != 0)
						result = -1 ;
				}
					
				// The sibling is fetched before the eject request, so the walk can move on even
				// after this node has been removed.
				int siblinginstance = 0 ;
				ret = CM_Get_Sibling (ref siblinginstance, deviceInstance, 0) ;
				if (ret == CR_NO_SUCH_DEVNODE)
				{
					found = false ;
				} else {
					if (ret != CR_SUCCESS)
						return -1 ;
					found = true ;
				}

				if ((status & DN_REMOVABLE) != 0 && !hasProblem)
				{                        
					if (myRegex.IsMatch(deviceID.ToString()))
					{
						int vetotype = 0 ;
						System.Text.StringBuilder vetoname = new System.Text.StringBuilder (1000) ;
						// A failed or vetoed eject is reported through the return value.
						ret = CM_Request_Device_EjectA (deviceInstance, ref vetotype, vetoname, 1000, 0) ;
						if (ret != CR_SUCCESS)
							result = -1 ;
					}
				}

				if (found)
					deviceInstance = siblinginstance;
			}
			return result ;
		}
	}

}
