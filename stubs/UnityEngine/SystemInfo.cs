// Stand-in for UnityEngine.SystemInfo: a plain description of a mid-range Android handset; each value is
// settable so the host or a test can describe another device.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public static class SystemInfo
	{
		public static string deviceName { get; set; } = "Android Device";
		public static string deviceModel { get; set; } = "Generic Android";
		public static DeviceType deviceType { get; set; } = DeviceType.Handheld;
		/// <summary>Stable for this machine: a hash of /etc/machine-id (or the machine name).</summary>
		public static string deviceUniqueIdentifier { get; set; } = MachineHash();
		public static string processorType { get; set; } = "ARMv7 VFPv3 NEON";
		public static int processorCount { get; set; } = Environment.ProcessorCount;
		/// <summary>In MB.</summary>
		public static int systemMemorySize { get; set; } = 1024;
		public static string graphicsDeviceName { get; set; } = "Generic GLES2 GPU";
		public static int graphicsDeviceID { get; set; }
		public static string graphicsDeviceVendor { get; set; } = "Generic";
		public static int graphicsDeviceVendorID { get; set; }
		public static string graphicsDeviceVersion { get; set; } = "OpenGL ES 2.0";
		/// <summary>In MB.</summary>
		public static int graphicsMemorySize { get; set; } = 256;
		public static int graphicsPixelFillrate { get; set; } = -1;
		public static int graphicsShaderLevel { get; set; } = 30;
		public static int maxTextureSize { get; set; } = 4096;
		public static bool supportsShadows { get; set; }

		private static string MachineHash()
		{
			string seed = Environment.MachineName;
			try { if (File.Exists("/etc/machine-id")) seed = File.ReadAllText("/etc/machine-id").Trim(); }
			catch (IOException) { }
			catch (UnauthorizedAccessException) { }
			byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(seed));
			return Convert.ToHexString(hash).ToLowerInvariant();
		}
	}

	public enum DeviceType
	{
		Unknown,
		Handheld,
		Console,
		Desktop
	}
}
