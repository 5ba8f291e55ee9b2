/*
 * The constructor starts a background thread that switches one shared blink controller on and off.
 * After each switch it passes the controller to the main control's SendCommandToControls and
 * sleeps for the matching time. StopThread only sets a flag, so the loop ends once the current
 * sleep is over. Because the thread is a background thread, it does not keep the process alive.
 */
using System.Threading;

namespace BasicControls
{
	/// <summary>
	/// Twin of BCScanThread: sends a BCBlinkController to all controls, its state on for
	/// BlinkOnTime and off for BlinkOffTime milliseconds.
	/// </summary>
	public class BCBlinkThread
	{
		private BCBasicUserControl m_MainControl;
		private int m_BlinkOnTime;
		private int m_BlinkOffTime;
		private bool m_StopThread;

		public BCBlinkThread(BCBasicUserControl MainControl, int BlinkOnTime, int BlinkOffTime) 
		{
			m_MainControl = MainControl;
			m_BlinkOnTime = BlinkOnTime;
			m_BlinkOffTime = BlinkOffTime;

			Thread Thread = new Thread(new ThreadStart(BlinkThreadFunction));
			Thread.IsBackground = true;
			Thread.Start();
		}

		public void StopThread() 
		{
			m_StopThread = true;
		}

		private void BlinkThreadFunction()
		{
			BCBlinkController BlinkController = new BCBlinkController();

			while(!m_StopThread) 
			{
				BlinkController.BlinkState = true;
				m_MainControl.SendCommandToControls(BlinkController);
				System.Threading.Thread.Sleep(m_BlinkOnTime);

				// This second check after the on phase lets a stop take effect without sending one
				// more off state.
				if (m_StopThread) return;
				BlinkController.BlinkState = false;
				m_MainControl.SendCommandToControls(BlinkController);
				System.Threading.Thread.Sleep(m_BlinkOffTime);
			}
		}
	}
}
