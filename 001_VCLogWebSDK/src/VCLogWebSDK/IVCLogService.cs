/*
 * Declares a WCF service contract for the recording log service whose operations return bare
 * strings and ints instead of a result object, so callers must know each operation's own success
 * and error conventions. It covers voice and channel lookups, file path and archive queries,
 * record data updates by extension, ID or UCID, time-range record lists, recording
 * start/stop/pause/resume by extension, and agent login and logout.
 */
using System.Collections.Generic;
using System.ServiceModel;
using VCLogWebSDK.Model;

namespace VCLogWebSDK
{
	#region IVCLogService
	[ServiceContract(Namespace = "http://www.recsvc.example/")]
	public interface IVCLogService
	{
		//1、查询录音对应的唯一记录ID
		[OperationContract]
		string GetVoiceIPByVoiceID(int voiceid);

		/// <summary>
		/// As a WCF ref parameter, the list is sent to the service and sent back to the caller,
		/// possibly changed, along with the returned count.
		/// </summary>
		[OperationContract]
		int GetVoiceCount(ref List<int> voiceid);

		[OperationContract]
		int GetChannelCountVoiceID(int voiceid);

		[OperationContract]
		string GetRefID(string extention);

		//根据ID(文件名)获取附件名
		[OperationContract]
		string GetFileHttpPath(string RefID);
		//根据录音保留字段获取附件名
		[OperationContract]
		string GetFilePathbyReservedFields(string reservedFields);

		//保存录音文件
		[OperationContract]
		string SaveRecordFile(string RecordReference);

		//获取录音归档状态
		[OperationContract]
		string GetRecordArchiveStatus(string RecordReference);

		//改变录音数据
		[OperationContract]
		int UpdateRecordDataExt(string Extension, string Data);
		[OperationContract]
		int UpdateRecordDataByID(string RefID, string Data);
		[OperationContract]
		int UpdateRecordDataByUCID(string UCID, string Data);
		[OperationContract]
		string GetRecordListByStartRecordTime(string from, string end);
		[OperationContract]
		string GetRecordList(string from, string end, string JsonOtherConditions);
		[OperationContract]
		string GetChannelByExt(string Extension);
		//准备开始录音
		[OperationContract]
		int StartRecord(string Extension, string Data);
		//准备停止录音
		[OperationContract]
		int StopRecord(string Extension, string Data);

		//准备暂停录音
		[OperationContract]
		int PauseRecord(string Extension, string Data);

		//准备恢复录音
		[OperationContract]
		int ResumeRecord(string Extension, string Data);

		//客席登录
		[OperationContract]
		int AgentLogin(string Extension, string AgentID);

		//客席退出
		[OperationContract]
		int Agentlogout(string Extension);
	}
	#endregion
}
