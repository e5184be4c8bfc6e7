// Example: a caller of the running WebSDK service.
// Usage: mono WebSDKExample.exe http://127.0.0.1:8733/WebSDK VOICEID EXTENSION
using System;
using System.ServiceModel;

class Program
{
    static void Main(string[] args)
    {
        // Both proxies share this basic HTTP binding and address, so the one endpoint answers both
        // contracts.
        var binding = new BasicHttpBinding();
        var address = new EndpointAddress(args[0]);
        // A missing address or voice id, or a non-numeric voice id, throws before any call; a
        // missing extension throws only after the first call.
        int voiceId = int.Parse(args[1]);

        DranoRen.WebSDK.IWebSDK sdk = new ChannelFactory<DranoRen.WebSDK.IWebSDK>(binding, address).CreateChannel();
        Print("GetVoiceIPByVoiceID", sdk.GetVoiceIPByVoiceID(voiceId));
        Print("GetChannelByExt", sdk.GetChannelByExt(args[2]));
        Print("GetCallInfoByExt", sdk.GetCallInfoByExt(args[2]));

        // The VelriMex.JalvaVoWebSDK contract is called on the same address; its reply lands in
        // that namespace's WebSDKReturn, whose data contract name and namespace equal those of the
        // DranoRen copy.
        VelriMex.JalvaVoWebSDK.IWebSDK older = new ChannelFactory<VelriMex.JalvaVoWebSDK.IWebSDK>(binding, address).CreateChannel();
        var ret = older.GetVoiceIPByVoiceID(voiceId);
        Console.WriteLine("JalvaVoWebSDK GetVoiceIPByVoiceID: Result={0} Code={1} StringValue={2} Message={3}", ret.Result, ret.Code, ret.StringValue, ret.Message);
    }

    static void Print(string name, DranoRen.WebSDK.WebSDKReturn ret)
    {
        Console.WriteLine("{0}: Result={1} Code={2} StringValue={3} Message={4}", name, ret.Result, ret.Code, ret.StringValue, ret.Message);
    }
}
