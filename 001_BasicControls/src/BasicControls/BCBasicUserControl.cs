/*
 * Runs a controller over this user control and all its nested child controls, depth first, and
 * moves the call onto the control's own thread when it comes from another thread. For each
 * control, the controller's result decides whether that control's children are visited, or whether
 * the whole walk stops.
 */
using System;
using System.Windows.Forms;

namespace BasicControls
{
    public class BCBasicUserControl : UserControl
    {
        public void SendCommandToControls(IBCControlsController Controller)
        {
            // From another thread, the call is sent through Invoke back into this same method,
            // which then takes the direct branch. On that path a null controller is dropped and
            // any exception is swallowed.
            if (InvokeRequired)
            { // Make sure own Functions are executed by own thread.
                object[] aobjArgs = new object[1];
                aobjArgs[0] = Controller;
                if (aobjArgs[0] != null)
                {
                    try { Invoke(new SendCommandToControlsInvoker(SendCommandToControls), aobjArgs); }
                    catch (Exception) { }
                }
            }
            else
            {
                SendCommandToControlsRecursively(Controller, this);
            }
        }
        /// <summary>
        /// Proceed visits the children in order, and any other result skips them.
        /// ProceedStopComplete from any descendant returns at once through every level, so no later
        /// sibling is visited.
        /// </summary>
        ProceedType SendCommandToControlsRecursively(IBCControlsController Controller, Control CurrentControl)
        {
            ProceedType proceed = Controller.Execute(CurrentControl);
            if (proceed == ProceedType.Proceed)
            {
                // allows Programmer to specify wether the Controls of a Control are to be processed
                for (int x = 0; x < CurrentControl.Controls.Count; x++)
                {
                    proceed = SendCommandToControlsRecursively(Controller, CurrentControl.Controls[x]);
                    if (proceed == ProceedType.ProceedStopComplete)
                    {
                        return proceed;
                    }
                }
            }
            return proceed;
        }

        private delegate void SendCommandToControlsInvoker(IBCControlsController Controller);
    }
}
