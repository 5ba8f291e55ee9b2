/*
 * Gives the form designer sizing rules and a text baseline snap line for IPAddressControl. While
 * AutoHeight is on, only the left and right edges can be dragged, because the control sets its own
 * height. The baseline snap line lets the control's text line up with neighbouring controls.
 */
using System.Collections.Generic;
using BasicControls;
using System.Windows.Forms.Design;
using System.Windows.Forms.Design.Behavior;

namespace IPAddressControlLib
{
    internal class IPAddressControlDesigner : ControlDesigner
    {
        public override SelectionRules SelectionRules
        {
            get
            {
                IPAddressControl c = (IPAddressControl)this.Control;
                if (c.AutoHeight)
                    return SelectionRules.Moveable | SelectionRules.Visible | SelectionRules.LeftSizeable | SelectionRules.RightSizeable;
                else
                    return SelectionRules.Moveable | SelectionRules.Visible | SelectionRules.TopSizeable | SelectionRules.BottomSizeable | SelectionRules.LeftSizeable | SelectionRules.RightSizeable;
            }
        }
        public override System.Collections.IList SnapLines
        {
            get
            {
                IPAddressControl c = (IPAddressControl)this.Control;
                System.Collections.IList snapLines = base.SnapLines;
                // Added to the list returned by the base designer, so the standard edge snap lines
                // remain available alongside the baseline.
                snapLines.Add(new SnapLine(SnapLineType.Baseline, c.Baseline));
                return snapLines;
            }
        }
    }
}
