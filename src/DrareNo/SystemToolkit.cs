using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace DrareNo
{
    public static class SystemToolkit
    {
        /// <summary>
        /// Machine field of a PE file header.
        /// </summary>
        public enum MachineType : ushort
        {
            Unknown = 0x0,
            I386 = 0x14c,
            IA64 = 0x200,
            AMD64 = 0x8664,
        }

        /// <summary>
        /// The path a native library would be loaded from: the executable's folder first, then the
        /// folders of the PATH. Throws FileNotFoundException when it is in none of them.
        /// </summary>
        public static string DllImportPath(string dll)
        {
            string path = Environment.GetEnvironmentVariable("PATH") ?? "";
            string[] folders = (Application.StartupPath + Path.PathSeparator + path).Split(Path.PathSeparator);
            foreach (string folder in folders)
            {
                if (folder.Length == 0)
                    continue;
                string candidate = Path.Combine(folder, dll);
                if (File.Exists(candidate))
                    return candidate;
            }
            throw new FileNotFoundException("Native library not found", dll);
        }

        public static bool IsOS64Bit()
        {
            return Environment.Is64BitOperatingSystem;
        }

        /// <summary>
        /// Reads the machine type from the PE header of an executable or library.
        /// </summary>
        public static MachineType GetMachineType(string path)
        {
            using (BinaryReader reader = new BinaryReader(File.OpenRead(path)))
            {
                reader.BaseStream.Seek(0x3c, SeekOrigin.Begin);
                reader.BaseStream.Seek(reader.ReadInt32(), SeekOrigin.Begin);
                if (reader.ReadUInt32() != 0x00004550)
                    throw new BadImageFormatException("Not a PE file", path);
                return (MachineType)reader.ReadUInt16();
            }
        }

        public static void Mailto(string to, string subject)
        {
            Mailto(to, subject, null);
        }

        /// <summary>
        /// Opens the user's mail program on a new message.
        /// </summary>
        public static void Mailto(string to, string subject, string body)
        {
            StringBuilder sb = new StringBuilder("mailto:");
            sb.Append(to).Append("?subject=").Append(Uri.EscapeDataString(subject ?? ""));
            if (body != null)
                sb.Append("&body=").Append(Uri.EscapeDataString(body));
            Open(sb.ToString());
        }

        /// <summary>
        /// Opens a PDF document with the system's viewer.
        /// </summary>
        public static void OpenPdf(string path)
        {
            if (!File.Exists(path))
                throw new FileNotFoundException("Document not found", path);
            Open(path);
        }

        /// <summary>
        /// Hands a document or an address to the program the system opens it with: the shell on
        /// Windows, xdg-open elsewhere (Mono's shell execute opens neither files nor addresses).
        /// </summary>
        public static void Open(string target)
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                Process.Start(target);
            else
                Process.Start("xdg-open", "\"" + target + "\"");
        }

        /// <summary>
        /// Runs a program with administrator rights and waits for it; throws when it fails.
        /// </summary>
        public static void RunElevated(string exe)
        {
            ProcessStartInfo info = new ProcessStartInfo(exe);
            info.UseShellExecute = true;
            info.Verb = "runas";
            using (Process p = Process.Start(info))
            {
                p.WaitForExit();
                if (p.ExitCode != 0)
                    throw new Exception(exe + " exited with code " + p.ExitCode);
            }
        }

        /// <summary>
        /// Puts a shortcut to the running program on the user's desktop.
        /// </summary>
        public static void CreateDesktopShortcut()
        {
            string desktop = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            string shortcut = Path.Combine(desktop, Application.ProductName + ".url");
            File.WriteAllText(shortcut, "[InternetShortcut]\r\nURL=file:///" + Application.ExecutablePath.Replace('\\', '/') + "\r\n");
        }
    }
}
