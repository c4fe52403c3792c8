/*
 * Connects to a register over a named serial port and exchanges packets with it.
 * SendApplicationReqestPacket writes the caller's bytes unchanged, and GetApplicationPacketData
 * reads single bytes until an LF byte, returning them with the LF included. The port name must be
 * set through SetConfigValue("port") before Connect, and it cannot change while a port is open.
 * Both exchange methods give NotConnected until Connect has opened the port. The Abort flag from
 * CLinkProtocol stops a send before it writes and stops a read within one read slice.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;

namespace Telbetec.RalriNex
{
    /// <summary>
    /// Link to a Euro50 register over its USB serial port ("port" = COMn). A packet is the
    /// application packet's bytes, ended by LF; the reply is read up to and including its LF.
    /// </summary>
    internal sealed class CE50USBLinkProtocol : CLinkProtocol
    {
        private const byte c_EndOfPacket = 0x0A;
        /// <summary>
        /// Longest wait of one read, so that Abort ends a wait quickly.
        /// </summary>
        private const int c_ReadSliceMs = 100;

        private string m_PortName;
        private SerialPort m_Port;

        public override eGRetVal Connect()
        {
            ErrorMessage = null;
            if (m_Port != null)
                return eGRetVal.AlreadyConnected;
            if (string.IsNullOrEmpty(m_PortName))
                return LinkError(eGRetVal.PortOpeningError, "port");
            try
            {
                m_Port = new SerialPort(m_PortName);
                m_Port.Open();
            }
            catch (Exception cX)
            {
                // Clearing the port after a failed open leaves the link disconnected, so a later
                // Connect tries again instead of giving AlreadyConnected.
                m_Port = null;
                return LinkError(eGRetVal.PortOpeningError, m_PortName + ": " + cX.Message);
            }
            // Only the Abort bit of the old state survives, so an abort raised before Connect
            // still stops the next exchange.
            m_LinkState = (m_LinkState & eLinkCommStates.Abort) | eLinkCommStates.Connected;
            return eGRetVal.AllOk;
        }

        public override eGRetVal Disconnect()
        {
            // Connected is cleared but Abort is kept; only RemoveAbortFlag clears it.
            m_LinkState &= eLinkCommStates.Abort;
            if (m_Port == null)
                return eGRetVal.AllOk;
            try
            {
                m_Port.Close();
            }
            catch (Exception cX)
            {
                return LinkError(eGRetVal.ConnectionLost, cX.Message);
            }
            finally
            {
                // The port is dropped even when Close throws, so Connect can open a new one
                // afterwards.
                m_Port = null;
            }
            return eGRetVal.AllOk;
        }

        public override eGRetVal SendApplicationReqestPacket(int f_PacketType, byte[] f_Data)
        {
            ErrorMessage = null;
            if (m_Port == null)
                return LinkError(eGRetVal.NotConnected, m_PortName);
            if ((m_LinkState & eLinkCommStates.Abort) == eLinkCommStates.Abort)
                return LinkError(eGRetVal.CommunicationAborted, null);
            // Empty data returns without LinkError, so ErrorMessage stays null and nothing is
            // logged.
            if (f_Data == null || f_Data.Length == 0)
                return eGRetVal.InvalidInputNothingToSend;
            try
            {
                m_Port.Write(f_Data, 0, f_Data.Length);
            }
            catch (Exception cX)
            {
                return LinkError(eGRetVal.ConnectionLost, cX.Message);
            }
            if (m_PacketLog != null)
                m_PacketLog.SentLinkPacket(f_Data, 0, f_Data.Length);
            return eGRetVal.AllOk;
        }

        public override eGRetVal GetApplicationPacketData(ref int f_PacketType, out int f_DataCount, out byte[] f_Data, int f_TimeOut)
        {
            f_DataCount = 0;
            f_Data = null;
            ErrorMessage = null;
            if (m_Port == null)
                return LinkError(eGRetVal.NotConnected, m_PortName);

            List<byte> l_Packet = new List<byte>(256);
            // The whole reply, not each byte, must arrive within f_TimeOut ms of this point.
            DateTime l_End = DateTime.Now.AddMilliseconds(f_TimeOut);
            try
            {
                while (true)
                {
                    if ((m_LinkState & eLinkCommStates.Abort) == eLinkCommStates.Abort)
                        return LinkError(eGRetVal.CommunicationAborted, null);
                    // For example, with f_TimeOut 250 and no data, the reads wait about 100, 100
                    // and 50 ms, and then TimeOut is returned.
                    int l_Left = (int)(l_End - DateTime.Now).TotalMilliseconds;
                    if (l_Left <= 0)
                        return LinkError(eGRetVal.TimeOut, m_PortName + ": " + f_TimeOut + " ms");
                    // Capping each wait at c_ReadSliceMs means the Abort flag is checked at least
                    // every 100 ms.
                    m_Port.ReadTimeout = Math.Min(l_Left, c_ReadSliceMs);
                    int l_Byte;
                    try
                    {
                        l_Byte = m_Port.ReadByte();
                    }
                    catch (TimeoutException)
                    {
                        // An empty slice only loops back to check Abort and the deadline; bytes
                        // already read are kept.
                        continue;
                    }
                    // ReadByte gives -1 at the end of the stream; the exception goes to the outer
                    // catch, which reports ConnectionLost.
                    if (l_Byte < 0)
                        throw new EndOfStreamException();
                    l_Packet.Add((byte)l_Byte);
                    if (l_Byte == c_EndOfPacket)
                        break;
                }
            }
            catch (Exception cX)
            {
                // Any failure here, such as a port closed during the read, drops the partial
                // packet and leaves f_Data null.
                return LinkError(eGRetVal.ConnectionLost, cX.Message);
            }
            f_Data = l_Packet.ToArray();
            f_DataCount = f_Data.Length;
            // Packets on this link carry no type, so the type is always reported as 0.
            f_PacketType = 0;
            if (m_PacketLog != null)
                m_PacketLog.ReadedLinkPacket(f_Data, f_DataCount);
            return eGRetVal.AllOk;
        }

        public override eGRetVal GetConfigValue(string f_Name, out string f_Value)
        {
            if (f_Name == "port")
            {
                f_Value = m_PortName;
                return eGRetVal.AllOk;
            }
            return base.GetConfigValue(f_Name, out f_Value);
        }

        public override eGRetVal SetConfigValue(string f_Name, string f_Value)
        {
            if (f_Name != "port")
                return base.SetConfigValue(f_Name, f_Value);
            if (m_Port != null)
                return eGRetVal.CanNotApplyCommand_DisconnectFirst;
            if (string.IsNullOrEmpty(f_Value))
                return eGRetVal.InvalidInputZeroData;
            m_PortName = f_Value;
            return eGRetVal.AllOk;
        }
    }
}
