using System;
[assembly: NetworkClientManager.AssemblyInfo("NetworkClientManager")]

namespace NetworkClientManager
{
    /// <summary>
    /// A marker attribute with no behaviour; the constructor argument is not stored.
    /// </summary>
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(String str)
        {
            // do nothing - we just needed to get the .cs into an assembly that has the
            // input as assembly level information.
        }

    }
}
