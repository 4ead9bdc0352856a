using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// Allgemeine Informationen über eine Assembly werden über die folgenden
// Attribute gesteuert. Ändern Sie diese Attributwerte, um die Informationen zu ändern,
// die einer Assembly zugeordnet sind.
[assembly: AssemblyCulture("")]

[assembly: AssemblyCompany("Contoso Devices")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCopyright("Copyright © 2015")]
[assembly: AssemblyDefaultAlias("FennoLin.VMux.Protocols.dll")]
[assembly: AssemblyDelaySign(false)]
[assembly: AssemblyDescription("")]
[assembly: AssemblyFileVersion("1.0.5.51")]
[assembly: AssemblyInformationalVersion("1.0.5.51")]
[assembly: AssemblyKeyFile("")]
[assembly: AssemblyKeyName("")]
[assembly: AssemblyProduct("FennoLin.VMux.Protocols")]
[assembly: AssemblyTitle("FennoLin.VMux.Protocols.dll")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyVersion("1.0.5.51")]

// Wenn das COM-Attribute von SetValue ist, legen Sie "ComVisible" auf "true" fest, um mit 
// dieser Assembly COM verfügbar zu machen.
[assembly: ComVisible(false)]

// Die GUID, die mit der ID bei einer Typbibliothek verwendet wird, wenn diese Assembly 
// für COM verfügbar gemacht wird.
[assembly: Guid("358c8b36-c3e5-4e96-a9bf-9db3ab70a380")]
