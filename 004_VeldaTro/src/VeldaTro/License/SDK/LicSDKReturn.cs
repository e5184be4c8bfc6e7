/*
 * Carries the outcome of an SDK call as a plain mutable holder: Result reports success, Code and
 * Message describe a failure, and NumValue, StringValue and ListValue hold the answer.
 */
using System.Net.Sockets;
using System.Collections.Generic;

namespace VeldaTro.License.SDK
{
	// SDK返回结果
	public class LicSDKReturn
	{
		/// <summary>
		/// Defaults to false, so a new instance reads as an error until Result is set.
		/// </summary>
		private bool result;
		private int code;
		private decimal numValue;
		private string stringValue;
		/// <summary>
		/// The setter stores the reference it is given, so caller and holder share one sequence.
		/// </summary>
		private IEnumerable<object> listValue;
		private string message;

		// true成功；false错误
		public bool Result
		{
			get { return result; }
			set { result = value; }
		}
		// 错误编号
		public int Code
		{
			get { return code; }
			set { code = value; }
		}
		// 返回的数字值
		public decimal NumValue
		{
			get { return numValue; }
			set { numValue = value; }
		}
		// 返回的字符串
		public string StringValue
		{
			get { return stringValue; }
			set { stringValue = value; }
		}
		// 返回的列表
		public IEnumerable<object> ListValue
		{
			get { return listValue; }
			set { listValue = value; }
		}
		// 错误原因
		public string Message
		{
			get { return message; }
			set { message = value; }
		}
	}
}
