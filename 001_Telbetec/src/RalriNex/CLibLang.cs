///////////////////////////////////////////////////////////////////////////////
//  Purpose   Library for GRPC tools
//  File      CLibLang.cs
//
///////////////////////////////////////////////////////////////////////////////
namespace Telbetec.RalriNex
{
 //----------------------------------------------------------------------------
 internal static class CLibLang
 {
  /// <summary>
  /// Uses the error code's own value as the text ID.
  /// </summary>
  public static eGRetVal GetText(eGRetVal f_ErrVal,out string f_Text)
  {
   eGRetVal RetVal=CLanguage.GetTextByID((uint)f_ErrVal,out f_Text);
   if(RetVal!=eGRetVal.AllOk)
   {
    // With no text in the language file, the enum name is split into words, e.g.
    // NotSupportedEcrType gives "Not Supported Ecr Type", and that step's AllOk replaces the
    // lookup error.
    f_Text=f_ErrVal.ToString();
    RetVal=CLanguage.GetTextFromEnum(ref f_Text,RetVal);
   }
   return(RetVal);
  }//GetText
 }//CLibLang
}
