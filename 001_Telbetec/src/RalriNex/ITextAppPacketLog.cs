/*
 * Text log hooks for link traffic: received and sent packet bytes (sent with a start offset),
 * error codes and notes, with a pluggable ITextBinConvert and a config query.
 */
namespace Telbetec.RalriNex
{
    interface ITextAppPacketLog
    {
        void ReadedLinkPacket(byte[] f_Data, int f_DataLength);
        void SentLinkPacket(byte[] f_Data, int f_DataStart, int f_DataLength);
        void ErrorState(eGRetVal f_GlobalErrorType);
        void AdditionalInfo(string f_AddDeription);
        void SetDataConvertor(ITextBinConvert f_DataConvertor);
        string GetCurrentConfig();
    }
}
