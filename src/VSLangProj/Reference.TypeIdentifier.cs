using System.Runtime.InteropServices;

namespace VSLangProj
{
    /// <summary>
    /// A project reference; its Name is matched by prefix.
    /// </summary>
    [TypeIdentifier]
    public partial interface Reference
    {
    }
}
