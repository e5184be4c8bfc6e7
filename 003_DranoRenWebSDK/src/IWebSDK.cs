namespace DranoRen.WebSDK {
    using System.ServiceModel;
    
    
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.veldatro.com/", ConfigurationName="WebSDK.IWebSDK")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface IWebSDK {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.veldatro.com/IWebSDK/GetVoiceIPByVoiceID", ReplyAction="http://www.veldatro.com/IWebSDK/GetVoiceIPByVoiceIDResponse")]
        DranoRen.WebSDK.WebSDKReturn GetVoiceIPByVoiceID(int voiceid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.veldatro.com/IWebSDK/GetVoiceCount", ReplyAction="http://www.veldatro.com/IWebSDK/GetVoiceCountResponse")]
        DranoRen.WebSDK.WebSDKReturn GetVoiceCount(ref int[] voiceid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.veldatro.com/IWebSDK/GetChannelCountByVoiceID", ReplyAction="http://www.veldatro.com/IWebSDK/GetChannelCountByVoiceIDResponse")]
        DranoRen.WebSDK.WebSDKReturn GetChannelCountByVoiceID(int voiceid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.veldatro.com/IWebSDK/GetChannelByExt", ReplyAction="http://www.veldatro.com/IWebSDK/GetChannelByExtResponse")]
        DranoRen.WebSDK.WebSDKReturn GetChannelByExt(string extension);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.veldatro.com/IWebSDK/GetRefID", ReplyAction="http://www.veldatro.com/IWebSDK/GetRefIDResponse")]
        DranoRen.WebSDK.WebSDKReturn GetRefID(string extension);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.veldatro.com/IWebSDK/GetFileHttpPath", ReplyAction="http://www.veldatro.com/IWebSDK/GetFileHttpPathResponse")]
        DranoRen.WebSDK.WebSDKReturn GetFileHttpPath(string RefID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.veldatro.com/IWebSDK/GetFilePathbyReservedFields", ReplyAction="http://www.veldatro.com/IWebSDK/GetFilePathbyReservedFieldsResponse")]
        DranoRen.WebSDK.WebSDKReturn GetFilePathbyReservedFields(string reservedFields);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.veldatro.com/IWebSDK/SaveRecordFile", ReplyAction="http://www.veldatro.com/IWebSDK/SaveRecordFileResponse")]
        DranoRen.WebSDK.WebSDKReturn SaveRecordFile(string RecordReference);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.veldatro.com/IWebSDK/GetRecordArchiveStatus", ReplyAction="http://www.veldatro.com/IWebSDK/GetRecordArchiveStatusResponse")]
        DranoRen.WebSDK.WebSDKReturn GetRecordArchiveStatus(string RecordReference);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.veldatro.com/IWebSDK/UpdateRecordDataByExt", ReplyAction="http://www.veldatro.com/IWebSDK/UpdateRecordDataByExtResponse")]
        DranoRen.WebSDK.WebSDKReturn UpdateRecordDataByExt(string Extension, string Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.veldatro.com/IWebSDK/UpdateRecordDataByID", ReplyAction="http://www.veldatro.com/IWebSDK/UpdateRecordDataByIDResponse")]
        DranoRen.WebSDK.WebSDKReturn UpdateRecordDataByID(string RefID, string Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.veldatro.com/IWebSDK/UpdateRecordDataByUCID", ReplyAction="http://www.veldatro.com/IWebSDK/UpdateRecordDataByUCIDResponse")]
        DranoRen.WebSDK.WebSDKReturn UpdateRecordDataByUCID(string UCID, string Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.veldatro.com/IWebSDK/GetRecordListByStartRecordTime", ReplyAction="http://www.veldatro.com/IWebSDK/GetRecordListByStartRecordTimeResponse")]
        DranoRen.WebSDK.WebSDKReturn GetRecordListByStartRecordTime(string from, string end);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.veldatro.com/IWebSDK/GetRecordList", ReplyAction="http://www.veldatro.com/IWebSDK/GetRecordListResponse")]
        DranoRen.WebSDK.WebSDKReturn GetRecordList(string from, string end, string JsonOtherConditions);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.veldatro.com/IWebSDK/StartRecord", ReplyAction="http://www.veldatro.com/IWebSDK/StartRecordResponse")]
        DranoRen.WebSDK.WebSDKReturn StartRecord(string Extension, string Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.veldatro.com/IWebSDK/StopRecord", ReplyAction="http://www.veldatro.com/IWebSDK/StopRecordResponse")]
        DranoRen.WebSDK.WebSDKReturn StopRecord(string Extension, string Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.veldatro.com/IWebSDK/PauseRecord", ReplyAction="http://www.veldatro.com/IWebSDK/PauseRecordResponse")]
        DranoRen.WebSDK.WebSDKReturn PauseRecord(string Extension, string Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.veldatro.com/IWebSDK/ResumeRecord", ReplyAction="http://www.veldatro.com/IWebSDK/ResumeRecordResponse")]
        DranoRen.WebSDK.WebSDKReturn ResumeRecord(string Extension, string Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.veldatro.com/IWebSDK/StartRecordF", ReplyAction="http://www.veldatro.com/IWebSDK/StartRecordFResponse")]
        DranoRen.WebSDK.WebSDKReturn StartRecordF(string Extension, string Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.veldatro.com/IWebSDK/StopRecordF", ReplyAction="http://www.veldatro.com/IWebSDK/StopRecordFResponse")]
        DranoRen.WebSDK.WebSDKReturn StopRecordF(string Extension, string Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.veldatro.com/IWebSDK/PauseRecordF", ReplyAction="http://www.veldatro.com/IWebSDK/PauseRecordFResponse")]
        DranoRen.WebSDK.WebSDKReturn PauseRecordF(string Extension, string Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.veldatro.com/IWebSDK/ResumeRecordF", ReplyAction="http://www.veldatro.com/IWebSDK/ResumeRecordFResponse")]
        DranoRen.WebSDK.WebSDKReturn ResumeRecordF(string Extension, string Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.veldatro.com/IWebSDK/AgentLogin", ReplyAction="http://www.veldatro.com/IWebSDK/AgentLoginResponse")]
        DranoRen.WebSDK.WebSDKReturn AgentLogin(string Extension, string AgentID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.veldatro.com/IWebSDK/Agentlogout", ReplyAction="http://www.veldatro.com/IWebSDK/AgentlogoutResponse")]
        DranoRen.WebSDK.WebSDKReturn Agentlogout(string Extension);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.veldatro.com/IWebSDK/GetRefIDByReservedField", ReplyAction="http://www.veldatro.com/IWebSDK/GetRefIDByReservedFieldResponse")]
        DranoRen.WebSDK.WebSDKReturn GetRefIDByReservedField(string condition);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.veldatro.com/IWebSDK/SubscribeRecordingStopEvent", ReplyAction="http://www.veldatro.com/IWebSDK/SubscribeRecordingStopEventResponse")]
        DranoRen.WebSDK.WebSDKReturn SubscribeRecordingStopEvent();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.veldatro.com/IWebSDK/UnsubscribeRecordingStopEvent", ReplyAction="http://www.veldatro.com/IWebSDK/UnsubscribeRecordingStopEventResponse")]
        DranoRen.WebSDK.WebSDKReturn UnsubscribeRecordingStopEvent();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.veldatro.com/IWebSDK/GetExtensionStatus", ReplyAction="http://www.veldatro.com/IWebSDK/GetExtensionStatusResponse")]
        DranoRen.WebSDK.WebSDKReturn GetExtensionStatus(string extension);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.veldatro.com/IWebSDK/GetCallInfoByExt", ReplyAction="http://www.veldatro.com/IWebSDK/GetCallInfoByExtResponse")]
        DranoRen.WebSDK.WebSDKReturn GetCallInfoByExt(string extension);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.veldatro.com/IWebSDK/GetCallInfoByRefID", ReplyAction="http://www.veldatro.com/IWebSDK/GetCallInfoByRefIDResponse")]
        DranoRen.WebSDK.WebSDKReturn GetCallInfoByRefID(string RefID);
    }
}
