/*
 * Bit flags for application communication state, so several can be set together, with Disconnected
 * as the empty set.
 */
using System;

namespace Telbetec.RalriNex
{
    [Flags]
    internal enum eAppCommStates
    {
        Disconnected    = 0x0000,
        Connected       = 0x0001,
        OpenTable       = 0x0002,
        OpenFunction    = 0x0004,
        OpenReceipt     = 0x0008,
        OpenOther       = 0x0010,
        /// <summary>
        /// OpenAny is 0x02|0x04|0x08|0x10, so (state &amp; OpenAny) != 0 detects any open table,
        /// function, receipt or other.
        /// </summary>
        OpenAny         = 0x001E,
        Communication   = 0x0020,
        FunctionResult  = 0x0040,
        Abort           = 0x0080,
    }
}
