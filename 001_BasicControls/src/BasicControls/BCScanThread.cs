using System.Threading;

namespace BasicControls
{
	public class BCScanThread
	{
		private BCBasicUserControl m_MainControl;
		private int m_ScanOnTime;
		private int m_ScanOffTime;
		private bool m_StopThread;

		public BCScanThread(BCBasicUserControl MainControl, int ScanOnTime, int ScanOffTime) 
		{
			m_MainControl = MainControl;
			m_ScanOnTime = ScanOnTime;
			m_ScanOffTime = ScanOffTime;

			// The thread starts at construction and runs until StopThread is called. It is a
			// background thread, so it never keeps the process alive on its own.
			StartThread();
		}

		private void StartThread()
		{
			Thread Thread = new Thread(new ThreadStart(ScanThreadFunction));
			Thread.IsBackground = true;

			Thread.Start();
		}

		public void StopThread() 
		{
			m_StopThread = true;
		}

		private void ScanThreadFunction()
		{
			BCScanController ScanController = new BCScanController();

			// The flag is checked before each send, so a stop takes effect after at most one
			// sleep. Both times are in milliseconds.
			while(!m_StopThread) 
			{
				if (m_StopThread) return;
				m_MainControl.SendCommandToControls(ScanController);
				System.Threading.Thread.Sleep(m_ScanOnTime);

				if (m_StopThread) return;
				m_MainControl.SendCommandToControls(ScanController);
				System.Threading.Thread.Sleep(m_ScanOffTime);
			}
		}

	}
}
