using System;
using BasicControls;
using BasicData;

namespace Transducer
{
    /// <summary>
    /// Editor for a date code with optional buttons to read and write it
    /// </summary>
    internal class SSTDateCodeEditor : BCBasicUserControl
    {
        /// <summary>
        /// Event handler method definition
        /// </summary>
        /// <param name="DateCode">The new date code that should be set</param>
        public delegate void SetDateCodeHandler(DateTime DateCode);
        /// <summary>
        /// The method definition the date code getter must be implemented
        /// </summary>
        /// <returns></returns>
        public delegate object GetDateCodeHandler();
        /// <summary>
        /// To implement this event use the delegate void SetDateCodeHandler(System.DateTime DateCode)
        /// </summary>
        public event SetDateCodeHandler SetDateCode = null;
        /// <summary>
        /// To implement this event use the delegate object GetDateCodeHandler()
        /// </summary>
        public event GetDateCodeHandler GetDateCode = null;
        /// <summary>
        /// Displays the date code
        /// </summary>
        private BCNullableDateEditor m_DateCodeEditor;
        /// <summary>
        /// Triggers the date code getter
        /// </summary>
        private BCButton m_ReadDateCodeButton;
        /// <summary>
        /// Triggers the date code setter
        /// </summary>
        private BCButton m_WriteDateCodeButton;
        /// <summary>
        /// Constructs a new date code editor 
        /// </summary>
        /// <param name="UserTextID"></param>
        public SSTDateCodeEditor(Int32 UserTextID) :
            this(UserTextID, true, true)
        {
        }

        /// <summary>
        /// Constructs a new date code editor 
        /// </summary>
        /// <param name="UserTextID"></param>
        /// <param name="Read">Add a read button to read the current date code.</param>
        /// <param name="Write">Add a write button to write the current date code.</param>
        public SSTDateCodeEditor(Int32 UserTextID, Boolean Read, Boolean Write)
        {
            // Both buttons are shown by default; the other constructor passes true for Read and
            // Write.
            this.Init(UserTextID, Read, Write);
        }
        /// <summary>
        /// Initializes this component
        /// </summary>
        private void Init(Int32 UserTextID, Boolean Read, Boolean Write)
        {
            // The label text comes from the caller's text identifier through the shared text
            // manager, not from the application identifiers below.
            this.m_DateCodeEditor = new BCNullableDateEditor(BCUserTextManager.UserTextManager.GetText(UserTextID));
            // The editor starts empty, so a write before any read or entry does nothing.
            this.m_DateCodeEditor.Value = null;
            this.m_DateCodeEditor.Location = new System.Drawing.Point(0, 0);
            this.Controls.Add(this.m_DateCodeEditor);
            // Without a read button no click ever calls GetDateCode, so a subscriber to that event
            // is never asked.
            if (Read)
            {
                this.m_ReadDateCodeButton = new BCButton();
                this.m_ReadDateCodeButton.SetUserTextID(SSTUserTextManager.UserText, (Int32)SSTUserTextManager.ID.READ);
                // The buttons sit at fixed offsets to the right of the editor, read at 300 and
                // write at 390, both on row 0.
                this.m_ReadDateCodeButton.Location = new System.Drawing.Point(300, 0);
                this.m_ReadDateCodeButton.Click += new EventHandler(this.m_ReadDateCodeButton_Click);
                this.Controls.Add(this.m_ReadDateCodeButton);
            }
            if (Write)
            {
                this.m_WriteDateCodeButton = new BCButton();
                this.m_WriteDateCodeButton.SetUserTextID(SSTUserTextManager.UserText, (Int32)SSTUserTextManager.ID.WRITE);
                this.m_WriteDateCodeButton.Location = new System.Drawing.Point(390, 0);
                this.m_WriteDateCodeButton.Click += new EventHandler(this.m_WriteDateCodeButton_Click);
                this.Controls.Add(this.m_WriteDateCodeButton);
            }
            // The control is sized 600 by 30 to hold the editor and both buttons on one row.
            this.Width = 600;
            this.Height = 30;
        }
        /// <summary>
        /// Writes the current date code by triggering the event 
        /// </summary>
        void m_WriteDateCodeButton_Click(object sender, EventArgs e)
        {
            // The busy indicator lasts only for the event call and is disposed even if the handler
            // throws.
            using (new BCBusyBee())
            {
                // The value is a date code?
                if (this.SetDateCode != null &&
                    this.m_DateCodeEditor.Value != null &&
                    this.m_DateCodeEditor.Value.GetType() == typeof(DateTime))
                {
                    // The event is raised only when a handler is attached and the editor holds a
                    // DateTime; an empty or non-date value is ignored silently.
                    this.SetDateCode((DateTime)this.m_DateCodeEditor.Value);
                }
            }
        }
        /// <summary>
        /// Reads the current date code by triggering the event
        /// </summary>
        void m_ReadDateCodeButton_Click(object sender, EventArgs e)
        {
            using (new BCBusyBee())
            {
                // Whatever object the getter returns is put into the editor as it is, including
                // null, which clears it.
                if (this.GetDateCode != null)
                {
                    this.m_DateCodeEditor.Value = this.GetDateCode();
                }
            }
        }
    }
}
