/*
 * Tab control that can select a page by its caption. A right click on a tab header is passed on to
 * that page's context menu when the page is a BCTabPage.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace BasicControls
{
    public class BCTabControl : TabControl
    {
        public BCTabControl()
            : base()
        {
            MouseClick += new MouseEventHandler(BCTabControl_MouseClick);
        }

        /// <summary>
        /// Selects the first page whose caption equals TabName exactly and returns true; otherwise
        /// the selection is kept and the method returns false.
        /// </summary>
        public bool SelectTabControl(string TabName)
        {
            for (int i = 0; i < TabCount; i++)
            {
                if (TabPages[i].Text == TabName)
                {
                    SelectedIndex = i;
                    return true;
                }
            }
            return false;
        }

        void BCTabControl_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                CheckContext(e);
            }
        }

        void CheckContext(MouseEventArgs e)
        {
            // The hit test uses the current cursor position converted to client coordinates, and
            // every tab rectangle that contains it is handled.
            Point ClickLocation = PointToClient(Cursor.Position);
            for (int i = 0; i < TabCount; i++)
            {
                if (GetTabRect(i).Contains(ClickLocation))
                {
                    BCTabPage BCtab = TabPages[i] as BCTabPage;
                    if (BCtab != null)
                    {
                        BCtab.showContextMenu(e);
                    }
                }
            }
        }
    }
}
