/*
 * Exposes the recording SDK as a duplex WCF service in which every operation except SubscribeEvent
 * and UnsubscribeEvent forwards unchanged to a shared WebSDK core. Clients call SubscribeEvent to
 * add their session's callback channel to the static WebSDKEvent multicast delegate. Server events
 * enter through SDKServer_SDKEvent, which fans them out to every subscriber and drops any
 * subscriber whose callback throws. The core, the event delegate, its lock and the Logging event
 * are static and shared by all sessions, while mCallback belongs to one service instance. The
 * constructor and the subscription operations record their call as a Debug message through
 * SubLogRequest.
 */
using System;
using VCLogWebSDK.Model;
using System.ServiceModel;

namespace VCLogWebSDK
{
	/// <summary>
	/// Naming IWebSDKCallback as the CallbackContract makes this a duplex contract, which is what
	/// lets SubscribeEvent obtain a callback channel from the operation context.
	/// </summary>
	[ServiceContract(Namespace="http://www.callrec.example/", CallbackContract=typeof(IWebSDKCallback))]
	public interface IWebSDK3
	{
		[OperationContract]
		WebSDKReturn GetVoiceIPByVoiceID(int voiceid);

		[OperationContract]
		WebSDKReturn GetChannelByExt(string extension);

		[OperationContract]
		WebSDKReturn GetRefID(string extension);

		//根据ID(文件名)获取附件名
		[OperationContract]
		WebSDKReturn GetFileHttpPath(string RefID);
		//根据录音保留字段获取附件名
		[OperationContract]
		WebSDKReturn GetFilePathbyReservedFields(string reservedFields);
		[OperationContract]
		WebSDKReturn UpdateRecordDataByExt(string Extension, string Data);
		[OperationContract]
		WebSDKReturn UpdateRecordDataByID(string RefID, string Data);
		[OperationContract]
		WebSDKReturn GetRecordListByStartRecordTime(string from, string end);
		[OperationContract]
		WebSDKReturn GetRecordList(string from, string end, string JsonOtherConditions);
		[OperationContract]
		WebSDKReturn StartRecord(string Extension, string Data);
		[OperationContract]
		WebSDKReturn StopRecord(string Extension, string Data);
		[OperationContract]
		WebSDKReturn PauseRecord(string Extension, string Data);
		[OperationContract]
		WebSDKReturn ResumeRecord(string Extension, string Data);
		[OperationContract]
		WebSDKReturn StartRecordF(string Extension, string Data);
		[OperationContract]
		WebSDKReturn StopRecordF(string Extension, string Data);
		[OperationContract]
		WebSDKReturn PauseRecordF(string Extension, string Data);
		[OperationContract]
		WebSDKReturn ResumeRecordF(string Extension, string Data);
		[OperationContract]
		WebSDKReturn AgentLogin(string Extension, string AgentID);
		[OperationContract]
		WebSDKReturn Agentlogout(string Extension);
		[OperationContract]
		WebSDKReturn GetRefIDByReservedField(string condition);

		[OperationContract]
		WebSDKReturn GetExtensionStatus(string extension);

		//根据分机获取该分机当前呼叫的信息
		[OperationContract]
		WebSDKReturn GetCallInfoByExt(string extension);

		//根据RefID获取该录音呼叫的信息
		[OperationContract]
		WebSDKReturn GetCallInfoByRefID(string RefID);
		//订阅WebSDK事件
		[OperationContract(IsOneWay = false)]
		WebSDKReturn SubscribeEvent();
		//客户端退订WebSDK事件
		[OperationContract(IsOneWay = false)]
		WebSDKReturn UnsubscribeEvent();
	}

	public class WebSDK3 : IWebSDK3
	{
		//外放日志事件
		public static event Action<LogMode, string> Logging;

		//核心层
		private static WebSDK mWebSDK;
		//本会话订阅的回调客户端
		private IWebSDKCallback mCallback;
		//构造
		public WebSDK3()
		{
			SubLogRequest("NewJalvaVoService", new string[0]);
			// mWebSDK is static, so each construction replaces the core used by every WebSDK3
			// instance.
			mWebSDK = new WebSDK();
		}

		//接收服务器事件
		public static void SDKServer_SDKEvent(WebSDKEventArgs e)
		{
			// Static so the server can raise events without holding a service instance; it only
			// hands the event to the fan-out in SubWebSDKEvent.
			SubWebSDKEvent(e);
		}

