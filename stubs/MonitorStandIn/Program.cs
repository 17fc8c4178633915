// Stand-in for signage monitors (devices), started from the command line:
//   MonitorStandIn --monitor IP,MAC,MODEL,VERSION[,FIXIP;FIXIP...] [--monitor ...]
//                  [--search-port N] [--serial DEVICE]
// --serial answers RS232 commands on DEVICE as the first monitor. Lines on standard input:
// "drop IP" ends that monitor's session without a StopRC.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace MonitorStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            List<StandInMonitor> monitors = new List<StandInMonitor>();
            int searchPort = 9762;
            string serial = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--search-port")
                    searchPort = int.Parse(args[i + 1]);
                else if (args[i] == "--serial")
                    serial = args[i + 1];
                else if (args[i] == "--monitor")
                {
                    string[] f = args[i + 1].Split(',');
                    IEnumerable<int> fixIPs = f.Length > 4 ? f[4].Split(';', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse) : new int[0];
                    monitors.Add(new StandInMonitor(f[0], f[1], f[2], f[3], fixIPs));
                }
                else
                    throw new ArgumentException("Unknown option " + args[i]);
            }
            foreach (StandInMonitor monitor in monitors)
            {
                monitor.SearchPort = searchPort;
                monitor.Start();
                Console.WriteLine("monitor stand-in {0} {1} {2} {3}", monitor.IP, monitor.MAC, monitor.Model, monitor.Version);
            }
            if (serial != null)
                monitors[0].ServeSerial(serial);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Split(' ');
                if (words.Length == 2 && words[0] == "drop")
                    monitors.Where(m => m.IP.ToString() == words[1]).ToList().ForEach(m => m.DropSession());
            }
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
