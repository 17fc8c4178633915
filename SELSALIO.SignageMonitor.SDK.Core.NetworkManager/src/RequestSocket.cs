/*
 * Sends single control commands to a monitor over short-lived TCP connections, and runs the UDP
 * monitor search. Request gets its connection from TryCreateTcpClient, writes one RC frame from
 * ProtocolBuilder.BuildFrame, then reads a 5-byte header and exactly the payload length it names.
 * It returns the whole reply frame as text, which ProtocolParser turns back into bytes. Both the
 * connect and the reads use the monitor's own TimeOut, or Constants.CONNECTION_TIMEOUT when that
 * is zero or negative. SearchMonitors sends the keyword to every address in SearchAddress and
 * collects answers until its deadline.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using SELSALIO.SignageMonitor.SDK.Core.CommonObject;

namespace SELSALIO.SignageMonitor.SDK.Core.NetworkManager
{
    /// <summary>
    /// Direct requests to a monitor's TCP port, and the UDP monitor search.
    /// </summary>
    public static class RequestSocket
    {
        /// <summary>
        /// Where a search is sent: the addresses in SIGNAGE_SEARCH_ADDRESS (separated by commas), else broadcast.
        /// </summary>
        public static string SearchAddress
        {
            // When the variable is set it replaces the broadcast address. Each comma-separated
            // entry must parse as an IP address, or IPAddress.Parse throws in SearchMonitors;
            // spaces around entries are trimmed there.
            get { return Environment.GetEnvironmentVariable("SIGNAGE_SEARCH_ADDRESS") ?? IPAddress.Broadcast.ToString(); }
        }

        private static int TimeOut(NetworkInterface inf)
        {
            return inf.TimeOut > 0 ? inf.TimeOut : Constants.CONNECTION_TIMEOUT;
        }

        public static bool TryCreateTcpClient(NetworkInterface inf, out TcpClient client)
        {
            client = new TcpClient(AddressFamily.InterNetwork);
            try
            {
                // If Wait times out it returns false without ending the attempt; the Dispose below
                // ends it. A refused connection surfaces here as an exception from Wait and also
                // ends in false.
                if (client.ConnectAsync(inf.IP, inf.Port).Wait(TimeOut(inf)))
                    return true;
            }
            catch (Exception)
            {
            }
            // On every failure path the caller gets false and a null client, never a half-open
            // one.
            client.Dispose();
            client = null;
            return false;
        }

        /// <summary>
        /// Sends the command to the monitor in one frame and gives back the frame it answers.
        /// </summary>
        public static bool Request(NetworkInterface inf, byte[] command, out string response)
        {
            response = null;
            TcpClient client;
            if (!TryCreateTcpClient(inf, out client))
                return false;
            using (client)
            {
                try
                {
                    // The timeout applies to each read, so a monitor that stays silent makes
                    // ReadExactly throw, and the request ends in false.
                    client.ReceiveTimeout = TimeOut(inf);
                    NetworkStream stream = client.GetStream();
                    byte[] frame = ProtocolBuilder.BuildFrame(PacketType.RC, command);
                    stream.Write(frame, 0, frame.Length);
                    byte[] header = new byte[5];
                    stream.ReadExactly(header);
                    // Bytes 1 to 4 give the payload length. A negative value makes the array
                    // allocation throw, which the catch turns into false.
                    byte[] payload = new byte[BitConverter.ToInt32(header, 1)];
                    stream.ReadExactly(payload);
                    // Latin-1 maps each byte to exactly one character, so ProtocolParser's
                    // Latin1.GetBytes restores the same bytes. UTF-8 would change bytes above
                    // 0x7F.
                    response = Encoding.Latin1.GetString(header.Concat(payload).ToArray());
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Sends the keyword to the search address and gathers the monitors' answers for timeOut milliseconds.
        /// </summary>
        public static void SearchMonitors(string searchKeyword, int port, int timeOut, out IList<string> foundMonitors)
        {
            foundMonitors = new List<string>();
            using (UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Any, 0)))
            {
                udp.EnableBroadcast = true;
                byte[] keyword = Encoding.UTF8.GetBytes(searchKeyword);
                foreach (string address in SearchAddress.Split(','))
                    udp.Send(keyword, keyword.Length, new IPEndPoint(IPAddress.Parse(address.Trim()), port));

                DateTime end = DateTime.Now.AddMilliseconds(timeOut);
                // The remaining time is recalculated after each answer. For example, with timeOut
                // 1000 and an answer after 300 ms, the next wait is about 700 ms. Because the loop
                // stops once left is no longer positive, ReceiveTimeout is never set to 0, which
                // sockets treat as no timeout.
                for (int left = timeOut; left > 0; left = (int)(end - DateTime.Now).TotalMilliseconds)
                {
                    udp.Client.ReceiveTimeout = left;
                    IPEndPoint from = null;
                    try
                    {
                        // Answers are not de-duplicated, so a monitor reached through two search
                        // addresses may appear twice.
                        foundMonitors.Add(Encoding.UTF8.GetString(udp.Receive(ref from)));
                    }
                    catch (SocketException)
                    {
                        // Both a receive timeout and any other socket error end the search,
                        // keeping the answers gathered so far.
                        break;
                    }
                }
            }
        }
    }
}
