using SELSALIO.SignageMonitor.SDK.Core.CommonObject;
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
                // The session, MAC registration, monitor list and recovery list methods below are
                // empty, so calling them has no effect and leaves res unchanged.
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
           
        }

        /// <summary>
        /// Adds the recovery list.
        /// </summary>
        /// <param name='inf'>
        /// Inf.
        /// </param>
        public static void AddRecoveryList(NetworkInterface inf)
        {
           
        }

        /// <summary>
        /// Deletes the recovery list.
        /// </summary>
        /// <param name='inf'>
        /// Inf.
        /// </param>
        public static void DeleteRecoveryList(NetworkInterface inf)
        {
           
        }

        /// <summary>
        /// Updates the recovery list.
        /// </summary>
        /// <param name='inf'>
        /// Inf.
        /// </param>
        public static void UpdateRecoveryList(NetworkInterface inf)
        {
           
        }
    }
}
