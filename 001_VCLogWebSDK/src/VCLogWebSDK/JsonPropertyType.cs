/*
 * Lists six value kinds, numbered 0 (String) through 5 (Null).
 */
using System;

namespace VCLogWebSDK
{
	public enum JsonPropertyType
	{
		String,
		Object,
		Array,
		Number,
		Bool,
		Null
	}
}
