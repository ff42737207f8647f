namespace DrareNo.IXLOG
{
    /// <summary>
    /// This class encapsulates required informations to manage express drivers
    /// including test and installation.
    /// </summary>
    public class DriverPackage
    {
        private readonly string driverDisplayName;
        private readonly string driverKeyName;
        private readonly string driverVersion;
        private readonly string driverExecutable;
        
        /// <summary>
        /// Create a new DriverPackage specifying its legacy version (because of bad setting in 1.0.1 installer).
        /// </summary>
        public DriverPackage(
            string displayName,
            string keyName,
            string version,
            string path,
			string legacyMD5,
			string legacyVersion) : this(displayName, keyName, version, path)
        {
            this.legacyMD5 = legacyMD5;
            this.legacyVersion = legacyVersion;
        }

        private string legacyMD5 = null;
        private string legacyVersion = null;

        /// <summary>
        /// Create a new DriverPackage
        /// </summary>
        /// <param name="displayName">The name of the driver</param>
        /// <param name="keyName">The name of the key that contains the installed version of the driver.</param>
        /// <param name="version">The version to be installed.</param>
        /// <param name="path">The path of the executable to be run to perform installation.</param>
        public DriverPackage(
            string displayName,
            string keyName,
            string version,
            string path)
        {
            driverDisplayName = displayName;
            driverKeyName     = keyName;
            driverVersion     = version;
            driverExecutable  = path;
        }

        /// <summary>
        /// The Driver installer executable path. Could be an msi, or a setup.exe program.
        /// </summary>
        public string DriverExecutable
        {
            get { return driverExecutable; }
        }

        /// <summary>
        /// The embedded driver package version.
        /// </summary>
        public string DriverVersion
        {
            get { return driverVersion; }
        }

        /// <summary>
        /// Gets the name of the driver
        /// </summary>
        public string DriverDisplayName
        {
            get { return driverDisplayName; }
        }

        /// <summary>
        /// The registry key name holding the driver version.
        /// </summary>
        public string DriverKeyName
        {
            get { return driverKeyName; }
        }

        /// <summary>
        /// Test if the specified drivers are the expected.
        /// </summary>
        /// <returns>0 if missing, 1 if present and correct, -1 if present but incorrect version</returns>
        public int    Test()
        {
			// The legacy correction runs only when both legacy values were given. When the stored
			// "driver_md5" matches legacyMD5, ignoring case, the version key is overwritten with
			// legacyVersion. This must happen before the version is read below.
			if(legacyMD5 != null && legacyVersion != null)
			{
				string md5 = RegistryToolkit.ReadValue("driver_md5") as string;
				if (string.Compare(legacyMD5, md5, true) == 0)
				{
					RegistryToolkit.WriteValue(DriverKeyName, legacyVersion);
				}
			}

            // A value that is absent or not a string is treated as a missing driver.
            string installedVersion = RegistryToolkit.ReadValue(DriverKeyName) as string;
            if (installedVersion == null)
                return 0;
            try
            {
                // A result of zero or below returns 1. Only a positive result reports an incorrect
                // version.
                int cmp = Toolkit.CompareVersions(DriverVersion, installedVersion);
                if (cmp <= 0)
                    return 1;
                return -1;
            }
            catch
            { return 0; }
        }

        /// <summary>
        /// Install the specified driver package using embedded installer and record its version number in registry.
        /// </summary>
        /// <returns>True if the process succeed</returns>
        public bool   Install()
        {
            try
            {
                // The version is recorded only if RunElevated returns without throwing. Any
                // exception yields false and leaves the registry key untouched.
                SystemToolkit.RunElevated(DriverExecutable);
                RegistryToolkit.WriteValue(DriverKeyName, DriverVersion);
                return true;
            }
            catch
            { return false; }
        }
    }
}
