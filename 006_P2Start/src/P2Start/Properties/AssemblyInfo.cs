using System.Runtime.CompilerServices;

// Testy (tests/P2Start) sprawdzają reguły Program/UpdateA1 bezpośrednio.
[assembly: InternalsVisibleTo("Security.Tests")]
