namespace VelriMex.JalvaVoWebSDK {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://recorder.example/", ConfigurationName="JalvaVoWebSDK.IWebSDK")]
    public interface IWebSDK {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://recorder.example/IWebSDK/GetVoiceIPByVoiceID", ReplyAction="http://recorder.example/IWebSDK/GetVoiceIPByVoiceIDResponse")]
        WebSDKReturn GetVoiceIPByVoiceID(int voiceid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://recorder.example/IWebSDK/GetVoiceCount", ReplyAction="http://recorder.example/IWebSDK/GetVoiceCountResponse")]
        WebSDKReturn GetVoiceCount(ref int[] voiceid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://recorder.example/IWebSDK/GetChannelCountByVoiceID", ReplyAction="http://recorder.example/IWebSDK/GetChannelCountByVoiceIDResponse")]
        WebSDKReturn GetChannelCountByVoiceID(int voiceid);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://recorder.example/IWebSDK/GetChannelByExt", ReplyAction="http://recorder.example/IWebSDK/GetChannelByExtResponse")]
        WebSDKReturn GetChannelByExt(string extension);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://recorder.example/IWebSDK/GetRefID", ReplyAction="http://recorder.example/IWebSDK/GetRefIDResponse")]
        WebSDKReturn GetRefID(string extension);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://recorder.example/IWebSDK/GetFileHttpPath", ReplyAction="http://recorder.example/IWebSDK/GetFileHttpPathResponse")]
        WebSDKReturn GetFileHttpPath(string RefID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://recorder.example/IWebSDK/GetFilePathbyReservedFields", ReplyAction="http://recorder.example/IWebSDK/GetFilePathbyReservedFieldsResponse")]
        WebSDKReturn GetFilePathbyReservedFields(string reservedFields);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://recorder.example/IWebSDK/SaveRecordFile", ReplyAction="http://recorder.example/IWebSDK/SaveRecordFileResponse")]
        WebSDKReturn SaveRecordFile(string RecordReference);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://recorder.example/IWebSDK/GetRecordArchiveStatus", ReplyAction="http://recorder.example/IWebSDK/GetRecordArchiveStatusResponse")]
        WebSDKReturn GetRecordArchiveStatus(string RecordReference);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://recorder.example/IWebSDK/UpdateRecordDataByExt", ReplyAction="http://recorder.example/IWebSDK/UpdateRecordDataByExtResponse")]
        WebSDKReturn UpdateRecordDataByExt(string Extension, string Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://recorder.example/IWebSDK/UpdateRecordDataByID", ReplyAction="http://recorder.example/IWebSDK/UpdateRecordDataByIDResponse")]
        WebSDKReturn UpdateRecordDataByID(string RefID, string Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://recorder.example/IWebSDK/UpdateRecordDataByUCID", ReplyAction="http://recorder.example/IWebSDK/UpdateRecordDataByUCIDResponse")]
        WebSDKReturn UpdateRecordDataByUCID(string UCID, string Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://recorder.example/IWebSDK/GetRecordListByStartRecordTime", ReplyAction="http://recorder.example/IWebSDK/GetRecordListByStartRecordTimeResponse")]
        WebSDKReturn GetRecordListByStartRecordTime(string from, string end);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://recorder.example/IWebSDK/GetRecordList", ReplyAction="http://recorder.example/IWebSDK/GetRecordListResponse")]
        WebSDKReturn GetRecordList(string from, string end, string JsonOtherConditions);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://recorder.example/IWebSDK/StartRecord", ReplyAction="http://recorder.example/IWebSDK/StartRecordResponse")]
        WebSDKReturn StartRecord(string Extension, string Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://recorder.example/IWebSDK/StopRecord", ReplyAction="http://recorder.example/IWebSDK/StopRecordResponse")]
        WebSDKReturn StopRecord(string Extension, string Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://recorder.example/IWebSDK/PauseRecord", ReplyAction="http://recorder.example/IWebSDK/PauseRecordResponse")]
        WebSDKReturn PauseRecord(string Extension, string Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://recorder.example/IWebSDK/ResumeRecord", ReplyAction="http://recorder.example/IWebSDK/ResumeRecordResponse")]
        WebSDKReturn ResumeRecord(string Extension, string Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://recorder.example/IWebSDK/AgentLogin", ReplyAction="http://recorder.example/IWebSDK/AgentLoginResponse")]
        WebSDKReturn AgentLogin(string Extension, string AgentID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://recorder.example/IWebSDK/Agentlogout", ReplyAction="http://recorder.example/IWebSDK/AgentlogoutResponse")]
        WebSDKReturn Agentlogout(string Extension);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://recorder.example/IWebSDK/GetRefIDByReservedField", ReplyAction="http://recorder.example/IWebSDK/GetRefIDByReservedFieldResponse")]
        WebSDKReturn GetRefIDByReservedField(string condition);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://recorder.example/IWebSDK/SubscribeRecordingStopEvent", ReplyAction="http://recorder.example/IWebSDK/SubscribeRecordingStopEventResponse")]
        WebSDKReturn SubscribeRecordingStopEvent();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://recorder.example/IWebSDK/UnsubscribeRecordingStopEvent", ReplyAction="http://recorder.example/IWebSDK/UnsubscribeRecordingStopEventResponse")]
        WebSDKReturn UnsubscribeRecordingStopEvent();
    }
}
