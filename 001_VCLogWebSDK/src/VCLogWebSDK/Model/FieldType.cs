namespace VCLogWebSDK.Model
{
	//字段类型
	public enum FieldType
	{
		Numeric, //数值型
		String, //字符型
		DateTime //日期时间
	};
}
