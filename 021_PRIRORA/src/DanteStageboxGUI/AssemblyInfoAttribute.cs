using System;
// ReSharper disable once CheckNamespace

namespace DanteStageboxGUI
{
    /// <summary>
    /// Carries a string argument that is discarded; the attribute holds no state.
    /// </summary>
    class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
