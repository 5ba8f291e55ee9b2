/*
 * Builds a single-line address editor from four text boxes of at most three characters each, with
 * dot labels between them. Text joins the field texts with dots, and an assigned string is split
 * back across the fields. Any change in a field's text is reported as a text change of the whole
 * control. LayoutFields runs in the constructor and on every resize, and recomputes the field
 * width from the current Width.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace IPAddressControlLib
{
	enum Direction
	{
		Forward,
		Reverse
	};

	enum Selection 
	{
		None,
		All
	};

	enum Action
	{
		None,
		Trim,
		Home,
		End
	};

	/// <summary>
	/// Four number fields 0..255 separated by dots; Text is the dotted address.
	/// </summary>
	[Designer(typeof(IPAddressControlDesigner))]
	public class IPAddressControl : UserControl
	{
		private TextBox[] m_Fields = new TextBox[4];

		public IPAddressControl()
		{
			Height = 22;
			for (int i = 0; i < m_Fields.Length; i++)
			{
				m_Fields[i] = new TextBox();
				m_Fields[i].MaxLength = 3;
				m_Fields[i].TextAlign = HorizontalAlignment.Center;
				m_Fields[i].TextChanged += delegate { OnTextChanged(EventArgs.Empty); };
				Controls.Add(m_Fields[i]);
				if (i > 0)
				{
					Label Dot = new Label();
					Dot.Text = ".";
					Dot.AutoSize = true;
					// Tag holds the index of the field to the right of the dot; LayoutFields uses
					// it for the dot's x position.
					Dot.Tag = i;
					Controls.Add(Dot);
				}
			}
			LayoutFields();
		}

		/// <summary>
		/// The control keeps the height of one text line.
		/// </summary>
		public bool AutoHeight
		{
			get { return true; }
		}

		/// <summary>
		/// Distance from the top to the text baseline of the fields.
		/// </summary>
		public int Baseline
		{
			get { return m_Fields[0].Top + 3 + Font.FontFamily.GetCellAscent(Font.Style) * Font.Height / Font.FontFamily.GetLineSpacing(Font.Style); }
		}

		[Browsable(true)]
		public override string Text
		{
			get { return string.Join(".", Array.ConvertAll(m_Fields, f => f.Text)); }
			set
			{
				// Parts beyond the fourth are ignored, and missing parts clear their fields.
				string[] Parts = (value ?? "").Split('.');
				for (int i = 0; i < m_Fields.Length; i++)
				{
					m_Fields[i].Text = i < Parts.Length ? Parts[i] : "";
				}
			}
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			LayoutFields();
		}

		void LayoutFields()
		{
			// Setting Height in the constructor raises OnResize before any field exists, so layout
			// waits until the last field has been created.
			if (m_Fields[3] == null) return;
			// Example: Width 118 gives (118 - 18) / 4 = 25 per field, fields 31 apart, and dots at
			// 31 * i - 6; narrower widths are clamped to 20.
			int FieldWidth = Math.Max(20, (Width - 18) / 4);
			for (int i = 0; i < m_Fields.Length; i++)
			{
				m_Fields[i].SetBounds(i * (FieldWidth + 6), 0, FieldWidth, Height);
			}
			foreach (Control Dot in Controls)
			{
				if (Dot is Label)
				{
					Dot.Location = new Point((int)Dot.Tag * (FieldWidth + 6) - 6, 2);
				}
			}
		}
	}
}
