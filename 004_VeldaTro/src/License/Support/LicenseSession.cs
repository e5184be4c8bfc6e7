/*
 * Holds per-session licence state in private fields behind getter and setter pairs, with no checks
 * or links between them: each setter overwrites its field, and each value keeps its type default
 * until set.
 */
using System.Net.Sockets;


namespace License.Support
{
	internal class LicenseSession
	{
		private string token;
		private bool enabled;
		private bool locked;
		/// <summary>
		/// Starts at 0; no method here increments it, so any count comes from SetRetryCount.
		/// </summary>
		private int retryCount;
		private string label;
		private long timestamp;

		public string GetToken()
		{
			return this.token;
		}
		public void SetToken(string value)
		{
			this.token = value;
		}
		public bool IsEnabled()
		{
			return this.enabled;
		}
		public void SetEnabled(bool value)
		{
			this.enabled = value;
		}
		public bool IsLocked()
		{
			return this.locked;
		}
		public void SetLocked(bool value)
		{
			this.locked = value;
		}
		public int GetRetryCount()
		{
			return this.retryCount;
		}
		public void SetRetryCount(int value)
		{
			this.retryCount = value;
		}
		public string GetLabel()
		{
			return this.label;
		}
		public void SetLabel(string value)
		{
			this.label = value;
		}
		public long GetTimestamp()
		{
			return this.timestamp;
		}
		public void SetTimestamp(long value)
		{
			this.timestamp = value;
		}
		// LicSDK's names for the pairs above: request name, sequence number, success, finished, code, message text
		public string SiLqJgRwG() { return GetLabel(); }
		public void u0M5B8UMB(string value) { SetLabel(value); }
		public long y7JyKGTAn() { return GetTimestamp(); }
		public void DOZwpO7Lp(long value) { SetTimestamp(value); }
		public bool lorjaXTYY() { return IsEnabled(); }
		public void ReBoSDus0(bool value) { SetEnabled(value); }
		public bool oigt5hpc0() { return IsLocked(); }
		public void NTTWkHsML(bool value) { SetLocked(value); }
		public int GPD3P9Jk4() { return GetRetryCount(); }
		public void lslMZL4jB(int value) { SetRetryCount(value); }
		public string o() { return GetToken(); }
		public void tZ7NYqeXs(string value) { SetToken(value); }
	}
}
