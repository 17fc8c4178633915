using System.Collections.Generic;
using System.Net.Sockets;
using SELSALIO.SignageMonitor.SDK.Core.CommonObject;

namespace SELSALIO.SignageMonitor.SDK.Core.NetworkManager
{
    // tokens are used to find and access the state of SocketAsyncEventArgs associated with a request

    /// <summary>
    /// 높은 가용성 gen9 스프레이어 캐시 생성 프로파일 모델(소켓 매핑은 프로파일에서 생성)
    /// </summary>
    internal class AsyncUserToken
    {
        /// <summary>
        /// The interface is kept on the token so it survives after the SocketAsyncEventArgs is
        /// reset and reused for another transfer.
        /// </summary>
        private NetworkInterface _Interface; // 캐시// SocketAsyncEventArgs object が Reset(複数回ダウンロードのために追加)される前にMacAddressを保存する。
        /// <summary>
        /// Behind PacketObjectOption; its value is reset when the MNT entry is removed.
        /// </summary>
        private int _DeviceLostOption;         // Reset when MNT is deleted
        private Socket _Server;                // socket of the monitor's session
        private List<byte> _Pending = new List<byte>();  // received bytes of a frame not yet whole

        public AsyncUserToken() { }
        
        public AsyncUserToken(Socket socket)
        {
            _Server = socket;
        }

        public NetworkInterface Interface { get { return _Interface; }	set { _Interface = value; } }
        public int PacketObjectOption { get { return _DeviceLostOption; } set { _DeviceLostOption = value; } }
        public Socket Server { get { return _Server; } }
        public List<byte> Pending { get { return _Pending; } }
    }
}
