/*
 * A row control that shows one labelled integer with optional Read and Write buttons. The actual
 * reading and writing is left to whoever subscribes to its two events. Read asks GetIntegerValue
 * and puts the result in the editor, and Write hands the editor's value to SetIntegerValue. A
 * button does nothing when no handler is attached, and each runs inside a BCBusyBee scope.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BasicControls;

namespace Transducer
{
	class SSTIntegerEditor : BCBasicUserControl
	{
		public delegate int GetIntegerValueHandler();
		public delegate void SetIntegerValueHandler(int Value);
		public event SetIntegerValueHandler SetIntegerValue;
		public event GetIntegerValueHandler GetIntegerValue;

		BCIntegerEditor m_IntegerEditor;
		BCButton m_ReadIntegerButton;
		BCButton m_WriteIntegerButton;

		public int Value { get { return m_IntegerEditor.Value; } }

		/// <summary>
		/// Shows both the Read and Write buttons.
		/// </summary>
		public SSTIntegerEditor(int UserTextID, int Value) : this(UserTextID, Value, true, true)
		{
		}

		public SSTIntegerEditor(int UserTextID, int Value, bool Read, bool Write)
		{
			Init(UserTextID, Value, Read, Write);
		}

		void Init(int UserTextID, int Value, bool Read, bool Write)
		{
			m_IntegerEditor = new BCIntegerEditor(SSTUserTextManager.UserText, UserTextID, Value);
			m_IntegerEditor.Location = new Point(0, 0);
			Controls.Add(m_IntegerEditor);

			if (Read)
			{
				m_ReadIntegerButton = new BCButton();
				m_ReadIntegerButton.SetUserTextID(SSTUserTextManager.UserText, (int)SSTUserTextManager.ID.READ);
				// Buttons sit at fixed x positions 300 and 390 inside the 600 by 30 control set at
				// the end of Init.
				m_ReadIntegerButton.Location = new Point(300, 0);
				m_ReadIntegerButton.Click += new EventHandler(m_ReadIntegerButton_Click);
				Controls.Add(m_ReadIntegerButton);
			}
			if (Write)
			{

				m_WriteIntegerButton = new BCButton();
				m_WriteIntegerButton.SetUserTextID(SSTUserTextManager.UserText, (int)SSTUserTextManager.ID.WRITE);
				m_WriteIntegerButton.Location = new Point(390, 0);
				m_WriteIntegerButton.Click += new EventHandler(m_WriteIntegerButton_Click);
				Controls.Add(m_WriteIntegerButton);
			}

			Width = 600;
			Height = 30;
		}

		void m_WriteIntegerButton_Click(object sender, EventArgs e)
		{
			using (new BCBusyBee())
			{
				if (SetIntegerValue != null)
				{
					SetIntegerValue(m_IntegerEditor.Value);
				}
			}
		}

		void m_ReadIntegerButton_Click(object sender, EventArgs e)
		{
			using (new BCBusyBee())
			{
				if (GetIntegerValue != null)
				{
					// If the handler throws, the assignment does not happen and the editor keeps
					// its old value.
					m_IntegerEditor.Value = GetIntegerValue();
				}
			}
		}
	}
}
