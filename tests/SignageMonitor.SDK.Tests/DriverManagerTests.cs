/*
 * Checks what ModelDriverManager reports about models, features and allowed firmware, and how
 * monitor events reach registered handlers. It also checks the resource strings behind those
 * events. The class is in the "monitors" collection, so the shared Monitors fixture exists before
 * these tests run, even though no test here takes it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using SELSALIO.SignageMonitor.SDK.Core.CommonObject;
using SELSALIO.SignageMonitor.SDK.Core.DriverManager;
using SELSALIO.SignageMonitor.SDK.Core.NetworkManager;
using SELSALIO.SignageMonitor.SDK.Driver.CommonDriver;
using Xunit;

namespace SignageMonitor.SDK.Tests
{
    [Collection("monitors")]
    public class DriverManagerTests
    {
        [Fact]
        public void CatalogueComesFromTheLoadedPlugIn()
        {
            // The catalogue checks run after InitMDM on the singleton manager, which the fixture
            // has already initialised once; the test asserts the lists are still present after
            // this second call.
            ModelDriverManager.Instance.InitMDM();
            Assert.Contains("GP4", ModelDriverManager.Instance.GetModelList());
            Assert.Contains("SGP2-SCS", ModelDriverManager.Instance.GetModelList());
            Assert.Equal(new[] { "SW" }, ModelDriverManager.Instance.GetFeatureList("GP4_FHD_32"));
            Assert.Equal("GP4_XXCOMXX_XX.XX.XX", ModelDriverManager.Instance.GetAllowedSoftwareVersion("GP4_FHD_32"));
            Assert.Equal("SGP4_XXCOMXX_XX.XX.XX", ModelDriverManager.Instance.GetAllowedSoftwareVersion("SGP4_UHD_55"));
            // A model absent from the catalogue gives null rather than an empty list or an empty
            // string, so callers must check for null.
            Assert.Null(ModelDriverManager.Instance.GetFeatureList("ZZ9_FHD_32"));
            Assert.Null(ModelDriverManager.Instance.GetAllowedSoftwareVersion("ZZ9_FHD_32"));
        }

        [Fact]
        public void ParametersOfTheSoftwareVersionFeature()
        {
            MDMControlRequest request = new MDMControlRequest { ModelName = "GP4_FHD_32", controlParam1 = ControlParam1.SW, controlParam2 = ControlParam2.GET_SW_VERSION };
            IDictionary<string, IList<string>> parameters = ModelDriverManager.Instance.GetParametersOfFeature(request);
            // For GP4_FHD_32 with SW / GET_SW_VERSION there is exactly one key, and its three
            // values must keep the order shown.
            Assert.Equal(new[] { "parameter2" }, parameters.Keys);
            Assert.Equal(new[] { "lg1180", "CUSTOM", "CZ 1*000000 *0*0 OK 0" }, parameters["parameter2"]);

            // The cast to 7 keeps a known model but asks for an unlisted parameter. The result is
            // an empty dictionary, while an unknown model gives null.
            request.controlParam2 = (ControlParam2)7;
            Assert.Empty(ModelDriverManager.Instance.GetParametersOfFeature(request));
            request.ModelName = "ZZ9_FHD_32";
            Assert.Null(ModelDriverManager.Instance.GetParametersOfFeature(request));
        }

        [Fact]
        public void MonitorEventReachesTheManagersHandlers()
        {
            List<Tuple<object, string>> heard = new List<Tuple<object, string>>();
            // The sender is recorded with the message, so the last assertion also checks that the
            // event's sender is the NetworkInterface itself.
            EventHandler handler = (sender, e) => heard.Add(Tuple.Create(sender, ((ReceiveEventArgs)e).Message));
            ModelDriverManager.Instance.RegisterEventHandler(ref handler);
            try
            {
                NetworkInterface inf = Monitors.Interface("127.0.0.8");
                // No session exists for 127.0.0.8. A time-out on the data connection moves the
                // monitor to Standby and raises "TIMEOUT"; a time-out on the control connection
                // then moves it to Disconnected and raises "LOST", in that order.
                NotifyHandler.TimeOutHandling(inf, ConnectionType.sendData);
                Assert.IsType<Standby>(StateMachine.GetStateInfo(inf));
                NotifyHandler.TimeOutHandling(inf, ConnectionType.control);
                Assert.IsType<Disconnected>(StateMachine.GetStateInfo(inf));
                Assert.Equal(new[] { Tuple.Create((object)inf, "TIMEOUT"), Tuple.Create((object)inf, "LOST") }, heard);
            }
            finally
            {
                // The handler is removed in finally because the manager is a process-wide
                // singleton, and a leftover handler would keep collecting events from later tests.
                ModelDriverManager.Instance.OnMonitorEventOccurred -= handler;
            }
        }

        [Fact]
        public void LanguageResourcesNameTheMonitorEvents()
        {
            // NotifyHandler.LOST and TIMEOUT are resource keys. The invariant culture yields the
            // English text, and ko-KR yields the Korean one.
            Assert.Equal("The monitor does not answer on its control connection.", LanguageHelper.Instance.ResourceManager.GetString(NotifyHandler.LOST, CultureInfo.InvariantCulture));
            Assert.Equal("모니터가 데이터 요청에 제때 응답하지 않았습니다.", LanguageHelper.Instance.ResourceManager.GetString(NotifyHandler.TIMEOUT, new CultureInfo("ko-KR")));
        }
    }
}
