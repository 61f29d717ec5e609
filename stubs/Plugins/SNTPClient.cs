// Stand-in for InternetTime.SNTPClient (network time for TimeManager): a small working replacement
// that sends one SNTP request (RFC 4330) over UDP and computes the local clock offset.
// This project may reach only the local machine: a host that is not loopback ("localhost" or a
// loopback address) is never looked up and counts as unreachable, so Connect throws and
// TimeManager falls back on the local clock.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace InternetTime
{
	public class SNTPClient
	{
		private const int NtpPort = 123;
		private const int TimeoutMilliseconds = 1500;
		private const int PacketLength = 48;
		private const int OriginateOffset = 24;
		private const int ReceiveOffset = 32;
		private const int TransmitOffset = 40;
		private static readonly DateTime NtpEpoch = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		private readonly string _host;

		/// <summary>
		/// Local time at which the server's reply arrived.
		/// </summary>
		public DateTime DestinationTimestamp { get; private set; }

		/// <summary>
		/// How far the local clock is behind the server, in milliseconds.
		/// </summary>
		public double LocalClockOffset { get; private set; }

		public SNTPClient(string host)
		{
			_host = host;
		}

		/// <summary>
		/// Asks the server for the time. The stand-in never sets the machine's clock.
		/// </summary>
		public void Connect(bool updateSystemTime)
		{
			if (updateSystemTime)
			{
				throw new NotSupportedException("Setting the system clock is not supported");
			}

			IPAddress address = LoopbackAddressOf(_host);
			using (UdpClient udp = new UdpClient(address.AddressFamily))
			{
				udp.Client.SendTimeout = TimeoutMilliseconds;
				udp.Client.ReceiveTimeout = TimeoutMilliseconds;
				udp.Connect(address, NtpPort);

				byte[] request = new byte[PacketLength];
				request[0] = 0x23; // leap indicator 0, version 4, mode 3 (client)
				DateTime originate = DateTime.UtcNow;
				WriteTimestamp(request, TransmitOffset, originate);
				udp.Send(request, request.Length);

				IPEndPoint from = null;
				byte[] reply = udp.Receive(ref from);
				DateTime destination = DateTime.UtcNow;

				if (reply.Length < PacketLength || (reply[0] & 0x07) != 4 || reply[1] == 0)
				{
					throw new InvalidDataException("Not a usable SNTP server reply");
				}
				for (int i = 0; i < 8; i++)
				{
					if (reply[OriginateOffset + i] != request[TransmitOffset + i])
					{
						throw new InvalidDataException("SNTP reply does not answer this request");
					}
				}

				DateTime received = ReadTimestamp(reply, ReceiveOffset);
				DateTime transmitted = ReadTimestamp(reply, TransmitOffset);
				// RFC 4330: offset = ((T2 - T1) + (T3 - T4)) / 2
				LocalClockOffset = ((received - originate) + (transmitted - destination)).TotalMilliseconds / 2.0;
				DestinationTimestamp = destination.ToLocalTime();
			}
		}

		private static IPAddress LoopbackAddressOf(string host)
		{
			IPAddress address;
			if (!IPAddress.TryParse(host, out address))
			{
				address = string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase) ? IPAddress.Loopback : null;
			}
			if (address == null || !IPAddress.IsLoopback(address))
			{
				throw new SocketException((int)SocketError.HostUnreachable);
			}
			return address;
		}

		/// <summary>
		/// NTP timestamp: seconds since 1900 (32 bits) and a binary fraction of a second (32 bits), big-endian.
		/// </summary>
		private static void WriteTimestamp(byte[] packet, int offset, DateTime utc)
		{
			ulong ticks = (ulong)(utc - NtpEpoch).Ticks;
			ulong seconds = ticks / TimeSpan.TicksPerSecond;
			ulong fraction = ((ticks % TimeSpan.TicksPerSecond) << 32) / TimeSpan.TicksPerSecond;
			ulong value = (seconds << 32) | fraction;
			for (int i = 7; i >= 0; i--)
			{
				packet[offset + i] = (byte)value;
				value >>= 8;
			}
		}

		private static DateTime ReadTimestamp(byte[] packet, int offset)
		{
			ulong value = 0;
			for (int i = 0; i < 8; i++)
			{
				value = (value << 8) | packet[offset + i];
			}
			ulong seconds = value >> 32;
			ulong fraction = value & 0xFFFFFFFFUL;
			long ticks = (long)(seconds * TimeSpan.TicksPerSecond + ((fraction * TimeSpan.TicksPerSecond) >> 32));
			return NtpEpoch.AddTicks(ticks);
		}
	}
}
