/*
 * An empty bordered panel, the size of one sensor, that marks a slot where a sensor can be
 * dropped.
 */
using System;
using System.Windows.Forms;
using System.Drawing;


namespace Transducer
{
	class SSTConfigurationSensorPlace : Panel
	{

		public SSTConfigurationSensorPlace()
		{
			InitControl();
		}


		private void InitControl()
		{

			this.Height = SSTSensorListControl.SENSORHEIGHT;
			this.Width = SSTSensorListControl.SENSORWIDTH;

			this.BorderStyle = BorderStyle.FixedSingle;
		}



		/// <summary>
		/// Converts the screen position of the cursor to client coordinates and tests it against
		/// the panel's own area.
		/// </summary>
		public bool GetMouseTarget()
		{
			Point clientLocation = this.PointToClient(MousePosition);
			if (ClientRectangle.Contains(clientLocation))
			{
				return true;
			}

			return false;
		}
	}
}
