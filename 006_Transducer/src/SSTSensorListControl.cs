/*
 * Shows sensors in two columns on a scrollable panel: assigned sensors sit on ten fixed drop
 * places ordered by SensorID, while sensors without a usable ID stack in a second column.
 * AddSensor places each new sensor and hooks its mouse events; a press stores it in m_DragSensor,
 * moves update the cursor, and a release over another sensor or a free place gives it a new
 * SensorID, regroups both lists and calls DrawSensors. The assigned list stays sorted by ID and
 * the unassigned list by ID then serial number, and DrawSensors derives every position from them.
 * The ISSTSensorList members let other code look sensors up by serial number or ID and push
 * operating modes in.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Transducer;
using ErrorCollector;
using BasicControls;

namespace Transducer
{
	public class SSTSensorListControl : Panel, ISSTSensorList
	{

		/// <summary>
		/// Number of drop places; it matches the ID limit of 10 in AddSensorToAssignedList, so
		/// place index i corresponds to SensorID i + 1.
		/// </summary>
		const int MAXSENSORPLACES = 10;
		const int STARTSENSORROW = 1;
		/// <summary>
		/// Grid rows between neighbouring places: place i sits at row STARTSENSORROW + 2 * i, so
		/// the ten places take rows 1, 3, ..., 19.
		/// </summary>
		const int SENSORROWDISTANCE = 2;
		const int SENSORPLACECOLUMN = 0;
		const int UNASSIGNEDSENSORCOLUMN = 10;
		/// <summary>
		/// Given to a sensor pushed past ID 10 during reassignment; being above 10, it keeps the
		/// sensor out of the assigned list.
		/// </summary>
		const int UNASSIGNEDSENSORID = 255;

		public const int SENSORWIDTH = 270;
		public const int SENSORHEIGHT = 54;



		/// <summary>
		/// SensorExists hands these out as plain ints and SetSensorMode reads them back, so both
		/// depend on these numbers.
		/// </summary>
		enum T_SensorTypeOfList
		{
			assigned = 1,
			unassigned = 2,
			noList = 3
		}


		private List<SSTConfigurationSensor> m_UnassignedSensors = null;
		private List<SSTConfigurationSensor> m_AssignedSensors = null;
		private SSTConfigurationSensorPlace[] m_SensorPlaces = null;
		private IECCollector m_ErrorCollector = null;
		private BCLabel m_AssignedSensorsLabel = null;
		private BCLabel m_UnassignedSensorsLabel = null;
        /// <summary>
        /// Sensor picked up by the last mouse press, or null when no drag is in progress; every
        /// release path resets it.
        /// </summary>
        private SSTConfigurationSensor m_DragSensor = null;


		public SSTSensorListControl(IECCollector ErrorCollector)
		{
			this.m_ErrorCollector = ErrorCollector;

            m_UnassignedSensors = new List<SSTConfigurationSensor>();
            m_AssignedSensors = new List<SSTConfigurationSensor>();

			m_SensorPlaces = new SSTConfigurationSensorPlace[MAXSENSORPLACES];

			InitControls();
		}


		private void InitControls()
		{

			// Row 0 holds the two column headings; the places start at STARTSENSORROW.
			int activeRow = 0;

			m_AssignedSensorsLabel = new BCLabel();
			m_AssignedSensorsLabel.SetUserTextID(SSTUserTextManager.UserText, (int)SSTUserTextManager.ID.ASSIGNED);
			m_AssignedSensorsLabel.Location = BCConstants.GetLocation(SENSORPLACECOLUMN, activeRow);
			this.Controls.Add(m_AssignedSensorsLabel);

			m_UnassignedSensorsLabel = new BCLabel();
			m_UnassignedSensorsLabel.SetUserTextID(SSTUserTextManager.UserText, (int)SSTUserTextManager.ID.UNASSIGNED);
			m_UnassignedSensorsLabel.Location = BCConstants.GetLocation(UNASSIGNEDSENSORCOLUMN, activeRow);
			this.Controls.Add(m_UnassignedSensorsLabel);


			activeRow = STARTSENSORROW;

			this.BorderStyle = BorderStyle.Fixed3D;

			this.AutoScroll = true;

			for (int i = 0; i < MAXSENSORPLACES; i++)
			{
				m_SensorPlaces[i] = new SSTConfigurationSensorPlace();
				this.Controls.Add(m_SensorPlaces[i]);
				m_SensorPlaces[i].Location = BCConstants.GetLocation(SENSORPLACECOLUMN, activeRow);

				activeRow += SENSORROWDISTANCE;
			}
		}

		/// <summary>
		/// Cursor feedback during a drag: No by default, UpArrow when the pointer is over a sensor
		/// other than the dragged one or over a place.
		/// </summary>
		private void NewSensor_SensorMouseMove(SSTConfigurationSensor SensorX)
		{
            if (m_DragSensor == null)
                return;

            Cursor.Current = Cursors.No;
            
            for (int i = 0; i < m_AssignedSensors.Count; i++)
            {
                SSTConfigurationSensor sensor = m_AssignedSensors[i];

                bool check = sensor.GetMouseTarget();
                if (check)
                {
                    // Over the dragged sensor itself: returning here skips the place loop, so the
                    // place lying under that sensor does not switch the cursor to UpArrow.
                    if (sensor == m_DragSensor)
                        return;

                    Cursor.Current = Cursors.UpArrow;
                }
            }

            // An assigned sensor covers its place, so a place can match here together with a
            // sensor above.
            for (int i = 0; i < m_SensorPlaces.Length; i++)
            {
                SSTConfigurationSensorPlace sensorPlace = m_SensorPlaces[i];

                bool check = m_SensorPlaces[i].GetMouseTarget();
                if (check)
                {
                    Cursor.Current = Cursors.UpArrow;
                }
            }
		}


		private void NewSensor_SensorMouseDown(SSTConfigurationSensor Sensor)
		{
			m_DragSensor = Sensor;
            Cursor.Current = Cursors.No;
		}


		/// <summary>
		/// Drop handling. Assigned sensors are tested before places because an occupied place lies
		/// under its sensor, so a drop there counts as a drop on that sensor.
		/// </summary>
		private void NewSensor_SensorMouseUp(SSTConfigurationSensor SensorX)
		{
            Cursor.Current = Cursors.Default;
            
            if (m_DragSensor == null)
                return;

            for (int i = 0; i < m_AssignedSensors.Count; i++)
            {
                SSTConfigurationSensor sensor = m_AssignedSensors[i];

                bool check = m_AssignedSensors[i].GetMouseTarget();
                if (check)
                {
                    this.m_ErrorCollector.AddLog(new ECTextEntry(String.Format("Drag sensor with SNR{0}, ID {1} to assigned sensor with SNR{2}, ID {3}",
                                                                                    m_DragSensor.SerialNumber, m_DragSensor.SensorID, sensor.SerialNumber, sensor.SensorID)));

                    // Dropping a sensor on itself ends the drag with no change.
                    if (sensor == m_DragSensor)
                    {
                        m_DragSensor = null;
                        return;
                    }

                    // The dragged sensor takes the target's ID; the reassigning add below pushes
                    // the target and any following IDs up by one. Example: with A at ID 2 and B at
                    // ID 3, dropping X on A gives X = 2, A = 3, B = 4.
                    m_DragSensor.SensorID = sensor.SensorID;

                    // Removing the sensor from both lists first keeps the add below from finding
                    // its own old entry, which now carries the same ID, and from leaving it in two
                    // lists.
                    if (m_AssignedSensors.Contains(m_DragSensor))
                    {
                        m_AssignedSensors.Remove(m_DragSensor);
                    }

                    if (m_UnassignedSensors.Contains(m_DragSensor))
                    {
                        m_UnassignedSensors.Remove(m_DragSensor);
                    }

                    this.AddSensorToAssignedList(m_DragSensor, true);

                    m_DragSensor = null;
                    this.DrawSensors();

                    return;
                }
            }

            // Reached only when no assigned sensor is under the pointer; place index i maps to
            // SensorID i + 1, so the third place gives ID 3.
            for (int i = 0; i < m_SensorPlaces.Length; i++)
            {
                SSTConfigurationSensorPlace sensorPlace = m_SensorPlaces[i];

                bool check = m_SensorPlaces[i].GetMouseTarget();
                if (check)
                {
                    this.m_ErrorCollector.AddLog(new ECTextEntry(String.Format("Drag sensor with SNR{0}, ID {1} to sensorplace with, ID {2}",
                                                              m_DragSensor.SerialNumber, m_DragSensor.SensorID, i)));

                    m_DragSensor.SensorID = i + 1;

                    if (m_AssignedSensors.Contains(m_DragSensor))
                    {
                        m_AssignedSensors.Remove(m_DragSensor);
                    }

                    if (m_UnassignedSensors.Contains(m_DragSensor))
                    {
                        m_UnassignedSensors.Remove(m_DragSensor);
                    }

                    // Added without reassignment, so no other sensor's ID changes here.
                    AddSensorToAssignedList(m_DragSensor, false);

                    m_DragSensor = null;
                    DrawSensors();

                    return;
                }
            }

            // Released away from every sensor and place: the drag ends and both lists stay as they
            // were.
            m_DragSensor = null;
		}


		/// <summary>
		/// Repositions every sensor from its list data and adds controls not yet on the panel, so
		/// it can follow any list change.
		/// </summary>
		private void DrawSensors()
		{


			// Saved to be restored at the end; the property reads back as negative offsets but is
			// set with positive ones, hence the negation below.
			Point scrollPos = this.AutoScrollPosition;
			int x = scrollPos.X;
			int y = scrollPos.Y;

			bool add = false;
			for (int i = 0; i < m_AssignedSensors.Count; i++)
			{
				if (!this.Controls.Contains(m_AssignedSensors[i]))
				{
					this.Controls.Add(m_AssignedSensors[i]);
					add = true;
				}

				// Row from the ID: ID 1 lands on row 1 and ID 4 on row 1 + 2 * 3 = 7, the row of
				// place index 3, so an assigned sensor covers the place matching its ID.
				Point pos = BCConstants.GetLocation(SENSORPLACECOLUMN, STARTSENSORROW + SENSORROWDISTANCE * (m_AssignedSensors[i].SensorID - 1));

				// Grid positions refer to the unscrolled content, so the current scroll offset is
				// added.
				pos = new Point(pos.X + this.AutoScrollPosition.X, pos.Y + this.AutoScrollPosition.Y);




				m_AssignedSensors[i].Location = pos;
                // An error indicator is kept while the operating mode is not normal; any other
                // indicator is reset to normal.
                if ((m_AssignedSensors[i].BlinkIndicatorType != BlinkIndicatorType.Error) || (m_AssignedSensors[i].SensorOpMode == ModbusCommunication.MCModbusServiceMessageAnswerSensorOperationMode.T_SensorMode.SynchronizedMode))
                    m_AssignedSensors[i].BlinkIndicatorType = BlinkIndicatorType.Normal;
			}

			// Unassigned sensors stack from the first sensor row downward in list order, one place
			// apart, and always get the error indicator.
			int yUnassignedSensor = STARTSENSORROW;
			for (int i = 0; i < m_UnassignedSensors.Count; i++)
			{
				if (!this.Controls.Contains(m_UnassignedSensors[i]))
				{
					this.Controls.Add(m_UnassignedSensors[i]);
					add = true;
				}

				Point pos = BCConstants.GetLocation(UNASSIGNEDSENSORCOLUMN, yUnassignedSensor);

				pos = new Point(pos.X + this.AutoScrollPosition.X, pos.Y + this.AutoScrollPosition.Y);

				m_UnassignedSensors[i].Location = pos;
				m_UnassignedSensors[i].BlinkIndicatorType = BlinkIndicatorType.Error;

				yUnassignedSensor += SENSORROWDISTANCE;
			}

			// Re-adding the places after new sensor controls moves them to the back of the
			// z-order, keeping sensors drawn above the place frames.
			if (add)
			{
				for (int i = 0; i < MAXSENSORPLACES; i++)
				{
					this.Controls.Remove(m_SensorPlaces[i]);
					this.Controls.Add(m_SensorPlaces[i]);
				}
			}


			this.AutoScrollPosition = new Point(-x, -y);

		}


		#region ISSTSensorList Member

		/// <summary>
		/// Tries the sensor's current ID in the assigned column without displacing anyone; a taken
		/// ID or one above 10 sends it to the unassigned column.
		/// </summary>
		public void AddSensor(SSTConfigurationSensor NewSensor)
		{
			NewSensor.SensorMouseDown += new SSTConfigurationSensor.SensorHandler(NewSensor_SensorMouseDown);
			NewSensor.SensorMouseUp += new SSTConfigurationSensor.SensorHandler(NewSensor_SensorMouseUp);
			NewSensor.SensorMouseMove += new SSTConfigurationSensor.SensorHandler(NewSensor_SensorMouseMove);

			bool added = AddSensorToAssignedList(NewSensor, false);
			if (!added)
				AddSensorToUnassignedList(NewSensor);

			DrawSensors();
		}


		/// <summary>
		/// Inserts into the assigned list, kept ascending by SensorID, and reports whether it did.
		/// It fails for IDs above 10, and for a taken ID unless ReassignSensorIDs is set. The
		/// sensor must not already be in the list.
		/// </summary>
		private bool AddSensorToAssignedList(SSTConfigurationSensor NewSensor, bool ReassignSensorIDs)
		{
			if (NewSensor.SensorID > 10)
			{
				return false;
			}

			SSTConfigurationSensor tmpSensor = null;

			//check if there is a sensor with the same ID
			for (int i = 0; i < m_AssignedSensors.Count; i++)
			{
				if (m_AssignedSensors[i].SensorID == NewSensor.SensorID)
				{
					// The newcomer takes the occupant's index, so the order holds; the occupant
					// moves up one ID and is re-added recursively, which can push further sensors
					// up until an ID is free or one passes 10 and goes to the unassigned list with
					// ID 255.
					if (ReassignSensorIDs)
					{
						tmpSensor = m_AssignedSensors[i];
						tmpSensor.SensorID = tmpSensor.SensorID + 1;
						m_AssignedSensors.Insert(i, NewSensor);
						NewSensor.SensorAssigned = true;
						m_AssignedSensors.Remove(tmpSensor);
						if (!AddSensorToAssignedList(tmpSensor, true))
						{
							tmpSensor.SensorID = UNASSIGNEDSENSORID;
							this.AddSensorToUnassignedList(tmpSensor);
						}

						return true;
					}
					return false;
				}
			}

			// Scans from the end for the last sensor with a smaller ID and inserts after it.
			// Example: IDs 1, 4, 7 and a new ID 5 stop at 4, giving 1, 4, 5, 7; if none is
			// smaller, the sensor goes first.
			for (int i = m_AssignedSensors.Count - 1; i >= 0; i--)
			{
				if (NewSensor.SensorID > m_AssignedSensors[i].SensorID)
				{
					m_AssignedSensors.Insert(i + 1, NewSensor);
					NewSensor.SensorAssigned = true;
					return true;
				}
			}

			m_AssignedSensors.Insert(0, NewSensor);
			NewSensor.SensorAssigned = true;
			return true;
		}



		/// <summary>
		/// Keeps the unassigned list sorted by SensorID, then SerialNumber. Scanning from the end,
		/// the sensor goes after the first entry with a smaller ID, or with the same ID and a
		/// smaller serial number. Example: entries with ID 255 and serials 20 and 50 take a new
		/// serial 30 between them.
		/// </summary>
		private void AddSensorToUnassignedList(SSTConfigurationSensor NewSensor)
		{
			bool inserted = false;
			for (int i = m_UnassignedSensors.Count - 1; i >= 0; i--)
			{
				if (NewSensor.SensorID > m_UnassignedSensors[i].SensorID)
				{
					m_UnassignedSensors.Insert(i + 1, NewSensor);
					inserted = true;
					NewSensor.SensorAssigned = false;
					break;
				}
				else if (NewSensor.SensorID == m_UnassignedSensors[i].SensorID)
				{
					if (NewSensor.SerialNumber > m_UnassignedSensors[i].SerialNumber)
					{
						m_UnassignedSensors.Insert(i + 1, NewSensor);
						inserted = true;
						NewSensor.SensorAssigned = false;
						break;
					}
				}
			}

			if (!inserted)
			{
				m_UnassignedSensors.Insert(0, NewSensor);
				NewSensor.SensorAssigned = false;
			}
		}



		/// <summary>
		/// Removes every sensor control and empties both lists while the places stay; the closing
		/// DrawSensors then only restores the scroll position.
		/// </summary>
		public void ClearConfigurationSensors()
		{

			for (int i = 0; i < m_AssignedSensors.Count; i++)
			{
				this.Controls.Remove(m_AssignedSensors[i]);
			}
			m_AssignedSensors.Clear();

			for (int i = 0; i < m_UnassignedSensors.Count; i++)
			{
				this.Controls.Remove(m_UnassignedSensors[i]);
			}
			m_UnassignedSensors.Clear();

			DrawSensors();
		}

		/// <summary>
		/// Looks up a serial number, assigned list first, and outputs the sensor's ID and its list
		/// as the int value of T_SensorTypeOfList, or -1 and noList when nothing matches.
		/// </summary>
		public void SensorExists(int serialNumber, out int sensorID, out int typeOfList)
		{
			sensorID = -1;
			typeOfList = (int)T_SensorTypeOfList.noList;
			//check if there is a sensor with the same serial number
			for (int i = 0; i < m_AssignedSensors.Count; i++)
			{
				if (m_AssignedSensors[i].SerialNumber == serialNumber)
				{
					sensorID = m_AssignedSensors[i].SensorID;
					typeOfList = (int)T_SensorTypeOfList.assigned;
					return;
				}
			}

			for (int i = 0; i < m_UnassignedSensors.Count; i++)
			{
				if (m_UnassignedSensors[i].SerialNumber == serialNumber)
				{
					sensorID = m_UnassignedSensors[i].SensorID;
					typeOfList = (int)T_SensorTypeOfList.unassigned;
					return;
				}
			}
		}

		/// <summary>
		/// typeOfList picks the list to search, as returned by SensorExists; noList and unknown
		/// values change nothing. Every sensor there with the serial number gets the mode, and any
		/// mode other than SynchronizedMode sets the error indicator.
		/// </summary>
		public void SetSensorMode(int serialNumber, ModbusCommunication.MCModbusServiceMessageAnswerSensorOperationMode.T_SensorMode mode, int typeOfList)
		{
			switch (typeOfList)
			{
				case (int)T_SensorTypeOfList.assigned:
					for (int i = 0; i < m_AssignedSensors.Count; i++)
					{
						if (m_AssignedSensors[i].SerialNumber == serialNumber)
						{
							m_AssignedSensors[i].SensorOpMode = mode;
							if (mode != ModbusCommunication.MCModbusServiceMessageAnswerSensorOperationMode.T_SensorMode.SynchronizedMode)
							{
								m_AssignedSensors[i].BlinkIndicatorType = BlinkIndicatorType.Error;
							}
							else
							{
								m_AssignedSensors[i].BlinkIndicatorType = BlinkIndicatorType.Normal;
							}
						}
					}
					break;
				case (int)T_SensorTypeOfList.unassigned:
					for (int i = 0; i < m_UnassignedSensors.Count; i++)
					{
						if (m_UnassignedSensors[i].SerialNumber == serialNumber)
						{
							m_UnassignedSensors[i].SensorOpMode = mode;
							if (mode != ModbusCommunication.MCModbusServiceMessageAnswerSensorOperationMode.T_SensorMode.SynchronizedMode)
							{
								m_UnassignedSensors[i].BlinkIndicatorType = BlinkIndicatorType.Error;
							}
							else
							{
								m_UnassignedSensors[i].BlinkIndicatorType = BlinkIndicatorType.Normal;
							}
						}
					}
					break;
				case (int)T_SensorTypeOfList.noList:
					break;

			}
		}

        /// <summary>
        /// Returns the first sensor with the ID, assigned list first, or null. Unassigned sensors
        /// can share ID 255, and for that ID the one listed first, with the lowest serial number,
        /// is returned.
        /// </summary>
        public ISSTSensorConfiguration GetSensor(int SensorID)
        {
            for (int i = 0; i < m_AssignedSensors.Count; i++)
            {
                if (m_AssignedSensors[i].SensorID == SensorID)
                    return m_AssignedSensors[i];
            }

            for (int i = 0; i < m_UnassignedSensors.Count; i++)
            {
                if (m_UnassignedSensors[i].SensorID == SensorID)
                    return m_UnassignedSensors[i];
            }

            return null;
        }


        /// <summary>
        /// Builds a new array of the assigned sensors in ID order followed by the unassigned ones;
        /// the entries are the live sensor objects.
        /// </summary>
        public ISSTSensorConfiguration[] GetSensorList()
        {
            ISSTSensorConfiguration[] SensorList = new ISSTSensorConfiguration[m_AssignedSensors.Count + m_UnassignedSensors.Count];

            int iSensor = 0;
            for (int i = 0; i < m_AssignedSensors.Count; i++)
            {
                SensorList[iSensor] = m_AssignedSensors[i];
                iSensor++;
            }

            for (int i = 0; i < m_UnassignedSensors.Count; i++)
            {
                SensorList[iSensor] = m_UnassignedSensors[i];
                iSensor++;
            }

            return SensorList;
        }


		#endregion
	}
}
