using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("X3Editor2.Tests")]
