using System;

namespace TalbeVik
{
    /// <summary>
    /// Lets a wrapped value be passed as Object and later read back as its own type, without
    /// knowing the generic argument.
    /// </summary>
    internal interface XmlFileList
    {
        // TypeCast the type Object into type T
        T ProcessTextFile<T>();

        // Access the type of the Object
        Type BatchBuildPackage();

        // Dump String
        string ChangeOptions();
    }
}
