using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using SELSALIO.SignageMonitor.SDK.Core.CommonDriver;
using SELSALIO.SignageMonitor.SDK.Core.LogManager;
using SELSALIO.SignageMonitor.SDK.Core.IPlugIn;
using SELSALIO.SignageMonitor.SDK.Core.CommonObject;
using SELSALIO.SignageMonitor.SDK.Core.NetworkManager;

namespace SELSALIO.SignageMonitor.SDK.Core.DriverManager
{
	/// <summary>
	/// Core class for managing model driver plug-ins.
	/// </summary>
	public sealed class ModelDriverManager
	{
		private static readonly ModelDriverManager instance;

		private List<DriverPlugInWrapper> _loadedPlugins;

		private EventHandler onMonitorEventOccurred;

		private object _lock = new object();

		public event EventHandler OnMonitorEventOccurred
		{
			add
			{
				onMonitorEventOccurred += value;
			}
			remove
			{
				onMonitorEventOccurred -= value;
			}
		}

		/// <summary>
		/// Gets instance of ModelDriverManager.
		/// </summary>
		public static ModelDriverManager Instance
		{
			get
			{
				return instance;
			}
		}

		static ModelDriverManager()
		{
			// The type initializer runs once, so every caller shares this single instance.
			instance = new ModelDriverManager();
		}

		private ModelDriverManager()
		{
			_loadedPlugins = new List<DriverPlugInWrapper>();
		}

		public void InitMDM()
		{
			this.LoadPlugins();
		}

		/// <summary>
		/// Starts the monitor server and the control session of each listed monitor.
		/// </summary>
		public void InitServer(List<NetworkInterface> list)
		{
			new NetworkHandler().StartServer(list);
			foreach (NetworkInterface inf in list)
			{
				NetworkHandler.InitStartSession(inf);
			}
		}

		/// <summary>
		/// Stops the monitors' sessions and the server.
		/// </summary>
		public void Stop()
		{
			List<NetworkInterface> monitors = NetworkHandler._hServer.GetRecoveryList();
			NetworkHandler._hServer.ClearRecoveryList();
			foreach (NetworkInterface inf in monitors)
			{
				SocketAsyncEventArgs session = NetworkHandler._hServer.GetCurrentNetworkInfo(inf);
				if (session != null)
				{
					session.Dispose();
					NetworkHandler.InitStopSession(inf);
				}
			}
			NetworkHandler._hServer.Close();
		}

		public IList<string> GetModelList()
		{
			lock (this._lock)
			{
				return this._loadedPlugins.SelectMany(plugin => plugin.GetSupportModels()).Distinct().ToList();
			}
		}

		/// <summary>
		/// Features of the model from the plug-in that supports it, or null.
		/// </summary>
		public IList<string> GetFeatureList(string modelName)
		{
			lock (this._lock)
			{
				DriverPlugInWrapper plugin = this._loadedPlugins.FirstOrDefault(p => p.IsModelSupported(modelName));
				return plugin == null ? null : plugin.GetSupportFeatures(modelName);
			}
		}

		public string GetAllowedSoftwareVersion(string modelName)
		{
			lock (this._lock)
			{
				DriverPlugInWrapper plugin = this._loadedPlugins.FirstOrDefault(p => p.IsModelSupported(modelName));
				return plugin == null ? null : plugin.GetAllowedSoftwareVersion(modelName);
			}
		}

