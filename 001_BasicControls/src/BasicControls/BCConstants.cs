/*
 * Holds shared layout constants for a grid of rows and columns, with helpers that turn row and
 * column indexes into pixel positions.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BasicControls
{
	public class BCConstants
	{
		public const int STANDARD_ROW_FIRST_POSITION			= 10;
		public const int STANDARD_ROW_DISTANCE					= 30;
		public const int STANDARD_COLUMN_FIRST_POSITION			= 10;
		public const int STANDARD_COLUMN_DISTANCE				= 30;
		public const int STANDARD_COLUMN_GAP					= 7;

		public const int STANDARD_TEXTBOX_WIDTH					= 143;
		public const int STANDARD_LISTBOX_WIDTH					= 143;
		public const int STANDARD_LABEL_WIDTH					= 143;		
		public const int STANDARD_BUTTON_WIDTH					= 83;

		public const int STANDARD_DIALOG_WIDTH					= 470;
		public const int STANDARD_DIALOG_HEIGHT					= 250;

		public static int CalculateNextPositionY(ref int Index) 
		{
			// Index is post-incremented, so successive calls walk down the rows: with Index 0 it
			// returns 10 and leaves Index at 1, and the next call returns 40.
			return BCConstants.STANDARD_ROW_FIRST_POSITION + BCConstants.STANDARD_ROW_DISTANCE * Index++;
		}

		public static Point GetLocation(int Column, int Row)
		{
			// Example: GetLocation(2, 3) gives (10 + 60, 10 + 90) = (70, 100).
			return new Point(BCConstants.STANDARD_COLUMN_FIRST_POSITION + Column*BCConstants.STANDARD_COLUMN_DISTANCE, 
				BCConstants.STANDARD_ROW_FIRST_POSITION + BCConstants.STANDARD_ROW_DISTANCE*Row);
		}
	}
}
