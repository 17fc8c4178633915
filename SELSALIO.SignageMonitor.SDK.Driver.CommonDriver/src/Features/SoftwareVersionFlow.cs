/*
 * Runs the software-version command for SoftwareVersionCheck. It sends the command over the
 * request's serial line when one is set, otherwise over the network. It then fills CLI, Value and
 * Successful on the response from the answer.
 */
using System.Text;
using SELSALIO.SignageMonitor.SDK.Core.CommonObject;
using SELSALIO.SignageMonitor.SDK.Core.NetworkManager;
using SELSALIO.SignageMonitor.SDK.Core.SerialManager;

namespace SELSALIO.SignageMonitor.SDK.Driver.CommonDriver.Features
{
    public partial class SoftwareVersionCheck
    {
        enum SoftwareControlCoomandCode
        {
            CHECK_SWVERSION
        }

        /// <summary>
        /// Sends the flow's command over the request's serial line, else over its monitor's network
        /// session, and puts the answer on the response. A refused command throws CLIResponseNGException.
        /// </summary>
        private static void SetMediaPlayerFlow(int commandCode, MDMControlRequest request, ref MDMControlResponse response)
        {
            // A command code that matches no case leaves the response untouched.
            switch ((SoftwareControlCoomandCode)commandCode)
            {
                case SoftwareControlCoomandCode.CHECK_SWVERSION:
                    string cli;
                    bool answered;
                    // The serial line takes priority when both are set. Its SetID then comes from
                    // SerialInterface rather than from the request.
                    if (request.SerialInterface != null)
                    {
                        byte[] command = Encoding.ASCII.GetBytes(ConvertSWVersionMDMToCLI(request.SerialInterface.SetID.ToString()));
                        answered = SerialHandler.Request(request.SerialInterface, command, out cli);
                    }
                    else
                    {
                        byte[] command = Encoding.ASCII.GetBytes(ConvertSWVersionMDMToCLI(request.SetID.ToString()));
                        answered = NetworkHandler.Request(request.NetworkInterface, command, out cli);
                        // The network answer is a whole frame as text. ControlParse strips the
                        // header so that cli holds only the payload, as it does on the serial
                        // path.
                        if (answered)
                            cli = ProtocolParser.ControlParse(cli).Payload;
                    }
                    // Successful is cleared first, so a transport failure returns with no CLI or
                    // Value set.
                    response.Successful = false;
                    if (!answered)
                        return;
                    response.CLI = cli;
                    response.Value = ConvertSWVersionCLIToMDM(cli);
                    // A null conversion means an unreadable answer. The exception is thrown after
                    // CLI is stored, so whoever catches it still sees the raw answer.
                    response.Successful = response.Value != null;
                    if (!response.Successful)
                        throw new CLIResponseNGException(request, response);
                    break;
            }
        }
    }
}
