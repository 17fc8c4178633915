using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using SELSALIO.SignageMonitor.SDK.Core.CommonDriver;
using SELSALIO.SignageMonitor.SDK.Core.LogManager;
using SELSALIO.SignageMonitor.SDK.Core.IPlugIn;
using SELSALIO.SignageMonitor.SDK.Core.CommonObject;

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
			[MethodImpl(MethodImplOptions.NoInlining)]
			add
			{
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			remove
			{
			}
		}

		/// <summary>
		/// Gets instance of ModelDriverManager.
		/// </summary>
		public static ModelDriverManager Instance
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return instance;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static ModelDriverManager()
		{
			// The type initializer runs once, so every caller shares this single instance.
			instance = new ModelDriverManager();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private ModelDriverManager()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void InitMDM()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void InitServer(List<NetworkInterface> list)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Stop()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IList<string> GetModelList()
		{
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IList<string> GetFeatureList(string modelName)
		{
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetAllowedSoftwareVersion(string modelName)
		{
			return null;
		}

		/// <summary>
		/// Gets supported MCU feature parameters.
		/// </summary>
		/// <param name="request"> Request message</param>
		/// <returns>Supported MCU feature parameters</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IDictionary<string, IList<string>> GetParametersOfFeature(MDMControlRequest request)
		{
			IDictionary<string, IList<string>> result;
			try
			{
				// A null request or a null target model yields null rather than an exception.
				if (request == null || request.TargetModel == null)
				{
					result = null;
				}
				else
				{
					object @lock = this._lock;
					checked
					{
						// The lock guards iteration over the loaded plug-ins against concurrent
						// access through the shared instance.
						lock (@lock)
						{
							int count = this._loadedPlugins.Count;
							int k = 0;
							while (k < count)
							{
								// Only the first matching plug-in is asked; returning from inside
								// the lock block still releases the lock.
								if (this._loadedPlugins[k].IsModelSupported(request.TargetModel))
								{
									result = this._loadedPlugins[k].GetParametersOfFeature(request);
									return result;
								}
								k++;
							}
						}
					}
					// Reached when no loaded plug-in supports the model; callers cannot tell this
					// from a null plug-in result or a logged failure.
					result = null;
				}
			}
			catch (Exception expr_145)
			{
				// Any exception, including one while reading the plug-in list, is logged and
				// turned into a null result.
				Logger.WriteLog(MessageLevel.ERROR, LogDomain.MODEL_DRIVER, DebugTracer.c(expr_145), new object[]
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
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SearchMonitors(string keyword, int port, int timeOut, out IList<string> foundMonitors)
		{
			List<string> list = null;
			try
			{
				list = new List<string>();
				MDMControlRequest mDMControlRequest = new MDMControlRequest();
				mDMControlRequest.MessageType = MDMMessageType.RequestSearch;
				mDMControlRequest.SearchKeyword = keyword;
				mDMControlRequest.TimeOut = timeOut;
				MDMControlResponse mDMControlResponse = new MDMControlResponse();
				// The search is sent once per listed model, and the results of both queries are
				// combined into one list.
				mDMControlRequest.TargetModel = "GP4_FHD_32";
				this.Request(mDMControlRequest, ref mDMControlResponse);
				if (mDMControlResponse.State == MDMControlResponse.DataState.Success)
				{
					// A Value of "A,B" adds two entries, "A" and "B"; an empty Value adds one
					// empty string.
					list.AddRange(mDMControlResponse.Value.Split(new char[]
					{
						','
					}));
				}
				// The same response object is passed again, so its State and Value carry over from
				// the first query unless the plug-in overwrites them.
				mDMControlRequest.TargetModel = "GP4_UHD_43";
				this.Request(mDMControlRequest, ref mDMControlResponse);
				if (mDMControlResponse.State == MDMControlResponse.DataState.Success)
				{
					list.AddRange(mDMControlResponse.Value.Split(new char[]
					{
						','
					}));
				}
			}
			catch (Exception expr_122)
			{
				Logger.WriteLog(MessageLevel.ERROR, LogDomain.MODEL_DRIVER, DebugTracer.c(expr_122), new object[]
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
		[MethodImpl(MethodImplOptions.NoInlining)]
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
				object @lock = this._lock;
				checked
				{
					lock (@lock)
					{
						int count = this._loadedPlugins.Count;
						int k = 0;
						while (k < count)
						{
							// The first plug-in that claims the model handles the request and the
							// loop stops, so plug-in order decides which driver wins.
							if (this._loadedPlugins[k].IsModelSupported(req.TargetModel))
							{
								this._loadedPlugins[k].Request(req, ref res);
								break;
							}
							k++;
						}
					}
				}
			}
			catch (Exception ex2)
			{
				// Failures are only logged, and res is left as it was before the call or as the
				// plug-in partly filled it.
				Logger.WriteLog(MessageLevel.ERROR, LogDomain.MODEL_DRIVER, DebugTracer.c(ex2), new object[]
				{
					ex2.ToString(),
					"MDMRequest"
				});
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LoadModelPlugins()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LoadPlugins()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void plugin_OnMonitorEventOccurred(object sender, EventArgs e)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RegisterEventHandler(ref EventHandler e)
		{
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
			[MethodImpl(MethodImplOptions.NoInlining)]
			add
			{
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			remove
			{
			}
		}

		/// <summary>
		/// Initializes a new instance of the DriverPlugInWrapper class which has specified the IDriverPlugIn instance.
		/// </summary>
		/// <param name="plugin">IDriverPlugIn plugin instance.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public DriverPlugInWrapper(IDriverPlugIn plugin)
		{
			// The wrapper forwards every call to this plug-in.
			this._plugin = plugin;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IList<string> GetSupportModels()
		{
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IList<string> GetSupportFeatures(string modelName)
		{
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetAllowedSoftwareVersion(string modelName)
		{
			return null;
		}

		/// <summary>
		/// Gets supported MCU feature parameters of specified model and feature.
		/// </summary>
		/// <param name="request"> Request </param>
		/// <returns>Supported MCU feature parameters</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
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
				Logger.WriteLog(MessageLevel.ERROR, LogDomain.MODEL_DRIVER, DebugTracer.c(ex), new object[]
				{
					ex.ToString(),
					"GetParameterOfFeature"
				});
				result = null;
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsModelSupported(string modelName)
		{
			// Always true, so the first loaded plug-in handles every model passed to the manager.
			return true;
		}

		/// <summary>
		/// Request command in MDM service.
		/// </summary>
		/// <param name="req"> Request</param>
		/// <param name="res"> Response</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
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
				Logger.WriteLog(MessageLevel.ERROR, LogDomain.MODEL_DRIVER, DebugTracer.c(ex), new object[]
				{
					ex.ToString(),
					"Request"
				});
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Initialize(Assembly assembly)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Release()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void plugin_OnMonitorEventOccurred(object sender, EventArgs e)
		{
		}
	}
}
