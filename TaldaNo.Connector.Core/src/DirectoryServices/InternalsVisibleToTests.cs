using System.Runtime.CompilerServices;

// The directory library's rights, schema tables and error mapping are internal; the tests reach
// them directly.
[assembly: InternalsVisibleTo("Security.Tests")]
