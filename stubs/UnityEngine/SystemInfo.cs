// Stand-in for UnityEngine.SystemInfo: a plain description of a mid-range Android handset. The device id and
// memory size are settable, so a test can play another device of the same player or a low-memory one.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public static class SystemInfo
	{
		public static string deviceName { get; } = "Android Device";
		public static string deviceModel { get; } = "Generic Android";
		public static DeviceType deviceType { get; } = DeviceType.Handheld;
		/// <summary>Stable for this machine: a hash of /etc/machine-id (or the machine name).</summary>
		public static string deviceUniqueIdentifier { get; set; } = MachineHash();
		public static string processorType { get; } = "ARMv7 VFPv3 NEON";
		public static int processorCount { get; } = Environment.ProcessorCount;
		/// <summary>In MB. Settable, so a test can play a low-memory device (the game picks its quality by it).</summary>
		public static int systemMemorySize { get; set; } = 1024;
		public static string graphicsDeviceName { get; } = "Generic GLES2 GPU";
		public static int graphicsDeviceID { get; }
		public static string graphicsDeviceVendor { get; } = "Generic";
		public static int graphicsDeviceVendorID { get; }
		public static string graphicsDeviceVersion { get; } = "OpenGL ES 2.0";
		/// <summary>In MB.</summary>
		public static int graphicsMemorySize { get; } = 256;
		public static int graphicsPixelFillrate { get; } = -1;
		public static int graphicsShaderLevel { get; } = 30;
		public static int maxTextureSize { get; } = 4096;
		public static bool supportsShadows { get; }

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
		Handheld = 1
	}
}
