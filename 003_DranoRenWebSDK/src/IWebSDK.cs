namespace DranoRen.WebSDK {
    using System.ServiceModel;
    
    
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.callrec.example/", ConfigurationName="WebSDK.IWebSDK")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface IWebSDK {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.callrec.example/IWebSDK/GetVoiceIPByVoiceID", ReplyAction="http://www.callrec.example/IWebSDK/GetVoiceIPByVoiceIDResponse")]
        DranoRen.WebSDK.WebSDKReturn GetVoiceIPByVoiceID(int voiceid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.callrec.example/IWebSDK/GetVoiceCount", ReplyAction="http://www.callrec.example/IWebSDK/GetVoiceCountResponse")]
        DranoRen.WebSDK.WebSDKReturn GetVoiceCount(ref int[] voiceid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.callrec.example/IWebSDK/GetChannelCountByVoiceID", ReplyAction="http://www.callrec.example/IWebSDK/GetChannelCountByVoiceIDResponse")]
        DranoRen.WebSDK.WebSDKReturn GetChannelCountByVoiceID(int voiceid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.callrec.example/IWebSDK/GetChannelByExt", ReplyAction="http://www.callrec.example/IWebSDK/GetChannelByExtResponse")]
        DranoRen.WebSDK.WebSDKReturn GetChannelByExt(string extension);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.callrec.example/IWebSDK/GetRefID", ReplyAction="http://www.callrec.example/IWebSDK/GetRefIDResponse")]
        DranoRen.WebSDK.WebSDKReturn GetRefID(string extension);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.callrec.example/IWebSDK/GetFileHttpPath", ReplyAction="http://www.callrec.example/IWebSDK/GetFileHttpPathResponse")]
        DranoRen.WebSDK.WebSDKReturn GetFileHttpPath(string RefID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.callrec.example/IWebSDK/GetFilePathbyReservedFields", ReplyAction="http://www.callrec.example/IWebSDK/GetFilePathbyReservedFieldsResponse")]
        DranoRen.WebSDK.WebSDKReturn GetFilePathbyReservedFields(string reservedFields);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.callrec.example/IWebSDK/SaveRecordFile", ReplyAction="http://www.callrec.example/IWebSDK/SaveRecordFileResponse")]
        DranoRen.WebSDK.WebSDKReturn SaveRecordFile(string RecordReference);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.callrec.example/IWebSDK/GetRecordArchiveStatus", ReplyAction="http://www.callrec.example/IWebSDK/GetRecordArchiveStatusResponse")]
        DranoRen.WebSDK.WebSDKReturn GetRecordArchiveStatus(string RecordReference);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.callrec.example/IWebSDK/UpdateRecordDataByExt", ReplyAction="http://www.callrec.example/IWebSDK/UpdateRecordDataByExtResponse")]
        DranoRen.WebSDK.WebSDKReturn UpdateRecordDataByExt(string Extension, string Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.callrec.example/IWebSDK/UpdateRecordDataByID", ReplyAction="http://www.callrec.example/IWebSDK/UpdateRecordDataByIDResponse")]
        DranoRen.WebSDK.WebSDKReturn UpdateRecordDataByID(string RefID, string Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.callrec.example/IWebSDK/UpdateRecordDataByUCID", ReplyAction="http://www.callrec.example/IWebSDK/UpdateRecordDataByUCIDResponse")]
        DranoRen.WebSDK.WebSDKReturn UpdateRecordDataByUCID(string UCID, string Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.callrec.example/IWebSDK/GetRecordListByStartRecordTime", ReplyAction="http://www.callrec.example/IWebSDK/GetRecordListByStartRecordTimeResponse")]
        DranoRen.WebSDK.WebSDKReturn GetRecordListByStartRecordTime(string from, string end);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.callrec.example/IWebSDK/GetRecordList", ReplyAction="http://www.callrec.example/IWebSDK/GetRecordListResponse")]
        DranoRen.WebSDK.WebSDKReturn GetRecordList(string from, string end, string JsonOtherConditions);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.callrec.example/IWebSDK/StartRecord", ReplyAction="http://www.callrec.example/IWebSDK/StartRecordResponse")]
        DranoRen.WebSDK.WebSDKReturn StartRecord(string Extension, string Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.callrec.example/IWebSDK/StopRecord", ReplyAction="http://www.callrec.example/IWebSDK/StopRecordResponse")]
        DranoRen.WebSDK.WebSDKReturn StopRecord(string Extension, string Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.callrec.example/IWebSDK/PauseRecord", ReplyAction="http://www.callrec.example/IWebSDK/PauseRecordResponse")]
        DranoRen.WebSDK.WebSDKReturn PauseRecord(string Extension, string Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.callrec.example/IWebSDK/ResumeRecord", ReplyAction="http://www.callrec.example/IWebSDK/ResumeRecordResponse")]
        DranoRen.WebSDK.WebSDKReturn ResumeRecord(string Extension, string Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.callrec.example/IWebSDK/StartRecordF", ReplyAction="http://www.callrec.example/IWebSDK/StartRecordFResponse")]
        DranoRen.WebSDK.WebSDKReturn StartRecordF(string Extension, string Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.callrec.example/IWebSDK/StopRecordF", ReplyAction="http://www.callrec.example/IWebSDK/StopRecordFResponse")]
        DranoRen.WebSDK.WebSDKReturn StopRecordF(string Extension, string Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.callrec.example/IWebSDK/PauseRecordF", ReplyAction="http://www.callrec.example/IWebSDK/PauseRecordFResponse")]
        DranoRen.WebSDK.WebSDKReturn PauseRecordF(string Extension, string Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.callrec.example/IWebSDK/ResumeRecordF", ReplyAction="http://www.callrec.example/IWebSDK/ResumeRecordFResponse")]
        DranoRen.WebSDK.WebSDKReturn ResumeRecordF(string Extension, string Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.callrec.example/IWebSDK/AgentLogin", ReplyAction="http://www.callrec.example/IWebSDK/AgentLoginResponse")]
        DranoRen.WebSDK.WebSDKReturn AgentLogin(string Extension, string AgentID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.callrec.example/IWebSDK/Agentlogout", ReplyAction="http://www.callrec.example/IWebSDK/AgentlogoutResponse")]
        DranoRen.WebSDK.WebSDKReturn Agentlogout(string Extension);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.callrec.example/IWebSDK/GetRefIDByReservedField", ReplyAction="http://www.callrec.example/IWebSDK/GetRefIDByReservedFieldResponse")]
        DranoRen.WebSDK.WebSDKReturn GetRefIDByReservedField(string condition);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.callrec.example/IWebSDK/SubscribeRecordingStopEvent", ReplyAction="http://www.callrec.example/IWebSDK/SubscribeRecordingStopEventResponse")]
        DranoRen.WebSDK.WebSDKReturn SubscribeRecordingStopEvent();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.callrec.example/IWebSDK/UnsubscribeRecordingStopEvent", ReplyAction="http://www.callrec.example/IWebSDK/UnsubscribeRecordingStopEventResponse")]
        DranoRen.WebSDK.WebSDKReturn UnsubscribeRecordingStopEvent();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.callrec.example/IWebSDK/GetExtensionStatus", ReplyAction="http://www.callrec.example/IWebSDK/GetExtensionStatusResponse")]
        DranoRen.WebSDK.WebSDKReturn GetExtensionStatus(string extension);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.callrec.example/IWebSDK/GetCallInfoByExt", ReplyAction="http://www.callrec.example/IWebSDK/GetCallInfoByExtResponse")]
        DranoRen.WebSDK.WebSDKReturn GetCallInfoByExt(string extension);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.callrec.example/IWebSDK/GetCallInfoByRefID", ReplyAction="http://www.callrec.example/IWebSDK/GetCallInfoByRefIDResponse")]
        DranoRen.WebSDK.WebSDKReturn GetCallInfoByRefID(string RefID);
    }
}
