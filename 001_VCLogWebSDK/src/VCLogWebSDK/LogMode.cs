/*
 * Bit-flag log levels; All sets every level, General all but Debug.
 */
using System;

namespace VCLogWebSDK
{
	[Flags]
	public enum LogMode
	{
		Debug = 1,
		Info = 2,
		Warn = 4,
		Error = 8,
		Fatal = 16,
		All = Debug | Info | Warn | Error | Fatal,
		General = Info | Warn | Error | Fatal
	}
}
