using System;
using System.Collections.Generic;
using System.Linq;
using SELSALIO.SignageMonitor.SDK.Core.CommonObject;
using SELSALIO.SignageMonitor.SDK.Core.IPlugIn;
using SELSALIO.SignageMonitor.SDK.Core.NetworkManager;
using SELSALIO.SignageMonitor.SDK.Driver.CommonDriver.Features;

namespace SELSALIO.SignageMonitor.SDK.Driver.CommonDriver
{
    /// <summary>
    /// The driver plug-in of this part: the model families of Platform, the features of ModelDriver.
    /// A model name such as GP4_FHD_32 belongs to the family before its first '_'.
    /// </summary>
    public class CommonDriverPlugIn : IDriverPlugIn
    {
        private Platform platform = new Platform();

        public event EventHandler OnMonitorEventOccurred;

        public void Initialize()
        {
            platform.InitPlatform();
            NotifyHandler.MonitorEvent += NotifyHandler_MonitorEvent;
        }

        public void Release()
        {
            NotifyHandler.MonitorEvent -= NotifyHandler_MonitorEvent;
        }

        // a monitor lost or timed out: sender is its NetworkInterface
        private void NotifyHandler_MonitorEvent(object sender, ReceiveEventArgs e)
        {
            EventHandler handler = OnMonitorEventOccurred;
            if (handler != null)
                handler(e.NetInterface, e);
        }

        public IList<string> GetSupportModels()
        {
            return platform.Gp2Models.Concat(platform.Gp4Models).Concat(platform.L14Models).Concat(platform.L15Models)
                .Concat(platform.M14Models).Concat(platform.H13Models).Concat(platform.Lm15uModels).ToList();
        }

        public IList<string> GetSupportFeatures(string modelName)
        {
            return System.Enum.GetNames(typeof(ControlParam1)).ToList();
        }

        /// <summary>
        /// The FW_Support_ver1 pattern of the model's family, or null.
        /// </summary>
        public string GetAllowedSoftwareVersion(string modelName)
        {
            return platform.FW_Support_ver1.FirstOrDefault(pattern => pattern.StartsWith(modelName.Split('_')[0] + "_"));
        }

        /// <summary>
        /// The parameter lists that the feature has, by name (parameter1 to parameter4).
        /// </summary>
        public IDictionary<string, IList<string>> GetParametersOfFeature(MDMControlRequest request)
        {
            IList<string>[] parameters = new IList<string>[4];
            SoftwareVersionCheck.GetParameters(request, out parameters[0], out parameters[1], out parameters[2], out parameters[3]);
            Dictionary<string, IList<string>> result = new Dictionary<string, IList<string>>();
            for (int i = 0; i < parameters.Length; i++)
                if (parameters[i] != null)
                    result.Add("parameter" + (i + 1), parameters[i]);
            return result;
        }

        /// <summary>
        /// A search keeps the found monitors ("IP MAC model") of the request's model, separated by commas;
        /// a control request goes to ModelDriver.
        /// </summary>
        public void Request(MDMControlRequest req, ref MDMControlResponse res)
        {
            if (req.MessageType == MDMMessageType.RequestSearch)
            {
                IList<string> found;
                NetworkHandler.SearchMonitors(req.SearchKeyword, req.NetworkInterface.Port, req.TimeOut, out found);
                List<string> kept = found.Where(monitor => monitor.Split(' ').Last() == req.ModelName).ToList();
                res.Value = string.Join(",", kept);
                res.Successful = kept.Count > 0;
            }
            else
                ModelDriver.Request(req, ref res);
        }
    }
}
