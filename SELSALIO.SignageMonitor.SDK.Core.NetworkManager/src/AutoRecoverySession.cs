using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Timers;
using SELSALIO.SignageMonitor.SDK.Core.CommonObject;

namespace SELSALIO.SignageMonitor.SDK.Core.NetworkManager
{
    /// <summary>
    /// 3-way handshaking // syn -> syn+ack ->ack 기준 재시도
    /// 각각의 IFConnection.ini 조사후 일치 개수 비교 후 init 처리
    /// </summary>
    public class AutoRecoverySession
    {
        /// <summary>
        /// Static, so every AutoRecoverySession instance shares this one timer.
        /// </summary>
        private static System.Timers.Timer aConnectionTimer;

        static AsyncServer _handle;
        private List<NetworkInterface> initList;
        /// <summary>
        /// 메시지 송신을 하는 MNT 만 처리한다
        /// </summary>
        static bool isWorking;                      // 재검색의 재귀 처리 방지

        /// <summary>
        /// Set while a socket recovery is in progress so that the timer does not start the recovery
        /// again recursively.
        /// </summary>
        public bool skipTimer;                      // for socket recovery recursive calling

        public event EventHandler<ReceiveEventArgs> _recoveryEvent;
        public event EventHandler<ReceiveEventArgs> _initRecoveryEvent;
                
        public AutoRecoverySession(AsyncServer handle, List<NetworkInterface> addrList)
        {
            _handle = handle;
            initList = addrList;
            if (aConnectionTimer != null)
                aConnectionTimer.Dispose();
            aConnectionTimer = new System.Timers.Timer(Constants.CONNECTION_TIMEOUT);
            aConnectionTimer.Elapsed += OnTimedEvent;
        }

        public void DoWork()
        {
            aConnectionTimer.Start();
        }

        // each monitor of the recovery list: UPDATE while its session is there, LOST when it is not
        private void OnTimedEvent(Object source, ElapsedEventArgs e)
        {
            if (isWorking || skipTimer)
                return;
            isWorking = true;
            try
            {
                foreach (NetworkInterface inf in _handle.GetRecoveryList())
                {
                    SocketAsyncEventArgs current = _handle.GetCurrentNetworkInfo(inf);
                    ReceiveEventArgs args = new ReceiveEventArgs(current == null ? NotifyHandler.LOST : "UPDATE", inf.CommunicationVersion, 0) { NetInterface = inf };
                    if (current != null)
                        current.Dispose();
                    OnRecoveryEvent(args);
                }
            }
            finally
            {
                isWorking = false;
            }
        }
        
        // ReceiveEventArgs에 UPDATE가 아니고 LOST 이벤트 메시지이면  초기화
        // virtual functions (참조형태만 다를 뿐 실제로는 ms의 자동으로 상속, 에이전트 포인터 f-table에서 실행시간 동적 참조로 바인딩)
        protected virtual void OnRecoveryEvent(ReceiveEventArgs e)
        {
            EventHandler<ReceiveEventArgs> handler = _recoveryEvent;
            if (handler != null)
                handler(this, e);
            if (e.Message == NotifyHandler.LOST)
                OnInitRecoveryEvent(e);
        }

        // virtual functions (참조형태만 다를 뿐 실제로는 ms의 자동으로 상속, 에이전트 포인터 f-table에서 실행시간 동적 참조로 바인딩)
        protected virtual void OnInitRecoveryEvent(ReceiveEventArgs e)
        {
            skipTimer = true;
            try
            {
                EventHandler<ReceiveEventArgs> handler = _initRecoveryEvent;
                if (handler != null)
                    handler(this, e);
            }
            finally
            {
                skipTimer = false;
            }
        }
    }
}
