using System.Collections;
using System.Reflection;
using System.Runtime.InteropServices;

namespace VSLangProj
{
    /// <summary>
    /// Add takes a file path to an assembly and returns the new reference.
    /// </summary>
    [TypeIdentifier]
    public partial interface References : IEnumerable
    {
    }
}
