/*
 * Abstract base whose explicitly implemented LocalHostName throws a message-less Exception
 * whenever it is read.
 */
using PRIRORA.SolraLor;
using System;

namespace SolraLor
{
    internal abstract class FileManagerConditionInfo : IProvidesLocalHostName
    {
        protected FileManagerConditionInfo()
        {
        }

        string IProvidesLocalHostName.LocalHostName
        {
            get { throw new Exception(); }
        }
    }
}
