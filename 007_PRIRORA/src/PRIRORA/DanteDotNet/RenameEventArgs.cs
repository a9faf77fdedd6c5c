/*
 * Carries an old and a new name as event data, stored exactly as passed, including null values.
 */
using System;

namespace PRIRORA.DanteDotNet
{
    public class RenameEventArgs : EventArgs
    {
        readonly string oldName;
        readonly string newName;

        public RenameEventArgs(string oldName, string newName)
        {
            this.oldName = oldName;
            this.newName = newName;
        }

        public string OldName { get { return this.oldName; } }
        public string NewName { get { return this.newName; } }
    }
}
