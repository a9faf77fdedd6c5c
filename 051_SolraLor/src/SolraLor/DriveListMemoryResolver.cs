/*
 * Abstract base whose explicit LocalHostName getter throws a plain Exception on every read.
 */
using System;
using PRIRORA.SolraLor;

namespace SolraLor
{
    internal abstract class DriveListMemoryResolver : IProvidesLocalHostName
    {
        string IProvidesLocalHostName.LocalHostName
        {
            get { throw new System.Exception(); }
        }
    }
}
