using System.Windows.Forms;

namespace BasicControls
{
	/// <summary>
	/// Counterpart of BCBlinkController: asks the first IBCBlinkable control to refresh its
	/// configuration status. One refresh covers the whole configuration, so the walk stops there.
	/// </summary>
	public class BCScanController : IBCControlsController
	{
		public ProceedType Execute(Control CurrentControl) 
		{
			IBCBlinkable Blinkable = CurrentControl as IBCBlinkable;
			if (Blinkable != null) 
			{
				Blinkable.RefreshConfigurationStatus();
				return ProceedType.ProceedStopComplete;
			}

			return ProceedType.Proceed;
		}
	}
}
