using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// General Information about an assembly is controlled through the following 
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.

[assembly: AssemblyDescription ("")]
[assembly: AssemblyConfiguration ("")]
[assembly: AssemblyCompany ("")]
[assembly: AssemblyProduct ("")]
[assembly: AssemblyCopyright ("")]
[assembly: AssemblyTrademark ("")]
[assembly: AssemblyCulture ("")]

[assembly: AssemblyDefaultAlias ("Evsafen.dll")]
[assembly: AssemblyVersion ("1.13.0.1919")]
[assembly: AssemblyInformationalVersion ("1.13.19.4")]
[assembly: CLSCompliant (true)]
[assembly: ComVisible (true)]
[assembly: BestFitMapping (true)]
[assembly: InternalsVisibleTo ("Tests")]