		public WebSDKReturn GetVoiceIPByVoiceID(int voiceid)
		{
			// This and the other forwarding operations return the core's WebSDKReturn unchanged,
			// so validation and error codes come from WebSDK.
			return mWebSDK.GetVoiceIPByVoiceID(voiceid);
		}

		public WebSDKReturn GetChannelByExt(string extension)
		{
			return mWebSDK.GetChannelByExt(extension);
		}

		public WebSDKReturn GetRefID(string extension)
		{
			return mWebSDK.GetRefID(extension);
		}

		//根据ID(文件名)获取附件名
		//原来返回的是字符串，容易与其它字符串混淆，必须转换成对象返回.
		public WebSDKReturn GetFileHttpPath(string RefID)
		{
			return mWebSDK.GetFileHttpPath(RefID);
		}

		//根据录音保留字段获取附件名
		public WebSDKReturn GetFilePathbyReservedFields(string reservedFields)
		{
			return mWebSDK.GetFilePathbyReservedFields(reservedFields);
		}

		//改变录音数据
		public WebSDKReturn UpdateRecordDataByExt(string Extension, string Data)
		{
			return mWebSDK.UpdateRecordDataByExt(Extension, Data);
		}

		//改变录音数据
		public WebSDKReturn UpdateRecordDataByID(string RefID, string Data)
		{
			return mWebSDK.UpdateRecordDataByID(RefID, Data);
		}

		public WebSDKReturn GetRecordListByStartRecordTime(string from, string end)
		{
			return mWebSDK.GetRecordListByStartRecordTime(from, end);
		}

		public WebSDKReturn GetRecordList(string from, string end, string JsonOtherConditions)
		{
			return mWebSDK.GetRecordList(from, end, JsonOtherConditions);
		}

		/// <summary>
		///是否允许开始录音
		/// </summary>
		public WebSDKReturn StartRecord(string Extension, string Data)
		{
			return mWebSDK.StartRecord(Extension, Data);
		}

		/// <summary>
		///是否允许停止录音
		/// </summary>
		public WebSDKReturn StopRecord(string Extension, string Data)
		{
			return mWebSDK.StopRecord(Extension, Data);
		}


		/// <summary>
		///是否允许暂停录音
		/// </summary>
		public WebSDKReturn PauseRecord(string Extension, string Data)
		{
			return mWebSDK.PauseRecord(Extension, Data);
		}


		/// <summary>
		///是否允许恢复录音
		/// </summary>
		public WebSDKReturn ResumeRecord(string Extension, string Data)
		{
			return mWebSDK.ResumeRecord(Extension, Data);
		}

		public WebSDKReturn StartRecordF(string Extension, string Data)
		{
			return mWebSDK.StartRecordF(Extension, Data);
		}

		public WebSDKReturn StopRecordF(string Extension, string Data)
		{
			return mWebSDK.StopRecordF(Extension, Data);
		}

		public WebSDKReturn PauseRecordF(string Extension, string Data)
		{
			return mWebSDK.PauseRecordF(Extension, Data);
		}

		public WebSDKReturn ResumeRecordF(string Extension, string Data)
		{
			return mWebSDK.ResumeRecordF(Extension, Data);
		}

		public WebSDKReturn AgentLogin(string Extension, string AgentID)
		{
			return mWebSDK.AgentLogin(Extension, AgentID);
		}

		public WebSDKReturn Agentlogout(string Extension)
		{
			return mWebSDK.Agentlogout(Extension);
		}

		public WebSDKReturn GetRefIDByReservedField(string condition)
		{
			return mWebSDK.GetRefIDByReservedField(condition);
		}

		//订阅WebSDK事件
		public static Action<WebSDKEventArgs> WebSDKEvent = delegate {};
		/// <summary>
		/// Guards the += and -= on the shared WebSDKEvent delegate, since combining delegates on a
		/// field is a read-modify-write that concurrent subscribe, unsubscribe or failure removal
		/// could otherwise overwrite.
		/// </summary>
		private static readonly object WebSDKEventLocker = new object();

