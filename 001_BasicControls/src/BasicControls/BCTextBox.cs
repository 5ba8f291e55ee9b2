using System.Windows.Forms;

namespace BasicControls
{
    public class BCTextBox : TextBox
    {
        public BCTextBox()
        {
            // A shared standard width, also given to the IP address editor.
            Width = BCConstants.STANDARD_TEXTBOX_WIDTH;
        }
    }
}
