using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Sockets;

namespace SELSALIO.SignageMonitor.SDK.Core.CommonObject
{
	/// <summary>
	/// CLI 응답이 NAK
	/// Exception 처리
	/// </summary>
	public class CLIResponseNGException : System.ApplicationException 
	{
		#region Field
		/// <summary>
		/// The request that drew the NAK, kept so the handler can retry or report it.
		/// </summary>
		private MDMControlRequest request;
		private MDMControlResponse response;
		#endregion

		#region Properties
		public MDMControlRequest Request
		{
			get { return request; }
			set { request = value; }
		}
		
		public MDMControlResponse Response
		{
			get { return response; }
			set { response = value; }
		}
		#endregion

		#region Methods
		
		/// <summary>
		/// No message is passed to the base class, so callers must read Request and Response to
		/// learn which command was rejected and what the monitor answered. Either argument may be
		/// null; nothing here checks them.
		/// </summary>
		public CLIResponseNGException(MDMControlRequest req, MDMControlResponse res)
		{
			Request  = req;
			Response = res;
		}
		#endregion
	}

	#region SerialInterfac Class
	/// <summary>
	/// Serial 통신 Property
	/// </summary>
	public class SerialInterface
	{
		#region Field
		private int setID;
		private string comPortName;
		private int comPortBaudRate;
		private int comPortDataBits;
		private string comPortParity;
		private string comPortStopBits;
		private int iTimeOut;
		private string mac;
		#endregion

		#region Properties
		public int SetID
		{
			get { return setID; }
			set { setID = value; }
		}

		public string COMPortName
		{
			get { return comPortName; }
			set { comPortName = value; }
		}

		public int COMPortBaudRate
		{
			get { return comPortBaudRate; }
			set { comPortBaudRate = value; }
		}

		public int COMPortDataBits
		{
			get { return comPortDataBits; }
			set { comPortDataBits = value; }
		}

		public string COMPortParity
		{
			get { return comPortParity; }
			set { comPortParity = value; }
		}

		public string COMPortStopBits
		{
			get { return comPortStopBits; }
			set { comPortStopBits = value; }
		}

		public int TimeOut
		{
			get { return iTimeOut; }
			set { iTimeOut = value; }
		}

		public String MACAddr
        {
			get { return mac; }
			set { mac = value; }
        }
		#endregion