		/// <summary>
		/// Keeps the proxy in mCallback and adds its WebSDKEvent method to the shared delegate;
		/// calling this twice on one session adds the handler twice, and events then arrive twice.
		/// </summary>
		public WebSDKReturn SubscribeEvent()
		{
			// Success is Result true with Code 0; the catch turns this into false and -1 carrying
			// the exception text.
			WebSDKReturn mWR = new WebSDKReturn();
			mWR.Result = true;
			mWR.Code = 0;
			SubLogRequest("SubscribeWebSDKEvent");

			// OperationContext.Current is null outside a WCF call, so the resulting exception is
			// caught and reported as Code -1 instead of faulting the channel.
			try
			{
				//创建回调客户端
				IWebSDKCallback callback = OperationContext.Current.GetCallbackChannel<IWebSDKCallback>();
				//订阅SDK事件
				mCallback = callback;
				lock (WebSDKEventLocker)
					WebSDKEvent += callback.WebSDKEvent;
				return mWR;
			}
			catch (Exception ex)
			{
				mWR.Result = false;
				mWR.Code = -1;
				mWR.Message = ex.Message;
				return mWR;
			}
		}

		/// <summary>
		/// Delegate removal matches by target object and method, so the proxy saved by
		/// SubscribeEvent is used first and the context's channel only when this instance never
		/// subscribed. If the handler is not present, -= changes nothing and the call still reports
		/// success.
		/// </summary>
		public WebSDKReturn UnsubscribeEvent()
		{
			WebSDKReturn mWR = new WebSDKReturn();
			mWR.Result = true;
			mWR.Code = 0;
			SubLogRequest("UnsubscribeWebSDKEvent");
			try
			{
				//创建回调客户端
				IWebSDKCallback callback = mCallback ?? OperationContext.Current.GetCallbackChannel<IWebSDKCallback>();
				//退订事件
				lock (WebSDKEventLocker)
					WebSDKEvent -= callback.WebSDKEvent;
				return mWR;
			}
			catch (Exception ex)
			{
				mWR.Result = false;
				mWR.Code = -1;
				mWR.Message = ex.Message;
				return mWR;
			}
		}

		public WebSDKReturn GetExtensionStatus(string extension)
		{
			return mWebSDK.GetExtensionStatus(extension);
		}

		//根据分机获取该分机当前呼叫的信息
		public WebSDKReturn GetCallInfoByExt(string extension)
		{
			return mWebSDK.GetCallInfoByExt(extension);
		}

		//根据RefID获取该录音呼叫的信息
		public WebSDKReturn GetCallInfoByRefID(string RefID)
		{
			return mWebSDK.GetCallInfoByRefID(RefID);
		}

		/// <summary>
		/// GetInvocationList returns a copy, so removing a failing handler inside the loop does not
		/// disturb the iteration. The handlers run one after another on the calling thread.
		/// </summary>
		private static void SubWebSDKEvent(WebSDKEventArgs e)
		{
			if (WebSDKEvent != null)
				foreach (Action<WebSDKEventArgs> handler in WebSDKEvent.GetInvocationList())
				{
					//断开的客户端不影响其他订阅者, 并被退订
					try
					{
						handler(e);
					}
					catch (Exception ex)
					{
						lock (WebSDKEventLocker)
							WebSDKEvent -= handler;
						SubLogging(LogMode.Error, "SubWebSDKEvent", ex.Message);
					}
				}
		}

		/// <summary>
		/// Joins category and message with a tab; with no Logging subscriber, nothing is formatted
		/// or emitted.
		/// </summary>
		private static void SubLogging(LogMode mode, string category, string msg)
		{
			if (Logging != null)
				Logging(mode, String.Format("{0}\t{1}", category, msg));
		}

		//写log
		private void SubLogRequest(string methodName, params string[] args)
		{
			String socketParameter = string.Empty;
			foreach (var arg in args)
			{
				// Each argument is followed by a tab, so a non-empty argument list always leaves a
				// trailing tab.
				socketParameter += arg + "\t";
			}
			// The whole request text is passed as the category with an empty msg, so
			// SubscribeEvent logs "Call method:[SubscribeWebSDKEvent]\tArgs:\t", with the last tab
			// added by SubLogging; arguments ("a","b") would give "...Args:a\tb\t\t".
			SubLogging(LogMode.Debug, string.Format("Call method:[{0}]\tArgs:{1}", methodName, socketParameter), string.Empty);
		}
	}//End WebSDK3
}
