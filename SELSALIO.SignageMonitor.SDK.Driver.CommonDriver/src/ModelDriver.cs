using SELSALIO.SignageMonitor.SDK.Core.CommonObject;
using SELSALIO.SignageMonitor.SDK.Core.NetworkManager;
using SELSALIO.SignageMonitor.SDK.Core.SerialManager;
using SELSALIO.SignageMonitor.SDK.Driver.CommonDriver.Features;

namespace SELSALIO.SignageMonitor.SDK.Driver.CommonDriver
{
    public class ModelDriver
    {
        /// <summary>
        /// Request with the specified req and res.
        /// </summary>
        /// <param name='req'>
        /// Req.
        /// </param>
        /// <param name='res'>
        /// Res.
        /// </param>
        public static void Request(MDMControlRequest req, ref MDMControlResponse res)
        {
            // Only the SW with GET_SW_VERSION pair is handled here; any other pair returns with
            // res left as the caller passed it, so no error reaches the caller.
            switch (req.controlParam1)
            {
                case ControlParam1.SW:
                    switch (req.controlParam2)
                    {
                        case ControlParam2.GET_SW_VERSION:
                            // HandleRequest passes CHECK_SWVERSION on to SetMediaPlayerFlow, which
                            // fills res through the ref parameter.
                            SoftwareVersionCheck.HandleRequest(req, ref res);
                            break;
                        default:
                            break;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Starts the session.
        /// </summary>
        /// <param name='req'>
        /// Req.
        /// </param>
        /// <param name='res'>
        /// Res.
        /// </param>
        public static void StartSession(MDMControlRequest req, ref MDMControlResponse res)
        {
            // a serial request opens the shared port, a network request starts the monitor's session
            if (req.SerialInterface != null)
                res.Successful = SerialHandler.StartSession(req.SerialInterface);
            else
                res.Successful = NetworkHandler.StartSession(req.NetworkInterface);
        }

        /// <summary>
        /// Stops the session.
        /// </summary>
        /// <param name='req'>
        /// Req.
        /// </param>
        /// <param name='res'>
        /// Res.
        /// </param>
        public static void StopSession(MDMControlRequest req, ref MDMControlResponse res)
        {
            if (req.SerialInterface != null)
            {
                SerialHandler.StopSession();
                res.Successful = true;
            }
            else
                res.Successful = NetworkHandler.StopSession(req.NetworkInterface);
        }

        /// <summary>
        /// Registers the MAC addr.
        /// </summary>
        /// <param name='req'>
        /// Req.
        /// </param>
        /// <param name='res'>
        /// Res.
        /// </param>
        public static void RegisterMACAddr(MDMControlRequest req, ref MDMControlResponse res)
        {
            // the monitor's answer is in res.Data; its session then takes the MAC address
            NetworkHandler.RegisterMACAddress(req.NetworkInterface, ref res);
            res.Successful = res.Data.Data != null;
            if (res.Successful)
                NetworkHandler._hServer.AddMACAddress(req.NetworkInterface, ref res);
        }

        /// <summary>
        /// Checks the monitor list.
        /// </summary>
        /// <param name='req'>
        /// Req.
        /// </param>
        /// <param name='res'>
        /// Res.
        /// </param>
        public static void CheckMonitorList(MDMControlRequest req, ref MDMControlResponse res)
        {
            NetworkHandler.CheckMNTList(req.NetworkInterface, ref res);
            res.Successful = res.Data.Command == MdmCommand.MNTListResponse;
        }

        /// <summary>
        /// Adds the recovery list.
        /// </summary>
        /// <param name='inf'>
        /// Inf.
        /// </param>
        public static void AddRecoveryList(NetworkInterface inf)
        {
            NetworkHandler.AddRecoveryList(inf);
        }

        /// <summary>
        /// Deletes the recovery list.
        /// </summary>
        /// <param name='inf'>
        /// Inf.
        /// </param>
        public static void DeleteRecoveryList(NetworkInterface inf)
        {
            NetworkHandler.DelRecoveryList(inf);
        }

        /// <summary>
        /// Updates the recovery list.
        /// </summary>
        /// <param name='inf'>
        /// Inf.
        /// </param>
        public static void UpdateRecoveryList(NetworkInterface inf)
        {
            NetworkHandler.UpdateRecoveryList(inf);
        }
    }
}
