/*
 * Attribute, usable on any target, that carries a single DisplayAs value fixed at construction and
 * exposed read-only.
 */
using System;
using PRIRORA.NetworkTypes;

namespace SolraLor.GenericControl
{
    [AttributeUsage(AttributeTargets.All)]
    public class ViewHelperRegistryTree : Attribute
    {
        private readonly DisplayAs m_displayAs;

        public ViewHelperRegistryTree(DisplayAs urlList)
        {
            m_displayAs = urlList;
        }

        public DisplayAs DisplayAs
        {
            get { return m_displayAs; }
        }
    }
}
