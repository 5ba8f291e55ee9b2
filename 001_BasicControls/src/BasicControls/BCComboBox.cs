/*
 * A combo box at the standard list width; DropDownList style allows only items from the list.
 */
using System.Windows.Forms;

namespace BasicControls
{
    public class BCComboBox : ComboBox
    {
        public BCComboBox()
        {
            Width = BCConstants.STANDARD_LISTBOX_WIDTH;
            DropDownStyle = ComboBoxStyle.DropDownList;
        }
    }
}
