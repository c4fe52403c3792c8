/*
 * Builds a CComApp, hands it the command-line arguments and returns its result as the process exit
 * code.
 */
using Telbetec.Utils;
using Telbetec.RalriNex;

namespace Telbetec.EvsafenApp
{
 internal static class Program
 {
  //------------------------------------------------------------------------
  static int Main(string[] args)
  {
   CComApp A = new CComApp();
   return(A.Execute(args));
  }
 }//Program
}
