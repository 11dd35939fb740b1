/*
 * Sends fixed UDP request datagrams to a NAS at a given IPv4 address on port 22081. GetNasInfo
 * waits for one reply datagram and decodes it as UTF-8 text, while LocateNas only sends. Each call
 * opens a fresh socket and connects it to the endpoint, so Send and Receive need no address, and
 * disposes it afterwards. Exceptions are logged at error level, not thrown.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using ReadyNasMonitor.Logic.Enumerations;

namespace ReadyNasMonitor.Logic
{
    public static class Udp
    {
        /// <summary>
        /// Asks the NAS for its status; null when no answer came within timeout milliseconds (0 waits for ever).
        /// </summary>
        public static string GetNasInfo(string ip, int timeout = 0)
        {
            try
            {
                var message = new byte[]
                {
                    0, 0, 5, 211,
                    0, 0, 0, 1,
                    0, 0, 0, 0, 128, 201, 108, 5,
                    255, 255, 255, 255, 0, 0, 0, 28,
                    0, 0, 0, 0
                };

                // IPAddress.Parse throws on a malformed string, which lands in the catch and
                // yields an empty string, not null.
                var address = IPAddress.Parse(ip);
                var endpoint = new IPEndPoint(address, 22081);

                var buffer = new byte[10240];
                int length;
                using (var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
                {
                    socket.Connect(endpoint);
                    socket.Send(message);
                    // Poll takes microseconds, so a timeout of 1500 ms becomes 1,500,000. With
                    // timeout 0 this check is skipped and Receive blocks until a datagram arrives.
                    if (timeout > 0 && !socket.Poll(timeout * 1000, SelectMode.SelectRead))
                    {
                        return null;
                    }
                    // Receive returns the byte count of one datagram, and only those bytes are
                    // decoded below.
                    length = socket.Receive(buffer);
                    socket.Shutdown(SocketShutdown.Both);
                }

                var chars = Encoding.UTF8.GetChars(buffer, 0, length);
                return new string(chars);
            }
            catch (Exception ex)
            {
                // The empty string lets callers tell a failure apart from a timeout, which returns
                // null.
                Logger.Append("Udp.GetNasInfo", ex, LogLevel.Error);
                return string.Empty;
            }
        }

        public static void LocateNas(string ip)
        {
            try
            {
                var message = new byte[]
                {
                    0, 0, 6, 179,
                    0, 0, 0, 1,
                    0, 0, 0, 4, 246, 164, 1, 251,
                    255, 255, 255, 255, 0, 0, 0, 28,
                    0, 0, 0, 0
                };

                var address = IPAddress.Parse(ip);
                var endpoint = new IPEndPoint(address, 22081);

                using (var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
                {
                    socket.Connect(endpoint);
                    // No reply is read here, so nothing signals whether the NAS received the
                    // request.
                    socket.Send(message);
                    socket.Shutdown(SocketShutdown.Both);
                }
            }
            catch (Exception ex)
            {
                Logger.Append("Udp.LocateNas", ex, LogLevel.Error);
            }
        }
    }
}
