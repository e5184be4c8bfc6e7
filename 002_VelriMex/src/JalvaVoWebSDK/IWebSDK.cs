namespace VelriMex.JalvaVoWebSDK {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.callrec.example/", ConfigurationName="JalvaVoWebSDK.IWebSDK")]
    public interface IWebSDK {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.callrec.example/IWebSDK/GetVoiceIPByVoiceID", ReplyAction="http://www.callrec.example/IWebSDK/GetVoiceIPByVoiceIDResponse")]
        WebSDKReturn GetVoiceIPByVoiceID(int voiceid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.callrec.example/IWebSDK/GetVoiceCount", ReplyAction="http://www.callrec.example/IWebSDK/GetVoiceCountResponse")]
        WebSDKReturn GetVoiceCount(ref int[] voiceid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.callrec.example/IWebSDK/GetChannelCountByVoiceID", ReplyAction="http://www.callrec.example/IWebSDK/GetChannelCountByVoiceIDResponse")]
        WebSDKReturn GetChannelCountByVoiceID(int voiceid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.callrec.example/IWebSDK/GetChannelByExt", ReplyAction="http://www.callrec.example/IWebSDK/GetChannelByExtResponse")]
        WebSDKReturn GetChannelByExt(string extension);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.callrec.example/IWebSDK/GetRefID", ReplyAction="http://www.callrec.example/IWebSDK/GetRefIDResponse")]
        WebSDKReturn GetRefID(string extension);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.callrec.example/IWebSDK/GetFileHttpPath", ReplyAction="http://www.callrec.example/IWebSDK/GetFileHttpPathResponse")]
        WebSDKReturn GetFileHttpPath(string RefID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.callrec.example/IWebSDK/GetFilePathbyReservedFields", ReplyAction="http://www.callrec.example/IWebSDK/GetFilePathbyReservedFieldsResponse")]
        WebSDKReturn GetFilePathbyReservedFields(string reservedFields);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.callrec.example/IWebSDK/SaveRecordFile", ReplyAction="http://www.callrec.example/IWebSDK/SaveRecordFileResponse")]
        WebSDKReturn SaveRecordFile(string RecordReference);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.callrec.example/IWebSDK/GetRecordArchiveStatus", ReplyAction="http://www.callrec.example/IWebSDK/GetRecordArchiveStatusResponse")]
        WebSDKReturn GetRecordArchiveStatus(string RecordReference);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.callrec.example/IWebSDK/UpdateRecordDataByExt", ReplyAction="http://www.callrec.example/IWebSDK/UpdateRecordDataByExtResponse")]
        WebSDKReturn UpdateRecordDataByExt(string Extension, string Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.callrec.example/IWebSDK/UpdateRecordDataByID", ReplyAction="http://www.callrec.example/IWebSDK/UpdateRecordDataByIDResponse")]
        WebSDKReturn UpdateRecordDataByID(string RefID, string Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.callrec.example/IWebSDK/UpdateRecordDataByUCID", ReplyAction="http://www.callrec.example/IWebSDK/UpdateRecordDataByUCIDResponse")]
        WebSDKReturn UpdateRecordDataByUCID(string UCID, string Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.callrec.example/IWebSDK/GetRecordListByStartRecordTime", ReplyAction="http://www.callrec.example/IWebSDK/GetRecordListByStartRecordTimeResponse")]
        WebSDKReturn GetRecordListByStartRecordTime(string from, string end);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.callrec.example/IWebSDK/GetRecordList", ReplyAction="http://www.callrec.example/IWebSDK/GetRecordListResponse")]
        WebSDKReturn GetRecordList(string from, string end, string JsonOtherConditions);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.callrec.example/IWebSDK/StartRecord", ReplyAction="http://www.callrec.example/IWebSDK/StartRecordResponse")]
        WebSDKReturn StartRecord(string Extension, string Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.callrec.example/IWebSDK/StopRecord", ReplyAction="http://www.callrec.example/IWebSDK/StopRecordResponse")]
        WebSDKReturn StopRecord(string Extension, string Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.callrec.example/IWebSDK/PauseRecord", ReplyAction="http://www.callrec.example/IWebSDK/PauseRecordResponse")]
        WebSDKReturn PauseRecord(string Extension, string Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.callrec.example/IWebSDK/ResumeRecord", ReplyAction="http://www.callrec.example/IWebSDK/ResumeRecordResponse")]
        WebSDKReturn ResumeRecord(string Extension, string Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.callrec.example/IWebSDK/AgentLogin", ReplyAction="http://www.callrec.example/IWebSDK/AgentLoginResponse")]
        WebSDKReturn AgentLogin(string Extension, string AgentID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.callrec.example/IWebSDK/Agentlogout", ReplyAction="http://www.callrec.example/IWebSDK/AgentlogoutResponse")]
        WebSDKReturn Agentlogout(string Extension);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.callrec.example/IWebSDK/GetRefIDByReservedField", ReplyAction="http://www.callrec.example/IWebSDK/GetRefIDByReservedFieldResponse")]
        WebSDKReturn GetRefIDByReservedField(string condition);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.callrec.example/IWebSDK/SubscribeRecordingStopEvent", ReplyAction="http://www.callrec.example/IWebSDK/SubscribeRecordingStopEventResponse")]
        WebSDKReturn SubscribeRecordingStopEvent();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.callrec.example/IWebSDK/UnsubscribeRecordingStopEvent", ReplyAction="http://www.callrec.example/IWebSDK/UnsubscribeRecordingStopEventResponse")]
        WebSDKReturn UnsubscribeRecordingStopEvent();
    }
}
