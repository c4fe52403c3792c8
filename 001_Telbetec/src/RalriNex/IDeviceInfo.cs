/*
 * Read-only description of a device: family, protocol, type, country and display strings, firmware
 * and protocol versions as IVersionInfo, and a fiscal flag, on top of ICapabilities. GetDeviceInfo
 * returns an eGRetVal and passes its text out.
 */
using Telbetec.Utils;


namespace Telbetec.RalriNex
{
    interface IDeviceInfo : ICapabilities
    {
        string FamilyType { get; }
        eProtocolUID ProtocolType { get; }
        string EcrType { get; }
        string Country { get; }
        string TypeName { get; }
        string ShortInfoString { get; }
        eGRetVal GetDeviceInfo(string infoHeader, bool addUnknown, out string infoData);

        IVersionInfo FirmwareVersion { get; }
        IVersionInfo ProtocolVersion { get; }

        bool IsFiscal { get; }
        string GetVersionLoadStr();
    }
}
