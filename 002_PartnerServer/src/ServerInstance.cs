/*
 * Uses a named manual-reset event to tell whether another process already holds that name, and can
 * find a window by its exact title and send it a private message.
 */
using System;
using System.Threading;
namespace PartnerServer
{
	public class ServerInstance : IDisposable
	{
		public const uint MessageID = 0x7F58;
		EventWaitHandle e;
		bool running = false;
		string windowText = "";
		public bool IsRunning { get { return running; } }
		public ServerInstance(string eventName, string windowText)
		{
			this.windowText = "";
			try
			{
				this.windowText = windowText;
				bool res;
				e = new EventWaitHandle(false, EventResetMode.ManualReset, eventName, out res);
				// The out flag is false when the named event already existed, so IsRunning reports
				// an earlier holder.
				if (!res)
				{
					running = true;
				}
			}
			catch
			{
				try
				{
					// This retry opens or creates the event without the created flag, so running
					// stays false.
					e = new EventWaitHandle(false, EventResetMode.ManualReset, eventName);
				}
				catch { }
			}
		}

		public void Activate()
		{
			try
			{
				IntPtr ip = Win32.FindWindow(null, windowText);
				if (ip != IntPtr.Zero)
				{
					Win32.SendMessage(ip, MessageID, 0x0u, IntPtr.Zero);
				}
			}
			catch { }
		}
		#region IDisposable Members

		public void Dispose()
		{
			try
			{
				if (e != null)
				{
					e.Close();
				}
			}
			catch { }
		}

		#endregion
	}
}