		/// <summary>
		/// Gets supported MCU feature parameters.
		/// </summary>
		/// <param name="request"> Request message</param>
		/// <returns>Supported MCU feature parameters</returns>
		public IDictionary<string, IList<string>> GetParametersOfFeature(MDMControlRequest request)
		{
			IDictionary<string, IList<string>> result;
			try
			{
				// A null request or a null target model yields null rather than an exception.
				if (request == null || request.ModelName == null)
				{
					result = null;
				}
				else
				{
					// The lock guards iteration over the loaded plug-ins against concurrent
					// access through the shared instance.
					lock (this._lock)
					{
						int count = this._loadedPlugins.Count;
						int k = 0;
						while (k < count)
						{
							// Only the first matching plug-in is asked; returning from inside
							// the lock block still releases the lock.
							if (this._loadedPlugins[k].IsModelSupported(request.ModelName))
							{
								result = this._loadedPlugins[k].GetParametersOfFeature(request);
								return result;
							}
							k++;
						}
					}
					// Reached when no loaded plug-in supports the model; callers cannot tell this
					// from a null plug-in result or a logged failure.
					result = null;
				}
			}
			catch (Exception ex)
			{
				// Any exception, including one while reading the plug-in list, is logged and
				// turned into a null result.
				Logger.WriteLog(MessageLevel.ERROR, LogDomain.MODEL_DRIVER, DebugTracer.ExceptionText(ex), new object[]
				{
					"GetParameterOfFeature"
				});
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Searches monitors.
		/// </summary>
		/// <param name="keyword"> Query keyword</param>
		/// <param name="port"> Port</param>
		/// <param name="timeOut"> Timeout</param>
		/// <param name="foundMonitors"> List of monitors</param>
		public void SearchMonitors(string keyword, int port, int timeOut, out IList<string> foundMonitors)
		{
			List<string> list = null;
			try
			{
				list = new List<string>();
				MDMControlRequest request = new MDMControlRequest();
				request.MessageType = MDMMessageType.RequestSearch;
				request.SearchKeyword = keyword;
				request.TimeOut = timeOut;
				request.NetworkInterface = new NetworkInterface() { Port = port };
				MDMControlResponse response = new MDMControlResponse();
				// The search is sent once per listed model, and the results of both queries are
				// combined into one list.
				request.ModelName = "GP4_FHD_32";
				this.Request(request, ref response);
				if (response.Successful)
				{
					// A Value of "A,B" adds two entries, "A" and "B"; an empty Value adds one
					// empty string.
					list.AddRange(response.Value.Split(new char[]
					{
						','
					}));
				}
				// A new response, so nothing of the first query's carries over.
				response = new MDMControlResponse();
				request.ModelName = "GP4_UHD_43";
				this.Request(request, ref response);
				if (response.Successful)
				{
					list.AddRange(response.Value.Split(new char[]
					{
						','
					}));
				}
			}
			catch (Exception ex)
			{
				Logger.WriteLog(MessageLevel.ERROR, LogDomain.MODEL_DRIVER, DebugTracer.ExceptionText(ex), new object[]
				{
					"SearchMonitors"
				});
			}
			finally
			{
				// Assigned in finally so the caller always receives a list, holding whatever was
				// collected before an exception was logged.
				foundMonitors = list;
			}
		}

		/// <summary>
		/// Request control command in MDM.
		/// </summary>
		/// <param name="req"> Request message</param>
		/// <param name="res"> Response message</param>
		public void Request(MDMControlRequest req, ref MDMControlResponse res)
		{
			try
			{
				// Plug-ins are loaded lazily on the first request, outside the lock, whenever the
				// list is empty.
				if (this._loadedPlugins.Count == 0)
				{
					this.LoadPlugins();
				}
				lock (this._lock)
				{
					int count = this._loadedPlugins.Count;
					int k = 0;
					while (k < count)
					{
						// The first plug-in that claims the model handles the request and the
						// loop stops, so plug-in order decides which driver wins.
						if (this._loadedPlugins[k].IsModelSupported(req.ModelName))
						{
							this._loadedPlugins[k].Request(req, ref res);
							break;
						}
						k++;
					}
				}
			}
			catch (Exception ex)
			{
				// Failures are only logged, and res is left as it was before the call or as the
				// plug-in partly filled it.
				Logger.WriteLog(MessageLevel.ERROR, LogDomain.MODEL_DRIVER, DebugTracer.ExceptionText(ex), new object[]
				{
					ex.ToString(),
					"MDMRequest"
				});
			}
		}

		/// <summary>
		/// Creates each IDriverPlugIn class of the assemblies in the manager's folder.
		/// </summary>
		private void LoadModelPlugins()
		{
			string folder = Path.GetDirectoryName(typeof(ModelDriverManager).Assembly.Location);
			foreach (string file in Directory.GetFiles(folder, "*.dll"))
			{
				Type[] types;
				try
				{
					types = Assembly.LoadFrom(file).GetTypes();
				}
				catch (ReflectionTypeLoadException ex)
				{
					types = ex.Types.Where(t => t != null).ToArray();
				}
				catch (Exception)
				{
					continue;
				}
				foreach (Type type in types.Where(t => typeof(IDriverPlugIn).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract))
				{
					DriverPlugInWrapper plugin = new DriverPlugInWrapper((IDriverPlugIn)Activator.CreateInstance(type));
					plugin.OnMonitorEventOccurred += this.plugin_OnMonitorEventOccurred;
					plugin.Initialize(type.Assembly);
					this._loadedPlugins.Add(plugin);
				}
			}
		}

		private void LoadPlugins()
		{
			lock (this._lock)
			{
				if (this._loadedPlugins.Count == 0)
				{
					this.LoadModelPlugins();
				}
			}
		}

		// a plug-in's monitor event goes on to the caller's handlers
		private void plugin_OnMonitorEventOccurred(object sender, EventArgs e)
		{
			EventHandler handler = this.onMonitorEventOccurred;
			if (handler != null)
			{
				handler(sender, e);
			}
		}

		public void RegisterEventHandler(ref EventHandler e)
		{
			this.OnMonitorEventOccurred += e;
		}
	}
}
namespace SELSALIO.SignageMonitor.SDK.Core.DriverManager
{
	internal class DriverPlugInWrapper
	{
		private EventHandler onMonitorEventOccurred;

