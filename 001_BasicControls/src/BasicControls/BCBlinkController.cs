/*
 * Applies the stored BlinkState to a control that implements IBCBlinkable, ignores any other
 * control, and always returns Proceed.
 */
using System.Windows.Forms;

namespace BasicControls
{
	public class BCBlinkController : IBCControlsController
	{
		private bool m_BlinkState;

		public bool BlinkState 
		{
			get {
				return m_BlinkState;
			}

			set {
				m_BlinkState = value;
			}
		}

		public ProceedType Execute(Control CurrentControl) 
		{
			IBCBlinkable Blinkable = CurrentControl as IBCBlinkable;
			if (Blinkable != null) 
			{
				Blinkable.BlinkActivation(m_BlinkState);
			}

			return ProceedType.Proceed;
		}
	}
}
