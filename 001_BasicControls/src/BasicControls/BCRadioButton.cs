/*
 * Defines a radio button of standard button width that can signal a status by changing its
 * background colour, plus a write-only tooltip. BlinkActivation is called with an on or off state,
 * and the current BlinkIndicatorType decides which colour, if any, is shown in each state.
 */
using System.Drawing;
using System.Windows.Forms;

namespace BasicControls
{
    public class BCRadioButton : RadioButton,IBCBlinkable
    {
        public string ToolTipText
        {
            set { m_ToolTip.SetToolTip(this, value); }
        }
        BlinkIndicatorType m_BlinkIndicatorType;
        public BlinkIndicatorType BlinkIndicatorType
        {
            get { return m_BlinkIndicatorType; }
            set { m_BlinkIndicatorType = value; }
        }
        ToolTip m_ToolTip;
        public BCRadioButton()
        {
            Width = BCConstants.STANDARD_BUTTON_WIDTH;
            m_ToolTip = new ToolTip();
            // The colour is captured only here. NoBlinking and the off phase of a blink restore it, so a
            // BackColor set after construction is not restored.
            m_DefaultBackgroundColor = this.BackColor;
        }

        /// <summary>
        /// Empty virtual hook that subclasses can override.
        /// </summary>
        public virtual void RefreshConfigurationStatus()
        {

        }
        Color m_DefaultBackgroundColor;
        /// <summary>
        /// NoBlinking restores the default colour whatever the state, and ACK_Error shows steady
        /// orange in both states. In the on state, Warning shows yellow and Error shows red. Any
        /// other type leaves the colour unchanged in the on state, and every blinking type returns
        /// to the default in the off state.
        /// </summary>
        public virtual void BlinkActivation(bool BlinkState)
        {
            if (m_BlinkIndicatorType == BlinkIndicatorType.NoBlinking)
            {
                BackColor = m_DefaultBackgroundColor;
                return;
            }
            if (m_BlinkIndicatorType == BlinkIndicatorType.ACK_Error)
            {
                BackColor = Color.Orange;
                return;
            }
            if (BlinkState)
            {
                if (m_BlinkIndicatorType == BlinkIndicatorType.Warning)
                {
                    BackColor = Color.Yellow;
                }
                if (m_BlinkIndicatorType == BlinkIndicatorType.Error)
                {
                    BackColor = Color.Red;
                }
            }
            else
            {
                BackColor = m_DefaultBackgroundColor;
            }
        }


   }
}
