using System;

namespace Telbetec.RalriNex
{
    /// <summary>
    /// Base class for the link between the application protocol and the device: it carries whole
    /// application packets and keeps the link settings and the packet log ("link_log").
    /// </summary>
    internal abstract class CLinkProtocol : IDisposable
    {
        protected eLinkCommStates m_LinkState = eLinkCommStates.Disconnected;
        protected ITextAppPacketLog m_PacketLog;

        /// <summary>
        /// What the last failed operation reported, or null.
        /// </summary>
        public string ErrorMessage { get; protected set; }

        public abstract eGRetVal Connect();
        public abstract eGRetVal Disconnect();
        public abstract eGRetVal SendApplicationReqestPacket(int f_PacketType, byte[] f_Data);
        /// <summary>
        /// Waits up to f_TimeOut ms for the reply packet; TimeOut when none came.
        /// </summary>
        public abstract eGRetVal GetApplicationPacketData(ref int f_PacketType, out int f_DataCount, out byte[] f_Data, int f_TimeOut);

        /// <summary>
        /// Ends a waiting exchange with CommunicationAborted; the flag stays until RemoveAbortFlag.
        /// </summary>
        public virtual void Abort()
        {
            m_LinkState |= eLinkCommStates.Abort;
        }

        public virtual void RemoveAbortFlag()
        {
            m_LinkState &= ~eLinkCommStates.Abort;
        }

        /// <summary>
        /// IsConnected: AllOk while the link is not connected (a connection may be made),
        /// AlreadyConnected otherwise.
        /// </summary>
        public virtual eGRetVal GetLinkInfo(eLinkStateInfoTypes f_InfoType)
        {
            switch (f_InfoType)
            {
                case eLinkStateInfoTypes.IsConnected:
                    if ((m_LinkState & eLinkCommStates.Connected) == eLinkCommStates.Connected)
                        return eGRetVal.AlreadyConnected;
                    return eGRetVal.AllOk;
                default:
                    return eGRetVal.UnknownVariable;
            }
        }

        public virtual eGRetVal GetConfigValue(string f_Name, out string f_Value)
        {
            switch (f_Name)
            {
                case "link_log":
                    f_Value = (m_PacketLog != null) ? m_PacketLog.GetCurrentConfig() : "";
                    return eGRetVal.AllOk;
                default:
                    f_Value = null;
                    return eGRetVal.UnknownVariable;
            }
        }

        public virtual eGRetVal SetConfigValue(string f_Name, string f_Value)
        {
            switch (f_Name)
            {
                case "link_log":
                    m_PacketLog = CGeneralLog.GenerateLogClass(f_Value, out eGRetVal l_RetVal);
                    return l_RetVal;
                default:
                    return eGRetVal.UnknownVariable;
            }
        }

        /// <summary>
        /// The converter the packet log uses to show packets as text.
        /// </summary>
        public void SetDataConvertor(ITextBinConvert f_DataConvertor)
        {
            if (m_PacketLog != null)
                m_PacketLog.SetDataConvertor(f_DataConvertor);
        }

        /// <summary>
        /// Keeps the message of a failure, tells the packet log and returns the code.
        /// </summary>
        protected eGRetVal LinkError(eGRetVal f_Error, string f_Message)
        {
            ErrorMessage = f_Message;
            if (m_PacketLog != null)
            {
                m_PacketLog.ErrorState(f_Error);
                if (f_Message != null)
                    m_PacketLog.AdditionalInfo(f_Message);
            }
            return f_Error;
        }

        public virtual void Dispose()
        {
            Disconnect();
        }
    }
}
