using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("X3 Editor 2")]
[assembly: AssemblyDescription("Editor of X2/X3 game data files")]
[assembly: AssemblyProduct("X3 Editor 2")]
[assembly: AssemblyVersion("2.0.0.0")]
[assembly: AssemblyFileVersion("2.0.0.0")]
[assembly: ComVisible(false)]
[assembly: InternalsVisibleTo("X3Editor2.Tests")]
