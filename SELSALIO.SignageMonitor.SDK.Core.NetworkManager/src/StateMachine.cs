/*
 * Keeps process-wide, static records of monitor sessions, keyed by the monitor's IPAddress string.
 * StateMachine holds the saved NetworkInterface entries and their Status, Locker counts how many
 * callers hold a session open, and RegisterMac records MAC addresses. Each table locks on itself
 * around every access. NotifyHandler.TimeOutHandling writes Disconnected or Standby into the saved
 * entry and raises MonitorEvent, which CommonDriverPlugIn passes on. GetStateInfo later reads that
 * Status back.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SELSALIO.SignageMonitor.SDK.Core.CommonObject;
using Enum = SELSALIO.SignageMonitor.SDK.Core.CommonObject.Enum;
using SELSALIO.SignageMonitor.SDK.Core.LogManager;

namespace SELSALIO.SignageMonitor.SDK.Core.NetworkManager
{
    /// <summary>
    /// Monitors whose control session the SDK holds, by address.
    /// </summary>
    public static class StateMachine
    {
        /// <summary>
        /// The dictionary is public, so other code reading or changing it stays consistent with
        /// these methods only if it locks on the same dictionary.
        /// </summary>
        public static Dictionary<string, NetworkInterface> ConnectionList = new Dictionary<string, NetworkInterface>();

        public static void AddConnectionInfo(NetworkInterface inf)
        {
            lock (ConnectionList)
            {
                inf.Status = Enum.State.Connected;
                // The indexer replaces an earlier entry for the same address instead of throwing,
                // so re-adding a monitor keeps only the latest object.
                ConnectionList[inf.IPAddress] = inf;
            }
        }

        public static void RemoveConnectionInfo(NetworkInterface inf)
        {
            lock (ConnectionList)
            {
                inf.Status = Enum.State.Disconnected;
                // Removing an address that is not listed does nothing. Status is still set to
                // Disconnected on the object passed in, which may not be the saved one.
                ConnectionList.Remove(inf.IPAddress);
            }
        }

        /// <summary>
        /// The saved entry of the monitor at inf's address, or null.
        /// </summary>
        public static NetworkInterface GetInfo(NetworkInterface inf)
        {
            lock (ConnectionList)
            {
                NetworkInterface saved;
                return ConnectionList.TryGetValue(inf.IPAddress, out saved) ? saved : null;
            }
        }

        /// <summary>
        /// Standby for a monitor whose data request timed out (its session stays), else Disconnected.
        /// </summary>
        public static object GetStateInfo(NetworkInterface inf)
        {
            // A monitor with no saved entry is judged by the Status of the object passed in.
            NetworkInterface saved = GetInfo(inf) ?? inf;
            // Only Standby maps to a Standby object; both Connected and Disconnected give a
            // Disconnected object.
            if (saved.Status == Enum.State.Standby)
                return new Standby();
            return new Disconnected();
        }
    }

    public class Disconnected
    {
    }

    public class Standby
    {
    }

    public enum ConnectionType
    {
        control,
        sendData
    }

    /// <summary>
    /// How many callers hold each monitor's session open.
    /// </summary>
    public static class Locker
    {
        private static Dictionary<string, int> openCount = new Dictionary<string, int>();

        public static bool IsAlreadyOpen(NetworkInterface inf)
        {
            lock (openCount)
            {
                int count;
                return openCount.TryGetValue(inf.IPAddress, out count) && count > 0;
            }
        }

        public static void Lock(NetworkInterface inf)
        {
            // Lock sets the count to 1 whatever it was before; a count of 3 becomes 1.
            lock (openCount) openCount[inf.IPAddress] = 1;
        }

        public static void Increase(NetworkInterface inf)
        {
            lock (openCount)
            {
                int count;
                // For an unknown address TryGetValue leaves count at 0, so the first Increase
                // stores 1.
                openCount.TryGetValue(inf.IPAddress, out count);
                openCount[inf.IPAddress] = count + 1;
            }
        }

        public static void Decrease(NetworkInterface inf)
        {
            lock (openCount)
            {
                int count;
                // The count never goes below zero; Decrease on an unknown address or a count of 0
                // changes nothing.
                if (openCount.TryGetValue(inf.IPAddress, out count) && count > 0)
                    openCount[inf.IPAddress] = count - 1;
            }
        }
    }

    /// <summary>
    /// MAC addresses registered again by a recovered session.
    /// </summary>
    public static class RegisterMac
    {
        /// <summary>
        /// Upper- and lower-case spellings of the same MAC count as one entry.
        /// </summary>
        private static HashSet<string> saved = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public static bool CheckRegisterMac(NetworkInterface inf)
        {
            // A null MAC is never saved, so it never counts as registered.
            lock (saved) return inf.MACAddress != null && saved.Contains(inf.MACAddress);
        }

        public static void SaveRegisterMac(NetworkInterface inf)
        {
            lock (saved) if (inf.MACAddress != null) saved.Add(inf.MACAddress);
        }
    }

    /// <summary>
    /// Reports a monitor that did not answer in time: LOST on the control connection, TIMEOUT on data.
    /// </summary>
    public static class NotifyHandler
    {
        public const string LOST = "LOST";
        public const string TIMEOUT = "TIMEOUT";

        public static event EventHandler<ReceiveEventArgs> MonitorEvent;

        public static void TimeOutHandling(NetworkInterface inf, ConnectionType ct)
        {
            // The status is written to the saved entry so that a later GetStateInfo sees it; an
            // unsaved monitor gets it on inf.
            NetworkInterface saved = StateMachine.GetInfo(inf) ?? inf;
            saved.Status = ct == ConnectionType.control ? Enum.State.Disconnected : Enum.State.Standby;
            string message = ct == ConnectionType.control ? LOST : TIMEOUT;
            Logger.Log.DebugFormat("monitor {0}: {1}", inf.IPAddress, message);

            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a null call.
            EventHandler<ReceiveEventArgs> handler = MonitorEvent;
            if (handler != null)
                handler(null, new ReceiveEventArgs(message, inf.CommunicationVersion, 0) { NetInterface = inf });
        }
    }

    public static class Json
    {
        /// <summary>
        /// Texts of a wake-on-LAN result.
        /// </summary>
        public static class WolResponse
        {
            /// <summary>
            /// Serialized once, when the type is first used, into a JSON object with a single WOL
            /// property.
            /// </summary>
            public static readonly string Succeed = JsonConvert.SerializeObject(new { WOL = "Succeed" });
            public static readonly string Failed = JsonConvert.SerializeObject(new { WOL = "Failed" });
        }
    }
}
