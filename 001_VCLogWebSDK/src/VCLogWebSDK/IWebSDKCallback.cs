using System.ServiceModel;

namespace VCLogWebSDK
{
	/// <summary>
	/// WebSDK客户端事件回调
	/// </summary>
	[ServiceContract(Namespace = "http://www.callrec.example/")]
	public interface IWebSDKCallback
	{
		/// <summary>
		/// WebSDK事件回调方法
		/// </summary>
		[OperationContract(IsOneWay = true)]
		void WebSDKEvent(WebSDKEventArgs e);
	}
}
