/*
 * Declares an internal attribute whose constructor takes one string and does not store it.
 */
using System;
using System.Windows;

namespace GUIFramework.Assigner
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str) { }
    }
}
