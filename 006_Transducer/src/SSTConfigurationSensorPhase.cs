/*
 * Builds an editing panel for one sensor's voltage phase settings, with one row per metering
 * point. The panel shows the sensor ID as read-only, adds one phase editor per index up to the
 * sensor's current count, and puts a detect button below them. Detection asks the sensor for each
 * index's phase and updates only the editors. SetVoltagePhases must be called to copy the edited
 * values back to the sensor.
 */
using System;
using System.Collections.Generic;
using BasicControls;
using BasicData;
using System.Windows.Forms;             

namespace Transducer
{
    public class SSTConfigurationSensorPhase : BCBasicUserControl
    {
        /// <summary>
        /// Supplies the initial phase values when the rows are built, and receives them again in
        /// SetVoltagePhases.
        /// </summary>
        ISSTSensorConfiguration m_Sensor;
        BCIntegerEditor m_SensorIDEditor;
        BCButton m_AutoDetectPhase;

        /// <summary>
        /// Holds the editors in sensor index order, so editor i always stands for metering point i.
        /// </summary>
        List<BCEnumEditor> m_PhaseEditors;

        //----------------------------------------------------
        public SSTConfigurationSensorPhase(ISSTSensorConfiguration Sensor):base()
        {
            m_Sensor=Sensor;
            m_PhaseEditors=new List<BCEnumEditor>();
            InitControl();

        }//public SSTConfigurationSensorPhase(ISSTSensorConfiguration Sensor)
        
        //----------------------------------------------------
        private void InitControl()
        {
            int CurrentCountRow=0;

            m_SensorIDEditor=new BCIntegerEditor(SSTUserTextManager.UserText, 
                                                SSTUserTextManager.CommonTextID(SSTUserTextManager.CommonID.SENSORID), 
                                                m_Sensor.SensorID);
            // The sensor ID is shown but cannot be edited; it is never written back.
            m_SensorIDEditor.ValueControl.Enabled=false;            
            m_SensorIDEditor.Location=BCConstants.GetLocation(0, CurrentCountRow);
            Controls.Add(m_SensorIDEditor);
            CurrentCountRow++;


            // The count is read here at construction, and the later loops index this list by the
            // same count, so the count must not grow afterwards.
            for (int i=0;i<m_Sensor.CurrentSensorCount;i++)
            {
                BCEnumEditor edt;
                edt=new BCEnumEditor(SSTUserTextManager.UserText.GetText(SSTUserTextManager.ID.METERINGPOINT)+" "+(i+1).ToString(),
                                    typeof(VoltagePhase), 
                                    m_Sensor.GetPhaseConfiguration(i));
                m_PhaseEditors.Add(edt);
                edt.Location=BCConstants.GetLocation(0, CurrentCountRow);

                Controls.Add(edt);                
                CurrentCountRow++;
            }

            m_AutoDetectPhase=new BCButton();
            m_AutoDetectPhase.SetUserTextID(SSTUserTextManager.UserText,(int)SSTUserTextManager.ID.DETECT);
            m_AutoDetectPhase.Location=BCConstants.GetLocation(5, CurrentCountRow);
            m_AutoDetectPhase.Click+=new EventHandler(m_AutoDetectPhase_Click);
            Controls.Add(m_AutoDetectPhase);
            CurrentCountRow++;

            // Rows added past the visible height can then be reached by scrolling.
            this.AutoScroll=true;

        }//private void InitControl()



        void m_AutoDetectPhase_Click(object sender, EventArgs e)
        {
            //detect voltage phases
        for (int i=0;i<m_Sensor.CurrentSensorCount;i++)
            {
                // The current selection is passed to detection as the previous phase for that
                // index.
                VoltagePhase OldPhase=(VoltagePhase)m_PhaseEditors[i].Value;
                VoltagePhase DetectedPhase=m_Sensor.DetectVoltagePhase(i,OldPhase);                
                // This relies on each enum value equalling its item's position in the list, so a
                // phase with value 2 selects the third item.
                m_PhaseEditors[i].ValueControl.SelectedIndex=(int)DetectedPhase;
                
            }

        }

        //-----------------------------------------------------------------------------------------
        // Write entered voltage phases to sensor
        public void SetVoltagePhases()
        {
            for (int i=0;i<m_Sensor.CurrentSensorCount;i++)
            {
                // Edits and detected phases stay in the editors until this loop copies them to the
                // sensor.
                m_Sensor.SetPhaseConfiguration(i,(VoltagePhase)m_PhaseEditors[i].Value);
            }
       

        }//public void SetVoltagePhases()

        

      
    }
}
