/*
 * Writes and reads little-endian libpcap captures of UDP datagrams. Recording writes the global
 * header once, then one record per datagram, building Ethernet, IPv4 and UDP headers around the
 * payload. Read checks the header, then walks the records and hands each UDP payload on with its
 * timestamp and source.
 */
using System;
using System.IO;
using System.Net;

namespace OleInterFace.LadarObj
{
    /// <summary>
    /// A libpcap capture file of UDP datagrams, with Ethernet, IPv4 and UDP headers before each payload.
    /// </summary>
    internal static class PcapFile
    {
        private const uint MagicMicroseconds = 0xa1b2c3d4;
        private const uint MagicNanoseconds = 0xa1b23c4d;
        private const uint LinkTypeEthernet = 1;
        /// <summary>
        /// Ethernet header plus an IPv4 header without options; Read works out the real IPv4 header
        /// length from each packet.
        /// </summary>
        private const int UdpOffset = 14 + 20;
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static void WriteHeader(BinaryWriter writer)
        {
            // BinaryWriter writes little-endian, so the file is read as little-endian with
            // microsecond timestamps, format version 2.4.
            writer.Write(MagicMicroseconds);
            writer.Write((ushort)2);
            writer.Write((ushort)4);
            writer.Write(0); // time zone
            writer.Write(0); // accuracy
            writer.Write(65535); // snapshot length
            writer.Write(LinkTypeEthernet);
        }

        /// <summary>
        /// Writes payload as a datagram from source to port on this host, stamped now.
        /// </summary>
        public static void WriteRecord(BinaryWriter writer, byte[] payload, IPEndPoint source, int port)
        {
            // Both MAC addresses, the destination IP and the UDP checksum stay zero; a zero UDP
            // checksum over IPv4 means none was computed.
            int udpLength = 8 + payload.Length;
            var packet = new byte[UdpOffset + udpLength];
            packet[12] = 0x08; // EtherType IPv4
            packet[14] = 0x45; // version 4, 20-byte header
            PutUshort(packet, 16, 20 + udpLength);
            packet[22] = 64; // time to live
            packet[23] = 17; // UDP
            source.Address.GetAddressBytes().CopyTo(packet, 26);
            // The checksum is taken while its own field at offset 24 is still zero.
            PutUshort(packet, 24, Checksum(packet, 14, 20));
            PutUshort(packet, UdpOffset, source.Port);
            PutUshort(packet, UdpOffset + 2, port);
            PutUshort(packet, UdpOffset + 4, udpLength);
            payload.CopyTo(packet, UdpOffset + 8);

            long ticks = (DateTime.UtcNow - Epoch).Ticks;
            writer.Write((uint)(ticks / TimeSpan.TicksPerSecond));
            // Ticks are 100 ns, so dividing the remainder by 10 gives microseconds: 1,234,567
            // ticks past the second make 123,456 µs.
            writer.Write((uint)(ticks % TimeSpan.TicksPerSecond / 10));
            writer.Write(packet.Length);
            writer.Write(packet.Length);
            writer.Write(packet);
        }

        /// <summary>
        /// Reads the file's records in order and hands on each UDP payload with its time in seconds and
        /// its source; records that hold no IPv4 UDP datagram are passed over.
        /// </summary>
        public static void Read(string file, Action<double, byte[], IPEndPoint> datagram)
        {
            using (var reader = new BinaryReader(File.OpenRead(file)))
            {
                uint magic = reader.ReadUInt32();
                if (magic != MagicMicroseconds && magic != MagicNanoseconds) throw new InvalidDataException("Not a pcap file: " + file);
                double tick = magic == MagicNanoseconds ? 1e-9 : 1e-6;
                reader.ReadBytes(16);
                if (reader.ReadUInt32() != LinkTypeEthernet) throw new InvalidDataException("Not an Ethernet capture: " + file);
                // Stops once fewer than 16 bytes remain, the size of a record header.
                while (reader.BaseStream.Length - reader.BaseStream.Position >= 16)
                {
                    // Seconds plus the fraction in µs or ns: 10 and 500000 µs give 10.5.
                    double time = reader.ReadUInt32() + reader.ReadUInt32() * tick;
                    int length = reader.ReadInt32();
                    reader.ReadInt32();
                    byte[] packet = reader.ReadBytes(length);
                    // Keeps only EtherType 0x0800 with protocol 17; ReadBytes returns fewer bytes
                    // at the end of a cut file, which the length check drops.
                    if (packet.Length < UdpOffset + 8 || packet[12] != 0x08 || packet[13] != 0 || packet[23] != 17) continue;
                    // The IPv4 header length is the low nibble times four: 0x45 gives 20, so the
                    // UDP header starts at 34.
                    int udp = 14 + (packet[14] & 0x0F) * 4;
                    // UDP length includes its 8-byte header; a length below 8 or past the packet's
                    // end skips the record.
                    int size = GetUshort(packet, udp + 4) - 8;
                    if (size < 0 || udp + 8 + size > packet.Length) continue;
                    var payload = new byte[size];
                    Array.Copy(packet, udp + 8, payload, 0, size);
                    var address = new byte[4];
                    Array.Copy(packet, 26, address, 0, 4);
                    datagram(time, payload, new IPEndPoint(new IPAddress(address), GetUshort(packet, udp)));
                }
            }
        }

        private static void PutUshort(byte[] buffer, int offset, int value)
        {
            buffer[offset] = (byte)(value >> 8);
            buffer[offset + 1] = (byte)value;
        }

        private static int GetUshort(byte[] buffer, int offset) => buffer[offset] << 8 | buffer[offset + 1];

        private static int Checksum(byte[] buffer, int offset, int length)
        {
            int sum = 0;
            for (int i = offset; i < offset + length; i += 2) sum += GetUshort(buffer, i);
            while (sum > 0xFFFF) sum = (sum & 0xFFFF) + (sum >> 16);
            return ~sum & 0xFFFF;
        }
    }
}
