namespace SELSALIO.SignageMonitor.SDK.Core.CommonObject
{
    using System;

    /// <summary>
    /// Carries either a text message with its version and option, or a progress packet, or a
    /// received packet; the fields the chosen constructor does not set stay null or zero.
    /// </summary>
    public class ReceiveEventArgs : EventArgs
    {
        private string message;
        private int commVersion;
        private int packetObjectOption;
        private NetworkInterface netInterface;
        private ProgressPacket pProgress; 
        private object data;
        private System.Net.IPAddress ip;
        private int port;

        /// <summary>
        /// A received packet: Data is the parsed response, IP and Port its sender.
        /// </summary>
        public ReceiveEventArgs()
        {
        }

        public ReceiveEventArgs(string s, int v, int o)
        {
            this.message = s;
            this.commVersion = v;
            this.packetObjectOption = o;
        }

        /// <summary>
        /// Only ProgressPacket is set here, so Message is null and CommVersion and
        /// PacketObjectOption stay zero.
        /// </summary>
        public ReceiveEventArgs(ProgressPacket pPacket)
        {
            this.pProgress = pPacket;
        }

        public string Message { get => message; set => message = value; }
        public int CommVersion { get => commVersion; set => commVersion = value; }
        public int PacketObjectOption { get => packetObjectOption; set => packetObjectOption = value; }
        public NetworkInterface NetInterface { get => netInterface; set => netInterface = value; }
        public ProgressPacket ProgressPacket { get => pProgress; set => pProgress = value; }
        public object Data { get => data; set => data = value; }
        public System.Net.IPAddress IP { get => ip; set => ip = value; }
        public int Port { get => port; set => port = value; }
    }
}
