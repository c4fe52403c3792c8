///////////////////////////////////////////////////////////////////////////////
//  Purpose     ECR Manager
//  File        CCashRegister.cs
//
///////////////////////////////////////////////////////////////////////////////

namespace Telbetec.RalriNex
{
 using System;

 //----------------------------------------------------------------------------
 internal class CCashRegister:IDisposable
 {
  /// <summary>
  /// Protocol object made by GenerateAppProtocol; it stays null until a supported ID succeeds, and
  /// each config method returns EcrNotInitialised while it is null.
  /// </summary>
  CAppProtocol       m_AppProtocol;
  string             m_Country;
  //...........................................................................

  public void SetCountry(string f_CountryCode)
  {
   // Stored upper-cased and read only when GenerateAppProtocol builds a protocol, so it must be
   // set before that call to reach the protocol.
   m_Country=f_CountryCode.ToUpper();
  }

  public eGRetVal GenerateAppProtocol(eProtocolUID f_AppProtocolID,string f_IdentName,out CAppProtocol f_AppProtocol)
  {
   // Cleared first so that an unsupported ID or a failed construction leaves no earlier protocol
   // in use.
   m_AppProtocol=null;
   eGRetVal RetVal=eGRetVal.NotSupportedEcrType;
   try
   {
    // Only Euro50 is handled; any other ID keeps NotSupportedEcrType and a null protocol.
    switch(f_AppProtocolID)
    {
     case eProtocolUID.Euro50:  m_AppProtocol=new CE50AppProtocol(m_Country,f_IdentName);RetVal=eGRetVal.AllOk;break;
    }
   }
   catch
   {
    // An exception from the protocol constructor is reported as NotSupportedEcrType instead of
    // propagating.
    m_AppProtocol=null;
    RetVal=eGRetVal.NotSupportedEcrType;
   }
   // The caller receives the same instance that the config methods below forward to.
   f_AppProtocol=m_AppProtocol;
   return(RetVal);
  }

  public eGRetVal GetConfigValue(string f_Name,out string f_Value)
  {
   // The value stays null when no protocol exists; otherwise the protocol decides both the value
   // and the result code.
   f_Value=null;
   if(m_AppProtocol==null)
    return(eGRetVal.EcrNotInitialised);
   return(m_AppProtocol.GetConfigValue(f_Name,out f_Value));
  }

  public eGRetVal ResetConfigValues()
  {
   if(m_AppProtocol==null)
    return(eGRetVal.EcrNotInitialised);
   return(m_AppProtocol.ResetConfigValues());
  }

  public eGRetVal SetConfigValue(string f_Name,string f_Value)
  {
   if(m_AppProtocol==null)
    return(eGRetVal.EcrNotInitialised);
   return(m_AppProtocol.SetConfigValue(f_Name,f_Value));
  }

  public void Dispose()
  {
   // Only the references are dropped; no method of the protocol object is called.
   m_AppProtocol=null;
   m_Country=null;
  }
 }//CCashRegister
}
