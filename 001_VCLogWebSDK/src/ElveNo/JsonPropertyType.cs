using System;

namespace ElveNo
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
