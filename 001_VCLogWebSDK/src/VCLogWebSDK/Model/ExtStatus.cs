namespace VCLogWebSDK.Model
{
	//分机状态枚举
	public enum ExtStatus
	{
		//未知
		Unknown,
		//空闲
		Idle,
		//录音中
		Recording,
		//暂停
		Pause
	};
}
