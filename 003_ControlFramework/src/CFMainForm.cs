/*
 * Main window that hosts the plugin's control in a fill panel above a fixed-height status strip,
 * under a menu bar to which the help menu and plugin menus are appended. Status text and status
 * visibility may be set from any thread: each setter checks InvokeRequired and, off the UI thread,
 * runs its helper through Invoke, which blocks until the UI thread has applied it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace ControlFramework
{
    public class CFMainForm : Form
    {
        private delegate void SetStringDelegate(string NewValue);
        private delegate void SetBoolDelegate(bool NewValue);

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // MainForm
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1240, 960);
            this.Name = "CFMainForm";
            this.Text = "ControlFramework";
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Set a new control to be displayed in the main window
        /// </summary>
        public CFPluginControl MainControl
        {
            set 
            { 
                m_MainControl = value;
                // The control is added to the panel only once, so assigning the same control again
                // does not add it a second time.
                if (!m_PluginControl.Controls.Contains(m_MainControl))  
                {
                    m_PluginControl.Controls.Add(m_MainControl);
                }
            }
        }

        /// <summary>
        /// Sets a new status text
        /// </summary>
        public string Status
        {
            set
            {
                if (this.InvokeRequired)
                {
                    // Invoke runs SetStatus on the thread that created the form, because WinForms
                    // controls may only be changed from that thread.
                    this.Invoke(new SetStringDelegate(SetStatus), new object[] { value });
                
                }
                else
                {
                    SetStatus(value);
                }
            }
        }

        /// <summary>
        /// Sets if the status bar is enabled or disabled
        /// </summary>
        public bool EnableStatus
        {
            set 
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new SetBoolDelegate(DisplayStatus), new object[] { value });
                
                }
                else
                {
                    DisplayStatus(value);
                }
            }
        }
        
        /// <summary>
        /// Constructor
        /// </summary>
        public CFMainForm()
        {
            m_MainMenu = new MainMenu();
            this.Menu = m_MainMenu;
            m_PluginControl = new Panel();
            m_PluginControl.Dock = DockStyle.Fill;
            m_PluginControl.BorderStyle = BorderStyle.Fixed3D;

            m_StatusControl = new Panel();
            m_StatusControl.Dock = DockStyle.Bottom;
            m_StatusControl.Height = 30;
            m_StatusControl.BorderStyle = BorderStyle.Fixed3D;

            m_StatusLabel = new Label();
            m_StatusLabel.Location = new Point(5, 5);
            // The wide fixed width lets long status texts show in full; the part beyond the window
            // is clipped by the panel.
            m_StatusLabel.Width = 2000;

            // The fill panel is added before the bottom panel; WinForms docks the last-added
            // control first, so the status strip takes its 30 pixels at the bottom and the plugin
            // panel fills what remains.
            this.Controls.Add(m_PluginControl);
            this.Controls.Add(m_StatusControl);
            m_StatusControl.Controls.Add(m_StatusLabel);
            
            // Runs after the panels exist and sets the client size, scaling and default title,
            // which the plugin may later replace through PluginHeader.
            InitializeComponent();
        }

        /// <summary>
        /// Helper for setting the status text
        /// </summary>
        private void SetStatus(string Status)
        {
            m_StatusLabel.Text = Status;
        }

        /// <summary>
        /// Helper for enabling or disabling the status bar
        /// </summary>
        private void DisplayStatus(bool Enable)
        {
            // Adding or removing only when the state differs makes repeated calls harmless;
            // re-adding puts the strip last again, so docking still gives it the bottom edge.
            if (this.Controls.Contains(m_StatusControl))
            {
                if (!Enable)
                {
                    this.Controls.Remove(m_StatusControl);
                }
            }
            else
            {
                if (Enable)
                {
                    this.Controls.Add(m_StatusControl);
                }
            }
        }

        private Panel m_StatusControl;

        private Panel m_PluginControl;

        private Label m_StatusLabel;

        private MainMenu m_MainMenu;

        private CFPluginControl m_MainControl;

        public void AddMenu(MenuItem NewItem)
        {
            m_MainMenu.MenuItems.Add(NewItem);
        }
    }
}
