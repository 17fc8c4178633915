// The SDK's example: a monitoring program's part for the monitors given as IP,MAC,MODEL arguments.
//   dotnet run --project example -- [--keyword GP4] [--search-port 9762] IP,MAC,MODEL ...
using System;
using System.Collections.Generic;
using SELSALIO.SignageMonitor.SDK.Core.CommonObject;
using SELSALIO.SignageMonitor.SDK.Core.DriverManager;
using SELSALIO.SignageMonitor.SDK.Driver.CommonDriver;

public static class Program
{
    public static void Main(string[] args)
    {
        string keyword = "GP4";
        int searchPort = 9762;
        List<NetworkInterface> monitors = new List<NetworkInterface>();
        List<string> models = new List<string>();
        for (int i = 0; i < args.Length; i++)
        {
            // ++i consumes the following argument as the value; a flag given last with no value
            // throws IndexOutOfRangeException.
            if (args[i] == "--keyword")
                keyword = args[++i];
            else if (args[i] == "--search-port")
                searchPort = int.Parse(args[++i]);
            else
            {
                // Every other argument needs at least three comma-separated fields, or fields[2]
                // throws.
                string[] fields = args[i].Split(',');
                // A TimeOut of 1000 ms is positive, so RequestSocket uses it instead of its
                // fallback constant.
                monitors.Add(new NetworkInterface { IPAddress = fields[0], MACAddress = fields[1], TimeOut = 1000, ConnectionType = "NETWORK" });
                // models is filled in step with monitors, so models[i] always belongs to
                // monitors[i] in the loop below.
                models.Add(fields[2]);
            }
        }

        ModelDriverManager manager = ModelDriverManager.Instance;
        manager.InitMDM();
        Console.WriteLine("Models: " + string.Join(", ", manager.GetModelList()));
        manager.InitServer(monitors);

        IList<string> found;
        // The search waits 1000 ms for answers on searchPort.
        manager.SearchMonitors(keyword, searchPort, 1000, out found);
        Console.WriteLine("Search '{0}': {1} found", keyword, found.Count);
        foreach (string monitor in found)
            Console.WriteLine("  " + monitor);

        for (int i = 0; i < monitors.Count; i++)
        {
            // Each request asks the SW feature for GET_SW_VERSION, the only values those enums
            // define.
            MDMControlRequest request = new MDMControlRequest { NetworkInterface = monitors[i], ModelName = models[i], controlParam1 = ControlParam1.SW, controlParam2 = ControlParam2.GET_SW_VERSION };
            MDMControlResponse response = new MDMControlResponse();
            manager.Request(request, ref response);
            // Value is printed only when Successful is true; otherwise "not read" is printed.
            Console.WriteLine("{0} {1}: software version {2}", monitors[i].IPAddress, models[i], response.Successful ? response.Value : "not read");

            // A fresh response for each call keeps an earlier Successful or Value from carrying
            // over.
            response = new MDMControlResponse();
            ModelDriver.RegisterMACAddr(request, ref response);
            Console.WriteLine("  MAC registration: {0} {1}", response.Data.Command, response.Data.Data);

            response = new MDMControlResponse();
            ModelDriver.CheckMonitorList(request, ref response);
            // FixIPList can be null when no list arrived, so an empty list stands in for
            // string.Join.
            Console.WriteLine("  monitor list: {0} entries [{1}]", response.Data.FixCount, string.Join(", ", response.Data.FixIPList ?? new List<int>()));
        }
        manager.Stop();
    }
}
