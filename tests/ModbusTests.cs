/*
 * Drives MCTCPInterface over TCP and over an RTU port against a local Modbus server, and against a
 * hand-made listener. It checks good answers, send-only requests, timeouts, refused replies and
 * the CRC routine. Failures are not thrown: Connect or CallSensor returns false and a warning goes
 * into m_Log, which several tests read by index. xUnit builds a new instance for each test, so
 * each test gets its own server and log, and Dispose shuts the server down afterwards.
 */
using System;
using System.IO.Ports;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using CentralUnitStandIn;
using ErrorCollector;
using ModbusCommunication;
using Xunit;

namespace Tests
{
    public class ModbusTests : IDisposable
    {
        Server m_Server = new Server(0, 0, 0);
        ECBaseCollector m_Log = new ECBaseCollector();

        public void Dispose()
        {
            m_Server.Dispose();
        }

        /// <summary>
        /// Plain TCP to the server's TCP port; the host name carries the port after a colon.
        /// </summary>
        MCTCPInterface Tcp()
        {
            var Interface = new MCTCPInterface(m_Log, MCTCPInterface.SSTInterfaceType.TCP);
            Interface.HostName = "127.0.0.1:" + m_Server.TcpPort;
            Assert.True(Interface.Connect());
            return Interface;
        }

        /// <summary>
        /// Uses the constructor with serial settings, but still reaches the server through its RTU
        /// port on loopback and addresses the given Modbus ID.
        /// </summary>
        MCTCPInterface Rtu(int ModbusID)
        {
            var Interface = new MCTCPInterface(m_Log, 115200, StopBits.One, Parity.Even);
            Interface.HostName = "127.0.0.1:" + m_Server.RtuPort;
            Interface.COMPort = "COM1";
            Interface.ModbusID = ModbusID;
            Assert.True(Interface.Connect());
            return Interface;
        }

        /// <summary>
        /// Result is CallSensor's outcome, and the text comes from the answer object whether or not
        /// the call succeeded.
        /// </summary>
        static string SoftwareVersion(MCTCPInterface Interface, out bool Result)
        {
            var Answer = new MCModbusServiceMessageMeterAnswerSoftwareVersion(new ECBaseCollector());
            Result = Interface.CallSensor(new MCModbusServiceMessageMeterGetSoftwareVersion(new ECBaseCollector()), Answer, 5000, 5000);
            return Answer.GetVersion();
        }

        [Fact]
        public void ReadsRegisters()
        {
            var Request = new MCModbusMessageReadRegister(m_Log) { RegisterStartAdress = 40966, RegisterCount = 2 };
            var Answer = new MCModbusMessageReadRegisterAnswer(m_Log);
            Assert.True(Tcp().CallSensor(Request, Answer, 5000, 5000));
            // The scaled value must lie between 230 and 232, so the raw DoubleRegister must lie
            // between 230000 and 232000.
            Assert.InRange(Answer.DoubleRegister * 0.001, 230.0, 232.0);
        }

        [Fact]
        public void ASendOnlyRequestIsNotAnswered()
        {
            MCTCPInterface Interface = Tcp();
            // A null answer makes the call send-only. The version read that follows must still get
            // its own reply, showing that no stray answer is left on the connection.
            Assert.True(Interface.CallSensor(new MCModbusServiceMessageMeterSwitchApplicationType(m_Log), null, 5000, 5000));
            bool Result;
            Assert.Equal("V2.00.001", SoftwareVersion(Interface, out Result));
        }

        [Fact]
        public void NothingListeningFailsWithoutException()
        {
            // Binding to port 0 and stopping again yields a port on which nothing listens.
            var Free = new TcpListener(IPAddress.Loopback, 0);
            Free.Start();
            int Port = ((IPEndPoint)Free.LocalEndpoint).Port;
            Free.Stop();
            var Interface = new MCTCPInterface(m_Log, MCTCPInterface.SSTInterfaceType.TCP);
            Interface.HostName = "127.0.0.1:" + Port;
            Assert.False(Interface.Connect());
            bool Result;
            // Calling after a failed Connect must return false and log a warning rather than
            // throw.
            SoftwareVersion(Interface, out Result);
            Assert.False(Result);
            Assert.True(m_Log.HasWarnings);
        }