		private IDriverPlugIn _plugin;

		public event EventHandler OnMonitorEventOccurred
		{
			add
			{
				onMonitorEventOccurred += value;
			}
			remove
			{
				onMonitorEventOccurred -= value;
			}
		}

		/// <summary>
		/// Initializes a new instance of the DriverPlugInWrapper class which has specified the IDriverPlugIn instance.
		/// </summary>
		/// <param name="plugin">IDriverPlugIn plugin instance.</param>
		public DriverPlugInWrapper(IDriverPlugIn plugin)
		{
			// The wrapper forwards every call to this plug-in.
			this._plugin = plugin;
		}

		public IList<string> GetSupportModels()
		{
			return this._plugin.GetSupportModels();
		}

		public IList<string> GetSupportFeatures(string modelName)
		{
			return this._plugin.GetSupportFeatures(modelName);
		}

		public string GetAllowedSoftwareVersion(string modelName)
		{
			return this._plugin.GetAllowedSoftwareVersion(modelName);
		}

		/// <summary>
		/// Gets supported MCU feature parameters of specified model and feature.
		/// </summary>
		/// <param name="request"> Request </param>
		/// <returns>Supported MCU feature parameters</returns>
		public IDictionary<string, IList<string>> GetParametersOfFeature(MDMControlRequest request)
		{
			IDictionary<string, IList<string>> result;
			try
			{
				// Plug-in exceptions are caught here, so the manager's own handler rarely sees
				// them.
				result = this._plugin.GetParametersOfFeature(request);
			}
			catch (Exception ex)
			{
				Logger.WriteLog(MessageLevel.ERROR, LogDomain.MODEL_DRIVER, DebugTracer.ExceptionText(ex), new object[]
				{
					ex.ToString(),
					"GetParameterOfFeature"
				});
				result = null;
			}
			return result;
		}

		public bool IsModelSupported(string modelName)
		{
			// The plug-in names model families: GP4_FHD_32 is supported when GP4 is.
			return this._plugin.GetSupportModels().Contains(modelName.Split('_')[0]);
		}

		/// <summary>
		/// Request command in MDM service.
		/// </summary>
		/// <param name="req"> Request</param>
		/// <param name="res"> Response</param>
		public void Request(MDMControlRequest req, ref MDMControlResponse res)
		{
			try
			{
				// res is passed by reference, so the plug-in may replace the caller's response
				// object.
				this._plugin.Request(req, ref res);
			}
			catch (Exception ex)
			{
				Logger.WriteLog(MessageLevel.ERROR, LogDomain.MODEL_DRIVER, DebugTracer.ExceptionText(ex), new object[]
				{
					ex.ToString(),
					"Request"
				});
			}
		}

		public void Initialize(Assembly assembly)
		{
			this._plugin.OnMonitorEventOccurred += this.plugin_OnMonitorEventOccurred;
			this._plugin.Initialize();
			Logger.Instance.Debug("Driver plug-in loaded from " + assembly.FullName);
		}

		public void Release()
		{
			this._plugin.OnMonitorEventOccurred -= this.plugin_OnMonitorEventOccurred;
			this._plugin.Release();
		}

		private void plugin_OnMonitorEventOccurred(object sender, EventArgs e)
		{
			EventHandler handler = this.onMonitorEventOccurred;
			if (handler != null)
			{
				handler(sender, e);
			}
		}
	}
}
