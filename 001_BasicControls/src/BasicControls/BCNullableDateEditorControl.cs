/*
 * Builds a DateTimePicker that can hold no date, and a labelled editor that wraps it. The picker
 * keeps the native control in Custom format and handles Format itself. SetFormat turns the chosen
 * format into a pattern from the current culture and writes it to base.CustomFormat. A null value
 * replaces that pattern with a blank or the NullValue text as a literal. Assigning a DateTime, or
 * picking a date (seen through WM_NOTIFY in WndProc), leaves the null state, and the Delete key
 * enters it. BCNullableDateEditor places a label and the picker side by side and re-raises the
 * picker's TextChanged as its own ValueChanged.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace BasicControls
{
	/// <summary>
	/// Subclass DateTimePicker to allow for a Null, represented as an empty field.
	/// </summary>
	public class NullableDateTimePicker : DateTimePicker
	{
		#region Class Members
		/// <summary>
		/// True while the field shows no date; Value then returns null, and base.CustomFormat holds
		/// the blank pattern instead of the date pattern.
		/// </summary>
		private bool _isNull;
		private string _nullValue;
		private string _customFormat;
		private string _formatAsString;
        
		#region Public

		/// <summary>
		/// Format string used when Format is set to Custom.
		/// </summary>
		public new string CustomFormat
		{
			get
			{
				return this._customFormat;
			}

			set
			{
				this._customFormat = value;
				// A Custom format shows the new pattern at once, unless the field is empty.
				if ((this._format == DateTimePickerFormat.Custom) && ! this._isNull)
				{
					this.SetFormat();
				}
			}
		}
	
		public new DateTimePickerFormat Format 
		{
			get
			{
				return this._format;
			}
			set 
			{
				this._format = value;
				if (! this._isNull) 
				{
					this.SetFormat();
				}
				// FormatChanged is raised even while the field is null, though the pattern is only
				// applied when the field leaves the null state.
				this.OnFormatChanged(EventArgs.Empty);
			}
		}

		#endregion
        	
		#region Private and Protected
		/// <summary>
		/// The format the caller chose; base.Format itself stays Custom, as set in the constructor.
		/// </summary>
		private DateTimePickerFormat _format = DateTimePickerFormat.Long;

		private void SetFormat()
		{
			System.Globalization.CultureInfo ci = System.Threading.Thread.CurrentThread.CurrentCulture;
			System.Globalization.DateTimeFormatInfo dtfi = ci.DateTimeFormat;

			// Patterns come from the current thread's culture at the time of the call, so a later
			// culture change shows only after SetFormat runs again.
			switch (this._format) 
			{
				case DateTimePickerFormat.Long: 
					this.FormatAsString = dtfi.LongDatePattern;
					break;
				case DateTimePickerFormat.Short: 
					this.FormatAsString = dtfi.ShortDatePattern;
					break;
				case DateTimePickerFormat.Time: 
					this.FormatAsString = dtfi.ShortTimePattern;
					break;
				case DateTimePickerFormat.Custom: 
					this.FormatAsString = this.CustomFormat;
					break;
			}
		}

		private string FormatAsString
		{
			set 
			{
				this._formatAsString = value;
				// Writing base.CustomFormat is what changes the display, because base.Format is
				// Custom.
				base.CustomFormat = value;
			}
			get 
			{
				return this._formatAsString;
			}
		}

		/// <summary>
		/// Allow either Null or a System.DateTime instance.
		/// </summary>
		public new object Value
		{
			get
			{
				if (this._isNull)
				{
					return null;
				}
				else
				{
					return base.Value;
				}
			}
			set
			{
				// DBNull is accepted as well, so a database column value can be assigned directly;
				// any other non-DateTime object fails the cast below.
				if (value == null || value == System.DBNull.Value)
				{
					this.SetToNullValue();
				}	
				else
				{
					// Leaves the null state first, so the date pattern is in place when the new
					// date is stored.
					this.SetToDateTimeValue();
					base.Value = (System.DateTime)value;
				}
			}
		}
        
		private void SetToDateTimeValue()
		{
			if (this._isNull) 
			{
				this.SetFormat();
				this._isNull = false;
				// ValueChanged is raised here only on the change from null to a date.
				this.OnValueChanged(new EventArgs());
			}
		}
        
        private void SetToNullValue()
		{
			this._isNull = true;
			// Single quotes make the text a literal in a custom format, so no date parts appear;
			// the constructor's NullValue " " becomes "' '".
			base.CustomFormat = ((this._nullValue == null || this._nullValue == string.Empty) ? " " : "'" + this.NullValue + "'");
		}

		public string NullValue
		{

			get
			{
				return this._nullValue;
			}
			set
			{
				this._nullValue = value;
			}
		}


		// Override WndProc with the Windows Message string ID for DateTimePicker that
		// Represents a ValueChanged message.  
		// Referenced from https://docs.microsoft.com/en-us/windows/desktop/comctl/date-and-time-picker-control-reference-messages
		protected override void WndProc(ref Message m)
		{
			// ID 4E = NOTIFY
			// WM_NOTIFY = 0x004E
			if (m.Msg == 0x004E) 
			{
				const int DTN_DATETIMECHANGE = -746;
				const int MCN_SELECT = -722;
				// Reads only the common notification header. The struct's sequential layout
				// matches it, so the marshaller can copy it from LParam.
				NMHDR dt = (NMHDR)m.GetLParam(typeof(NMHDR));
				if (dt.Code == DTN_DATETIMECHANGE || dt.Code == MCN_SELECT)
				{
					// Runs before base.WndProc, so a date picked while the field is null is shown
					// with the real pattern.
					this.SetToDateTimeValue();
				}
			}
			
			// base.WndProc performs the default message processing.
			// If this line is missing the displayed value would never be updated after the user
			// clicked on a different selection in the DateTimePicker month calendar window.
			base.WndProc(ref m);
		}
		
		[StructLayoutAttribute(LayoutKind.Sequential)]  
		private struct NMHDR 
		{
			public IntPtr HwndFrom;
			public IntPtr IdFrom;
			public int Code; 
		}

		#endregion

		protected override void OnKeyUp(KeyEventArgs e)
		{
			if(e.KeyCode == Keys.Delete) 
			{
				// Assigning today first leaves the null state, which restores the pattern and
				// raises ValueChanged if the field was null. Null then blanks the field, and
				// ValueChanged is raised once more afterwards.
				this.Value = DateTime.Today;
				this.Value = null;
				this.OnValueChanged(new EventArgs());
			}
			base.OnKeyUp(e);
		}
		#endregion

		#region Constructor
		public NullableDateTimePicker()
		{
			// The native control stays in Custom format for its whole life; Format below only
			// chooses which pattern is written.
			base.Format = DateTimePickerFormat.Custom;
			this.NullValue = " ";
			this.Format = DateTimePickerFormat.Long;
		}
		#endregion


	}
}




namespace BasicControls
{
	public class BCNullableDateEditor: Control, IBCEditor
	{
		#region Private Data Handling
		private Label					m_Description;
		private NullableDateTimePicker	m_Value;
		#endregion

		#region Event Fire Handling
		public event ValueChangedHandler ValueChanged;
		#endregion
		#region Editor Handling Functions
		public bool EditorEnabled
		{
			get {
				return m_Value.Enabled;
			}

			set {
				m_Value.Enabled = value;
			}
		}

		public object Value
		{
			get {
				return m_Value.Value;
			}

			set {
				m_Value.Value = value;
			}
		}

		public NullableDateTimePicker ValueControl {
			get {
				return m_Value;
			}
		}

		public int EditorTabIndex 
		{
			get 
			{
				return m_Value.TabIndex;
			}

			set 
			{
				m_Value.TabIndex = value;
			}
		}
		
		#endregion

		#region Public Functions

		public BCNullableDateEditor(string Description) 
		{
			Width = 300;
			Height = 30;

			m_Description = new Label();
			m_Description.Text = Description;
			m_Description.Location = new Point(0,0);
			m_Description.Width = BCConstants.STANDARD_LABEL_WIDTH;

			m_Value = new NullableDateTimePicker();
			// x = 150 is the label width of 143 plus a gap of 7.
			m_Value.Location = new Point(150,0);
			m_Value.Width = BCConstants.STANDARD_TEXTBOX_WIDTH;
			m_Value.Format = DateTimePickerFormat.Short;
			// Picker changes are forwarded as ValueChanged, with this editor as the argument.
			m_Value.TextChanged += new EventHandler(m_Value_TextChanged);

			Controls.Add(m_Description);
			Controls.Add(m_Value);
			
			m_Description.TabStop = false;
			// Only the picker takes focus through tabbing; the container and the label are
			// skipped.
			TabStop = false;
		}

		public BCNullableDateEditor(string Description, System.DateTime Value) : this(Description) 
		{
			// Goes through the picker's Value setter, so the field leaves the null state.
			m_Value.Value = Value;
		}
		#endregion

		#region Event Handling

		private void m_Value_TextChanged(object sender, EventArgs e) 
		{
			if (ValueChanged != null) 
			{
				ValueChanged(this);
			}
		}
		#endregion
	}
	
}
