/*
 * Declares the shared contracts: editors that report changes through ValueChangedHandler,
 * blinkable controls that carry a BlinkIndicatorType, and controllers whose Execute returns a
 * ProceedType that tells the caller how to continue.
 */
using System.Windows.Forms;

namespace BasicControls
{
	public delegate void ValueChangedHandler(IBCEditor Editor);

	public interface IBCEditor 
	{
		event ValueChangedHandler ValueChanged;
		bool EditorEnabled { get; set; }
	}

	public enum BlinkIndicatorType 
	{
		NoBlinking = 0,			// Default
		Warning = 1,
		Error = 2,
		ACK_Error = 3,
		ACK_Warning = 4,
		/// <summary>
		/// Blinks in the colour of the control's state.
		/// </summary>
		Normal = 5
	}

	public interface IBCBlinkable
	{
		BlinkIndicatorType BlinkIndicatorType { get; set; }
		void BlinkActivation(bool BlinkState);
		void RefreshConfigurationStatus();
	}

	public enum ProceedType 
	{
		Proceed = 0,
		ProceedStopInControl = 1,
		ProceedStopComplete = 2
	}

	public interface IBCControlsController 
	{
		ProceedType Execute(Control CurrentControl);
	}
}