		#region Methods
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			// Only the port name and SetID appear; baud rate, data bits, parity, stop bits,
			// timeout and MAC are not part of the text. A null port name prints as empty.
			sb.AppendFormat("TYPE=RS232\nPORT={0}\nSetID={1}", COMPortName, SetID);
			return sb.ToString();
		}		
		#endregion
	}
	#endregion

	#region NetworkInterface Class
	/// <summary>
	/// Network 통신 Property
	/// </summary>
	public class NetworkInterface
	{
		#region Field
		/// <summary>
		/// The socket is only stored here; opening and closing it happen elsewhere.
		/// </summary>
		private Socket socketServ;
		private string ipAddress;
		private string mac;				// add mac address information
		private int dataPort;
		private int controlPort;
		private int timeOut;
		private int junkSize;
		
		// Session property
		private bool isSessionOpened;						// Session restore flag for preventing access after close stream or connection
		private string connectionType;						// interface type - serial(RS232) or network

		// Connection property
		private bool initConnection;						// Connection initial flag for preventing access before connection
		/// <summary>
		/// CommunicationVersion exposes this value.
		/// </summary>
		private int iVersion;								// communication version (protocol version)

		// Control property
		private bool isUpdateStatus;						// Update Status Flag
		private string isSendStatus;						// String for Display Main Form Status
		private Enum.State status = Enum.State.Disconnected;	// session state of the monitor
		private List<System.Net.IPAddress> fixIPList = new List<System.Net.IPAddress>();
		private List<System.Net.IPAddress> noFixIPList = new List<System.Net.IPAddress>();
		#endregion

		#region Properties
		public Socket ClientSock
		{
			get { return socketServ; }
			set { socketServ = value; }
		}

		public string IPAddress
		{
			get { return ipAddress; }
			set { ipAddress = value; }
		}

		/// <summary>
		/// The same address as IPAddress, as an IPAddress object.
		/// </summary>
		public System.Net.IPAddress IP
		{
			get { return ipAddress == null ? null : System.Net.IPAddress.Parse(ipAddress); }
			set { ipAddress = value == null ? null : value.ToString(); }
		}

		public string MACAddress
		{
			get { return mac; }
			set { mac = value; }
		}

		public int DataPort
		{
			get { return dataPort; }
			set { dataPort = value; }
		}

		public int ControlPort
		{
			get { return controlPort; }
			set { controlPort = value; }
		}

		/// <summary>
		/// The monitor's TCP port for direct requests: ControlPort, or DEFAULT_PORT_NUM while that is unset.
		/// </summary>
		public int Port
		{
			get { return controlPort != 0 ? controlPort : Constants.DEFAULT_PORT_NUM; }
			set { controlPort = value; }
		}

		public int TimeOut
		{
			get { return timeOut; }
			set { timeOut = value; }
		}

		public int JunkSize
		{
			get { return junkSize; }
			set { junkSize = value; }
		}

		/// <summary>
		/// This returns isSessionOpened, the session flag, not InitConnection. The two are tracked
		/// separately.
		/// </summary>
		public bool ISConnection
		{
			get { return isSessionOpened; }
			set { isSessionOpened = value; }
		}

		public string ConnectionType
		{
			get { return connectionType; }
			set { connectionType = value; }
		}

		public bool InitConnection
		{
			get { return initConnection; }
			set { initConnection = value; }
		}

		public int CommunicationVersion
		{
			get { return iVersion; }
			set { iVersion = value; }
		}

		public bool IsUpdateStatus
		{
			get { return isUpdateStatus; }
			set { isUpdateStatus = value; }
		}

		public string IsSendStatus
		{
			get { return isSendStatus; }
			set { isSendStatus = value; }
		}

		public Enum.State Status
		{
			get { return status; }
			set { status = value; }
		}

		public List<System.Net.IPAddress> FixIPList
		{
			get { return fixIPList; }
		}

		public List<System.Net.IPAddress> NoFixIPList
		{
			get { return noFixIPList; }
		}
		#endregion

		#region Methods
		/// <summary>
		/// Forgets the known state of the monitor, so that it is learnt again.
		/// </summary>
		public void ResetWakeUp()
		{
			status = Enum.State.Disconnected;
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			// The comparison is exact and case-sensitive, so "network" or a null type takes the
			// RS232 branch.
			if( connectionType == "NETWORK" )
				sb.AppendFormat("TYPE=NETWORK\nIP={0}\nPort1={1}\nPort2={2}", IPAddress, DataPort, ControlPort);
			else
				sb.AppendFormat("TYPE=RS232\nPORT={0}", ControlPort);
			return sb.ToString();
		}		
		#endregion
	}
	#endregion

	#region MDMControlRequest Class
	/// <summary>
	/// MDM Library Function 호출시 전달되는 Message
	/// </summary>
	public class MDMControlRequest
	{
		#region Properties(Mandatory)
		/// <summary>
		/// These are public fields, not properties, and neither is set by the class. A request may
		/// carry either or both, and code reading them must allow for null.
		/// </summary>
		public NetworkInterface NetworkInterface;
		public SerialInterface SerialInterface;

		/// <summary>
		/// 무선 통신 Platform
		/// </summary>
		private string platform;
		public string Platform
		{
			get { return platform; }
			set { platform = value; }
		}

		/// <summary>
		/// 무선 통신 Protocol
		/// </summary>
		private int protocol;
		public int Protocol
		{
			get { return protocol; }
			set { protocol = value; }
		}

		/// <summary>
		/// 전시된 Mode Name
		/// </summary>
		private string modelName;
		public string ModelName
		{
			get { return modelName; }
			set { modelName = value; }
		}

		/// <summary>
		/// Monitor에 전달할 명령
		/// </summary>
		private MDMControlCommand command;
		public MDMControlCommand Command
		{
			get { return command; }
			set { command = value; }
		}

		/// <summary>
		/// Control request or monitor search
		/// </summary>
		private MDMMessageType messageType;
		public MDMMessageType MessageType
		{
			get { return messageType; }
			set { messageType = value; }
		}

		/// <summary>
		/// Keyword of a monitor search
		/// </summary>
		private string searchKeyword;
		public string SearchKeyword
		{
			get { return searchKeyword; }
			set { searchKeyword = value; }
		}

		/// <summary>
		/// Time-out of a monitor search, in milliseconds
		/// </summary>
		private int timeOut;
		public int TimeOut
		{
			get { return timeOut; }
			set { timeOut = value; }
		}
		#endregion

		#region Properties(Feature)
		/// <summary>
		/// Feature and function of the command (SW, GET_SW_VERSION)
		/// </summary>
		public ControlParam1 controlParam1;
		public ControlParam2 controlParam2;

		/// <summary>
		/// Monitor의 기능 (Power, Control등)
		/// </summary>
		private string feature;
		public string Feature
		{
			get { return feature; }
			set { feature = value; }
		}

		/// <summary>
		/// 기능의 대한 부수 옵션(Input, AspectRatio)
		/// </summary>
		private int setID;
		/// <summary>
		/// The summary above speaks of a feature option, but this member is an int named SetID; go
		/// by how callers use it.
		/// </summary>
		public int SetID
		{
			get { return setID; }
			set { setID = value; }
		}
		#endregion
		
		#region Properties(Common)
		/// <summary>
		/// Monitor Setting에 대한 File Name
		/// </summary>
		private string settings;
		public string Settings
		{
			get { return settings; }
			set { settings = value; }
		}

		/// <summary>
		/// CLI 명령어
		/// </summary>
		private string cli;
		public string CLI
		{
			get { return cli; }
			set { cli = value; }
		}

		/// <summary>
		/// Upgrade File Name
		/// </summary>
		private string fileName;
		public string FileName
		{
			get { return fileName; }
			set { fileName = value; }
		}

		private int option;
		public int Option
		{
			get { return option; }
			set { option = value; }
		}

		/// <summary>
		/// 다국어 버전 Code
		/// </summary>
		private string cultureInfo;
		public string CultureInfo
		{
			get { return cultureInfo; }
			set { cultureInfo = value; }
		}
		#endregion

		#region Methods
		/// <summary>
		/// Platform이 webOS인 Model인지 판별
		/// 지원을 시작하는 platform digit은 webOS20의 경우 5번째 Model에 의해서 추가
		/// </summary>
		public bool iswebOSModel(string platformDigit)
		{
			// A null digit string makes both checks return false, so it is never reported as
			// webOS.
			if( iswebOS20Model(platformDigit) || iswebOS30Model(platformDigit) )
				return true;
			else
				return false;
		}

		/// <summary>
		/// Platform이 webOS 2.0인 Model인지 판별
		/// 지원을 시작하는 platform digit은 webOS20의 경우 5번째 Model에 의해서 추가
		/// </summary>
		public bool iswebOS20Model(string platformDigit)
		{
			// Any non-null string passes this check, including an empty one, so only null returns
			// false here without searching.
			if( platformDigit != null || platformDigit == "" )
			{
				// True only when the first "5" sits at index 4. For example, "ABCD5X" gives true,
				// but "5BCD5X" gives false because IndexOf reports the earlier "5" at index 0.
				if( platformDigit.IndexOf("5") == 4 )
					return true;
				else
					return false;
			}
			else
				return false;
		}

		/// <summary>
		/// Platform이 webOS 3.0인 Model인지 판별
		/// 지원을 시작하는 platform digit은 webOS30의 경우 5번째 Model에 의해서 추가
		/// </summary>
		public bool iswebOS30Model(string platformDigit)
		{
			// Any non-null string passes this check, including an empty one, so only null returns
			// false here without searching.
			if( platformDigit != null || platformDigit == "" )
			{
				// True only when the first "500" starts at index 4. When the first "5" is also at
				// index 4, iswebOS20Model gives true for the same string.
				if( platformDigit.IndexOf("500") == 4 )
					return true;
				else
					return false;
			}
			else
				return false;
		}
		#endregion
	}
	#endregion

	#region MDMControlResponse Class
	public class MDMControlResponse
	{
		/// <summary>
		/// MDM Library 함수 호출에 대한 Monitor의 응답 Flag
		/// </summary>
		private bool successful;
		/// <summary>
		/// False is what CLIResponseNGException is raised for, with this response attached.
		/// </summary>
		public bool Successful
		{
			get { return successful; }
			set { successful = value; }
		}

		/// <summary>
		/// 상세 응답 정보
		/// </summary>
		private string cli;
		public string CLI
		{
			get { return cli; }
			set { cli = value; }
		}

		/// <summary>
		/// Returned alongside CLI; it is independent of Successful and may be set when the call
		/// failed.
		/// </summary>
		private string settings;
		public string Settings
		{
			get { return settings; }
			set { settings = value; }
		}

		/// <summary>
		/// Value that the monitor answered (software version, found monitors)
		/// </summary>
		private string value;
		public string Value
		{
			get { return value; }
			set { this.value = value; }
		}

		/// <summary>
		/// Answer of MAC registration and monitor list requests
		/// </summary>
		private ResponseData data = new ResponseData();
		public ResponseData Data
		{
			get { return data; }
			set { data = value; }
		}
	}
	#endregion

	#region FileName Class
	public class FileName
	{
		#region Field
		private string fileName;
		#endregion

		#region Properties
		public string Name
		{
			get { return fileName; }
			set { fileName = value; }
		}
		#endregion
	}
	#endregion
}
