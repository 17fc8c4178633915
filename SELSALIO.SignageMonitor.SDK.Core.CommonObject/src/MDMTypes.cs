using System.Collections.Generic;

namespace SELSALIO.SignageMonitor.SDK.Core.CommonObject
{
	/// <summary>
	/// Whether a command reads or writes a monitor setting
	/// </summary>
	public enum MDMControlCommand
	{
		Get,
		Set
	}

	/// <summary>
	/// Kind of an MDMControlRequest: a control command or a monitor search
	/// </summary>
	public enum MDMMessageType
	{
		RequestControl,
		RequestSearch
	}

	/// <summary>
	/// Feature of a control command
	/// </summary>
	public enum ControlParam1
	{
		SW
	}

	/// <summary>
	/// Function of a feature
	/// </summary>
	public enum ControlParam2
	{
		GET_SW_VERSION
	}

	public class Enum
	{
		/// <summary>
		/// Session state of a monitor
		/// </summary>
		public enum State
		{
			Disconnected,
			Standby,
			Connected
		}
	}

	/// <summary>
	/// Answer of a MAC registration (Command, Data) or of a monitor list (Command, FixCount, FixIPList)
	/// </summary>
	public class ResponseData
	{
		private string command;
		private string data;
		private int fixCount;
		private List<int> fixIPList;

		public string Command { get => command; set => command = value; }
		public string Data { get => data; set => data = value; }
		public int FixCount { get => fixCount; set => fixCount = value; }
		public List<int> FixIPList { get => fixIPList; set => fixIPList = value; }
	}
}

namespace SELSALIO.SignageMonitor.SDK.Core.IPlugIn
{
	using System;
	using SELSALIO.SignageMonitor.SDK.Core.CommonObject;

	/// <summary>
	/// A model driver plug-in that ModelDriverManager loads from its folder
	/// </summary>
	public interface IDriverPlugIn
	{
		event EventHandler OnMonitorEventOccurred;
		void Initialize();
		void Release();
		IList<string> GetSupportModels();
		IList<string> GetSupportFeatures(string modelName);
		string GetAllowedSoftwareVersion(string modelName);
		IDictionary<string, IList<string>> GetParametersOfFeature(MDMControlRequest request);
		void Request(MDMControlRequest req, ref MDMControlResponse res);
	}
}
