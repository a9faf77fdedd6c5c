/*
 * FileList adds no members of its own and passes each of its three constructors' arguments
 * straight to FileOpException.
 */
using System;

namespace TalbeVik
{
    class FileList : PRIRORA.TalbeVik.FileSystem.FileOpException
    {
        public FileList() : base() { }

        public FileList(String captionList) : base(captionList) { }

        public FileList(String captionList, Exception firstQuery)
            : base(captionList, firstQuery) { }

    }
}
