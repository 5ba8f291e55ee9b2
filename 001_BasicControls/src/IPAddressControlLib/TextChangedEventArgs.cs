/*
 * Event data that carries a changed field's index and its text, both as plain settable properties
 * with no checks.
 */
using System;

namespace IPAddressControlLib
{
	internal class TextChangedEventArgs : EventArgs
	{
		private int _fieldIndex;
		private String _text;
		public int FieldIndex  
		{
			get { return this._fieldIndex; }
			set { this._fieldIndex = value; }
		}

		public String Text  
		{
			get { return this._text; }
			set { this._text = value; }
		}
	}
}
