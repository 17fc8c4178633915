/*
 * Handles the software-version query. HandleRequest passes the CHECK_SWVERSION code and the
 * request to SetMediaPlayerFlow. The other members build the query's parameter list, turn a set ID
 * into a "CZ" command, and pull the version out of the monitor's reply.
 */
using System.Collections.Generic;
using System.Diagnostics;
using SELSALIO.SignageMonitor.SDK.Core.CommonObject;

namespace SELSALIO.SignageMonitor.SDK.Driver.CommonDriver.Features
{
    public partial class SoftwareVersionCheck
    {
        /// <summary>
        /// Set once by the static constructor and placed first in the list that GetParameters
        /// builds for parameter2.
        /// </summary>
        static string _commandCode;

        static SoftwareVersionCheck()
        {
            _commandCode = "lg1180";
        }

        public static void HandleRequest(MDMControlRequest request, ref MDMControlResponse response)
        {
            SetMediaPlayerFlow((int)SoftwareControlCoomandCode.CHECK_SWVERSION, request, ref response);
        }

        /// <summary>
        /// The version in the monitor's answer ("CZ 1 OK 1.2.3" gives "1.2.3"), or null when it refused.
        /// </summary>
        private static string ConvertSWVersionCLIToMDM(string data)
        {
            // The first " OK " wins. For "CZ 1 OK 1.2.3" it sits at index 4, so the version starts
            // at index 8, and Trim drops any trailing spaces or line ends.
            int ok = data.IndexOf(" OK ");
            return ok < 0 ? null : data.Substring(ok + 4).Trim();
        }

        /// <summary>
        /// The command that asks the monitor of that set ID for its version ("1" gives "CZ 1").
        /// </summary>
        private static string ConvertSWVersionMDMToCLI(string data)
        {
            return "CZ " + data;
        }

        public static void GetParameters(MDMControlRequest req, out IList<string> parameter1, out IList<string> parameter2, out IList<string> parameter3, out IList<string> parameter4)
        {
            List<string> param = new List<string>();
            parameter1 = null;
            parameter2 = null;
            parameter3 = null;
            parameter4 = null;

            // Only SW with GET_SW_VERSION fills parameter2. Every other case leaves all four
            // outputs null and only writes a debug message.
            switch (req.controlParam1)
            {
                case ControlParam1.SW:
                    switch (req.controlParam2)
                    {
                        case ControlParam2.GET_SW_VERSION:
                            param.Add(_commandCode);
                            param.Add("CUSTOM");
                            param.Add("CZ 1*000000 *0*0 OK 0");
                            parameter2 = param;
                            break;
                        default:
                            Debug.WriteLine("Control parameter 2 not found.");
                            break;
                    }
                    break;
                default:
                    Debug.WriteLine("Control parameter 1 not found.");
                    break;
            }
        }
    }
}
