using System;
using System.Windows.Forms;

namespace BasicControls
{
    /// <summary>
    /// Shows the wait cursor for the length of a using block.
    /// </summary>
    public class BCBusyBee : IDisposable
    {
        private Cursor m_OldCursor;

        public BCBusyBee()
        {
            m_OldCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
        }

        public void Dispose()
        {
            Cursor.Current = m_OldCursor;
        }
    }
}
