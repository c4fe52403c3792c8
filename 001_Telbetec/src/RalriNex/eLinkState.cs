/*
 * Link-layer state types: a one-member info selector, and bit flags for link communication in
 * which Disconnected is the empty set and flags combine, so Connected|WaitForResponse is 0x0009.
 */
using System;


namespace Telbetec.RalriNex
{
    enum eLinkStateInfoTypes
    {
        IsConnected,
    }
    
    [Flags]
    enum eLinkCommStates
    {
        Disconnected        = 0x0000,
        Connected           = 0x0001,
        AwaitsRequest       = 0x0002,
        ResponseToSend      = 0x0004,
        WaitForResponse     = 0x0008,
        LinkPacketComplete  = 0x0010,
        ConnectionLost      = 0x0040,
        Abort               = 0x0080,
    }
}