        [Fact]
        public void NoAnswerTimesOutAndTheNextCallWorks()
        {
            MCTCPInterface Interface = Rtu(1);
            var Request = new MCModbusServiceMessageSensorGetID(m_Log) { SerialNumber = 1234 };
            DateTime Start = DateTime.Now;
            // No answer comes, so the call must give up after the 500 ms passed last. The elapsed
            // time must therefore be at least 450 ms and at most 3 s.
            Assert.False(Interface.CallSensor(Request, new MCModbusServiceMessageSensorAnswerID(m_Log), 5000, 500));
            Assert.InRange((DateTime.Now - Start).TotalMilliseconds, 450, 3000);
            // After the timeout, a reconnect must succeed and a normal call must work again.
            Assert.True(Interface.Connect());
            bool Result;
            SoftwareVersion(Interface, out Result);
            Assert.True(Result);
        }

        [Fact]
        public void AnExceptionReplyOrAnotherSubCommandIsRefused()
        {
            MCTCPInterface Interface = Tcp();
            var ToMissingSensor = new MCModbusServiceMessageSensorGetSoftwareVersion(m_Log) { SensorID = 9 };
            // Sensor 9 gets a Modbus exception reply, which must be logged as the first warning.
            Assert.False(Interface.CallSensor(ToMissingSensor, new MCModbusServiceMessageSensorAnswerSoftwareVersion(m_Log), 5000, 2000));
            Assert.Contains("exception", m_Log.WarningEntries[0].Entry);

            // The request asks for the serial number, but the answer object expects the software
            // version, so the call must fail on the sub-command. Reading index 1 relies on the
            // first call having added exactly one warning.
            Assert.False(Interface.CallSensor(new MCModbusServiceMessageMeterGetSerialNumber(m_Log), new MCModbusServiceMessageMeterAnswerSoftwareVersion(m_Log), 5000, 2000));
            Assert.Contains("sub-command", m_Log.WarningEntries[1].Entry);
        }

        [Fact]
        public void AnAnswerWithAWrongCRCIsRefused()
        {
            var Listener = new TcpListener(IPAddress.Loopback, 0);
            Listener.Start();
            // Accepts one client, reads the request and sends a fixed reply whose CRC does not
            // match. It then waits half a second so the reply is read before the connection
            // closes.
            new Thread(() =>
            {
                using (TcpClient Client = Listener.AcceptTcpClient())
                {
                    var Request = new byte[14];
                    Client.GetStream().Read(Request, 0, Request.Length);
                    byte[] Answer = { 1, 0x48, 0x35, 8, 0, 2, 1, 5, 0, 0, 0, 0, 0x12, 0x34 };
                    Client.GetStream().Write(Answer, 0, Answer.Length);
                    Thread.Sleep(500);
                }
            }) { IsBackground = true }.Start();
            // Uses the serial-settings constructor as Rtu does, but on the listener's port and
            // without a COM port.
            var Interface = new MCTCPInterface(m_Log, 115200, StopBits.One, Parity.Even);
            Interface.HostName = "127.0.0.1:" + ((IPEndPoint)Listener.LocalEndpoint).Port;
            Interface.ModbusID = 1;
            Assert.True(Interface.Connect());
            bool Result;
            SoftwareVersion(Interface, out Result);
            Assert.False(Result);
            Assert.Contains("CRC", m_Log.WarningEntries[0].Entry);
            Listener.Stop();
        }

        [Fact]
        public void CRCMatchesTheKnownVectors()
        {
            // The ASCII digits 1 to 9 are the usual CRC check string. The other two inputs are
            // request frames, and each CRC is compared as one 16-bit value.
            Assert.Equal(0x4B37, MCTCPInterface.CRC16(System.Text.Encoding.ASCII.GetBytes("123456789"), 0, 9));
            Assert.Equal(0x0A84, MCTCPInterface.CRC16(new byte[] { 1, 3, 0, 0, 0, 1 }, 0, 6));
            Assert.Equal(0x0A06, MCTCPInterface.CRC16(new byte[] { 1, 3, 0xA0, 6, 0, 2 }, 0, 6));
        }
    }
}
