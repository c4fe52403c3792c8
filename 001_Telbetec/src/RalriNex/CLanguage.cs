///////////////////////////////////////////////////////////////////////////////
//  Purpose   Tools
//  File      CLanguage.cs
//
///////////////////////////////////////////////////////////////////////////////
namespace Telbetec.RalriNex
{
 using System;
 using System.IO;
 using System.Text;
 using Telbetec.Utils;
 using System.Collections.Generic;
 using System.Reflection;

 //----------------------------------------------------------------------------
 internal static class CLanguage
 {
  /// <summary>
  /// Cache mapping text IDs to texts, filled from the language file on the first lookup; null means
  /// not loaded yet.
  /// </summary>
  static Dictionary<uint,string> m_StingList;

  //....................................................................
  public static eGRetVal GetTextByID(uint f_TextID,out string f_Text)
  {
   f_Text=null;
   if(m_StingList==null)
   {
    // LoadTexts assigns the dictionary before opening the file, so after a failed load later calls
    // skip loading and find no texts.
    eGRetVal RetVal=LoadTexts();
    if(RetVal!=eGRetVal.AllOk)
     return(RetVal);
   }
   try
   {
    // A missing ID throws KeyNotFoundException, which is reported as DescriptionTextNotFound.
    f_Text=m_StingList[f_TextID];
   }
   catch
   {
    return(eGRetVal.DescriptionTextNotFound);
   }
   return(eGRetVal.AllOk);
  }//GetTextByID

  //....................................................................
  public static eGRetVal GetText(eInternalTexts f_TextName,out string f_Text)
  {
   // Internal texts use IDs with the top bit set, e.g. enum value 5 looks up 0x80000005
   // (2147483653).
   return(GetTextByID(((uint)f_TextName)+0x80000000,out f_Text));
  }//GetText

  //....................................................................
  static string GetLanguageFileName()
  {
   //..................................................................
   string LangFile=Assembly.GetExecutingAssembly().Location;
   // Swaps a .exe or .dll ending for .lang, e.g. "tool.dll" gives "tool.lang"; any other ending
   // just gets ".lang" appended.
   if(LangFile.EndsWith(".exe") || LangFile.EndsWith(".dll"))
    LangFile=LangFile.Substring(0,LangFile.Length-4);
   LangFile+=".lang";
   return(LangFile);
  }//GetLanguageFileName

  //....................................................................
  static eGRetVal LoadTexts()
  {
   m_StingList=new Dictionary<uint,string>(901);
   CDataFile F=new CDataFile();
   eGRetVal  RetVal=F.OpenFile(GetLanguageFileName());
   if(RetVal!=eGRetVal.AllOk)
    return(RetVal);

   string Line;
   while(F.ReadLine(out Line))
   {
    // Entries are lines of the form ID=text that start with a digit; only the first '=' splits, so
    // the text may contain more '=' signs.
    if(Line.Length>0 && Line[0]>='0' && Line[0]<='9')
    {
     int IndexOfEqual=Line.IndexOf('=');
     if(IndexOfEqual<0)
      continue;
     // An entry with empty text after '=' is skipped.
     if(IndexOfEqual+1>=Line.Length)
      continue;
     string Left=Line.Substring(0,IndexOfEqual);
     string Right=Line.Substring(IndexOfEqual+1);
     try
     {
      // Unparsable IDs such as "12a" and duplicate IDs throw and are ignored, so the first entry
      // for an ID wins.
      m_StingList.Add(uint.Parse(Left),Right);
     }
     catch
     {
     }
    }
   }
   // The result of Close is what the caller gets.
   RetVal=F.Close();
   F.Dispose();
   return(RetVal);
  }//LoadTexts

  //....................................................................
  public static eGRetVal GetTextFromEnum(ref string f_Text,eGRetVal f_PrevError)
  {
   // Turns an enum name into words; a first character outside the 'A'..'z' range empties the text
   // and passes the earlier error on.
   if(f_Text[0]<'A' || f_Text[0]>'z')
   {
    f_Text="";
    return(f_PrevError);
   }
   StringBuilder Text=new StringBuilder(f_Text.Length*2);
   Text.Append(f_Text);

   bool LastTwoWereUpperCase=false;
   bool LastWasUpperCase=false;

   //.....................................................................
   for(int I=0;I<Text.Length;I++)
   {
    char C=Text[I];

    //..................................................................
    if(C=='_')
    {
     Text[I]=' ';
     LastWasUpperCase=false;
    }
    //..................................................................
    else if(C>='A' && C<='Z')
    {
     // A capital after a non-capital starts a new word, e.g. "NotSupported" gives "Not Supported".
     if(I>0 && !LastWasUpperCase)
     {
      Text.Insert(I,' ');
      I++;
     }
     LastTwoWereUpperCase=LastWasUpperCase;
     LastWasUpperCase=true;
    }//if(C>='A' && C<='Z')
    //..................................................................
    else
    {
     // Reached after a run of two or more capitals ends.
     if(LastTwoWereUpperCase)
     {
      // Before a lowercase letter the last capital starts the word: "XMLReport" gives "XML Report".
      Text.Insert(C>='a' && C<='z' ? I-1 : I,' ');
      I++;
      LastTwoWereUpperCase=false;
     }
     LastWasUpperCase=false;
    }
    //..................................................................
   }//for

   // An underscore before a capital yields two spaces, e.g. "Not_Found" becomes "Not  Found",
   // collapsed here to "Not Found".
   f_Text=Text.ToString().Replace("  "," ");
   return(eGRetVal.AllOk);
  }//GetTextFromEnum
 }//CLanguage
}
