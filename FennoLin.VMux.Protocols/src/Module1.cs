using System.Reflection;
using System.Runtime.InteropServices;

[assembly: AssemblyTrademark("")]
[assembly: Guid("8fb162ab-dcd7-4623-9609-bb8f42df7330")]
[assembly: AssemblyCompany("FennoLin GmbH")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyDescription("The vmux protocols assembly.")]
[assembly: AssemblyFileVersion("1.0.5.51")]
[assembly: AssemblyProduct("BribeVan.Middleware.VMux")]
[assembly: AssemblyTitle("FennoLin.VMux.Protocols")]
[assembly: AssemblyVersion("1.0.5.51")]
