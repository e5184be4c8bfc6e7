/*
 * Defines the public WCF contracts of the recording SDK. IWebSDK wraps every result in a
 * WebSDKReturn rather than the raw strings and ints of IVCLogService. IRecordingStoppedEvent is a
 * one-way contract for pushing a stop notification that carries a WebSDKReturn. IWebSDK repeats
 * the lookup, record-data, record-list and recording-control operations. It adds F variants of the
 * control calls, a reserved-field RefID lookup, extension status, call info, and
 * subscribe/unsubscribe operations for the stop event.
 */
using VCLogWebSDK.Model;
using System.ServiceModel;
using System.Collections.Generic;

namespace VCLogWebSDK
{
	//录音结束事件
	#region IRecordingStoppedEvent

	[ServiceContract(Namespace = "http://www.callrec.example/")]
	public interface IRecordingStoppedEvent
	{
		/// <summary>
		/// Because the operation is one-way, it must return void, and the sender gets no reply
		/// telling it whether the receiver handled the event.
		/// </summary>
		[OperationContract(IsOneWay = true)]
		void RecordingStopped(WebSDKReturn sdkReturn);
	}

	#endregion

	//公开对外的WEBSDK WebService接口，无过程调用
	//对被调用的参数，如果未调用到结果，WebSDKReturn.Result = false，
	//调用成功 WebSDKReturn.Result = true；-1参数无效；-2内部错误；
	//WebSDKReturn.Message返回错误信息
	#region IWebSDK

	[ServiceContract(Namespace = "http://www.callrec.example/")]
	public interface IWebSDK
	{
		[OperationContract]
		WebSDKReturn GetVoiceIPByVoiceID(int voiceid);

		/// <summary>
		/// The ref list is serialized to the service and the possibly modified list is serialized
		/// back to the caller together with the WebSDKReturn.
		/// </summary>
		[OperationContract]
		WebSDKReturn GetVoiceCount(ref List<int> voiceid);

		[OperationContract]
		WebSDKReturn GetChannelCountByVoiceID(int voiceid);

		[OperationContract]
		WebSDKReturn GetChannelByExt(string extension);

		[OperationContract]
		WebSDKReturn GetRefID(string extension);

		//根据ID(文件名)获取附件名
		//原来返回的是字符串，容易与其它字符串混淆,现在返回的是对象.
		//如果调用成功（result等于success ,code等于200），
		//并且message字段填充的为None,则表明该录音文件的voiceip值未配置。
		//如果调用成功，并且code等于0, result等于success，
		//message字段填充的为None,则表明录音文件不存在，或者文件为在录音文件夹里面不存在，或在二级目录文件夹里面都不存在.
		[OperationContract]
		WebSDKReturn GetFileHttpPath(string RefID);
		//根据录音保留字段获取附件名
		[OperationContract]
		WebSDKReturn GetFilePathbyReservedFields(string reservedFields);

		//保存录音文件
		[OperationContract]
		WebSDKReturn SaveRecordFile(string RecordReference);

		//获取录音归档状态
		[OperationContract]
		WebSDKReturn GetRecordArchiveStatus(string RecordReference);

		/// <summary>
		/// The three UpdateRecordData operations differ only in the key that locates the record
		/// (extension, RefID or UCID); Data is an untyped string in the contract.
		/// </summary>
		[OperationContract]
		WebSDKReturn UpdateRecordDataByExt(string Extension, string Data);
		[OperationContract]
		WebSDKReturn UpdateRecordDataByID(string RefID, string Data);
		[OperationContract]
		WebSDKReturn UpdateRecordDataByUCID(string UCID, string Data);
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
		/// <summary>
		/// The F variants take the same parameters as StartRecord through ResumeRecord, so the
		/// contract itself does not tell them apart.
		/// </summary>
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

		/// <summary>
		/// IsOneWay = false is the WCF default; the caller blocks until the WebSDKReturn reporting
		/// whether the subscription succeeded arrives.
		/// </summary>
		[OperationContract(IsOneWay = false)]
		WebSDKReturn SubscribeRecordingStopEvent();

		[OperationContract(IsOneWay = false)]
		WebSDKReturn UnsubscribeRecordingStopEvent();

		[OperationContract]
		WebSDKReturn GetExtensionStatus(string extension);

		//根据分机获取该分机当前呼叫的信息
		[OperationContract]
		WebSDKReturn GetCallInfoByExt(string extension);

		//根据RefID获取该录音呼叫的信息
		[OperationContract]
		WebSDKReturn GetCallInfoByRefID(string RefID);
	}
	#endregion
}
