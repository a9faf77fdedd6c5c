namespace PRIRORA.TalbeVik.FileSystem
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using PRIRORA.CmdInterp;
    using PRIRORA.NetworkTypes;
    using PRIRORA.TalbeVik.Platform.FileSystem;

    /// <summary>
    /// Contains the file system commands for diagnostic CmdInterp 
    /// </summary>
    public class FileSystemDiags
    {
        /// <summary>
        /// Backing store for currently browsed directory.
        /// </summary>
        protected LimitDirInfo m_browsePath;

        /// <summary>
        /// Initializes a new instance of the FileSystemDiags class.
        /// </summary>
        /// <param name="initDir">Initial directory path</param>
		/// <param name="levelName">context name for command interpreter</param>
		/// <param name="levelDescription">context description for help</param>
		public FileSystemDiags(string initDir, string levelName, string levelDescription)
        {
            // limit the file browser to the root path
            m_browsePath = new LimitDirInfo(initDir, new DirectoryInfo(initDir).Root.Name);
            
            // build our commands
            this.AddCommands(levelName, levelDescription);
        }

        /// <summary>
        /// Builds the command list and registers against the _CommandInterpreter_ if required.
        /// </summary>
		/// <param name="levelName">The level name.</param>
		/// <param name="levelDescription">The level description.</param>
		protected void AddCommands(string levelName, string levelDescription)
        {
            CmdLevel level = PRIRORA.UtilsLib.Singleton<Interp>.Instance.FindOrAddLevel(levelName, levelDescription);

            level.AddCmd(new Cmd("CD", "<path> Change current save/load directory.", this.ChangeDirCmd));
            level.AddCmd(new Cmd("LS", "List projects in current save/load directory.", this.ListDirCmd));
            level.AddCmd(new Cmd("DEL", "<path> Delete a project file or empty dir.", this.DeleteCmd));
            level.AddCmd(new Cmd("MKDIR", "Make new directory.", this.MkDirCmd));
            level.AddCmd(new Cmd("RENAME", "<orig path> <new name> Rename a file or directory.", this.RenameCmd));
            level.AddCmd(new Cmd("COPY", "<src path> <dest path> Copy a file to new directory.", this.CopyCmd));

            // disk commands
            level.AddCmd(new Cmd("SHOWDISKS", "Show available disks for diagnostic commands.", this.ShowDisksCmd));
            level.AddCmd(new Cmd("SETDISK", "<drive letter> Set disk for diagnostic commands.", this.SetDiskCmd));

            // metadata commands
            level.AddCmd(new Cmd("SETNOTES", "<file path> <string> Sets the notes for file archive.", this.SetNotesCmd));
            level.AddCmd(new Cmd("GETNOTES", "<src path> Displays the notes for file archive.", this.GetNotesCmd));

            // show zip contents
            level.AddCmd(new Cmd("LZIP", "<zip path> Show all entries in Zip archive.", this.ListZipCmd));
            level.AddCmd(new Cmd("ZLESS", "<zip path> <filePath> type a zip file entry to terminal", this.TypeZipEntryCmd));
        }

        /// <summary>
        /// Lists a directory.
        /// </summary>
		protected virtual void ListDirCmd()
        {
            // lists directories in current working directory.
            List<DirItem> dirs = FileSystemFuncs.GetDirContents(this.m_browsePath, null);
            Console.WriteLine("dir: {0}", this.m_browsePath.CurPos);

            foreach (DirItem d in dirs)
            {
                Console.WriteLine("{0}: {1}", d.IsDirectoryType ? "D" : " ", d.ItemName);
            }
        }

        /// <summary>
        /// Deletes a folder path.
        /// </summary>
		protected virtual void DeleteCmd()
        {
            string toDelete = this.GetPathFromInterp();
            FileSystemFuncs.UserDeleteFiles(
                new List<string> { toDelete }, new List<Tuple<string, string>>());
        }

        /// <summary>
        /// Changes the browsed directory.
        /// </summary>
		protected virtual void ChangeDirCmd()
        {
            // changes the current working directory to the new either relative or absolute path
            string newDir = this.GetPathFromInterp();

            try
            {
                if (newDir == "..")
                {
                    m_browsePath = FileSystemFuncs.AscendBrowseDir(m_browsePath);
                }
                else
                {
                    m_browsePath = FileSystemFuncs.ChangeBrowseDir(m_browsePath, newDir, false);

                    // set the limit so that we cannot go back up the tree
                    m_browsePath.Limit = m_browsePath.CurPos;
                }
                
                Console.WriteLine("dir now {0}", m_browsePath.CurPos.FullName);
            }
            catch (Exception e)
            {
                Console.WriteLine("Error: {0}", e.Message);
            }
        }
        
        /// <summary>
        /// Makes a new directory in current browsed dir.
        /// </summary>
		protected virtual void MkDirCmd()
        {
            string result = FileSystemFuncs.UserCreateNewFolder(m_browsePath.CurPos.FullName).FullName;

            Console.WriteLine("made new dir in {0}", result);
        }

        /// <summary>
        /// Renames a file or directory.
        /// </summary>
		protected virtual void RenameCmd()
        {
            string oldPath = this.GetPathFromInterp();
            string newName = PRIRORA.UtilsLib.Singleton<Interp>.Instance.GetToken();

            FileSystemFuncs.UserRenamePath(oldPath, newName, new List<Tuple<string, string>>());
        }

        /// <summary>
        /// Copies file from one location to another
        /// </summary>
		protected virtual void CopyCmd()
        {
            string fromFile = this.GetPathFromInterp();
            string toFile = this.GetPathFromInterp();

            FileSystemFuncs.UserCopyFiles(new List<string> { fromFile }, toFile, null);
        }

        /// <summary>
        /// Shows the disks on the target.
        /// </summary>
        protected void ShowDisksCmd()
        {
            List<string> diskNames = FileSystemFuncs.DiskMgr.DiagGetAllDriveNames();

            Console.WriteLine("All Disks:");
            diskNames.ForEach(item => Console.WriteLine("{0}", item));
        }

        /// <summary>
        /// Sets the disk for test code.
        /// </summary>
        protected void SetDiskCmd()
        {
            string toBrowse = PRIRORA.UtilsLib.Singleton<Interp>.Instance.GetToken();

            //  drive name given for toBrowse command should be a single letter followed by optional ':'
            if (char.IsLetter(toBrowse[0]))
            {
                if (FileSystemFuncs.DiskIsReady(toBrowse))
                {
                    this.m_browsePath = FileSystemFuncs.ChangeBrowseDrive(toBrowse, toBrowse);
                    Console.WriteLine(this.m_browsePath);
                }
                else
                {
                    Console.WriteLine("this disk is not ready.");
                }
            }
            else
            {
                Console.WriteLine("bad drive letter");
            }
        }

        /// <summary>
        /// Gets the notes for a file.
        /// </summary>
        protected void GetNotesCmd()
        {
            string fromFolder = this.GetPathFromInterp();

            Console.WriteLine("{0}: comment: {1}", fromFolder, FileSystemFuncs.GetComment(fromFolder));
        }

        /// <summary>
        /// Sets the notes for a file.
        /// </summary>
        protected void SetNotesCmd()
        {
            string fromFolder = this.GetPathFromInterp();
            string toComment = PRIRORA.UtilsLib.Singleton<Interp>.Instance.GetToken();

            FileSystemFuncs.SetComment(fromFolder, toComment);

            Console.WriteLine("set comment was: {0}", FileSystemFuncs.GetComment(fromFolder));
        }

        /// <summary>
        /// Prints all zip entries to console
        /// </summary>
        private void ListZipCmd()
        {
            string fromName = this.GetPathFromInterp();
            FileSystemFuncs.DiagPrintZipEntries(fromName);
        }

        /// <summary>
        /// Prints a given zip entry
        /// </summary>
        private void TypeZipEntryCmd()
        {
            string zipPath = this.GetPathFromInterp();
            string entryPath = PRIRORA.UtilsLib.Singleton<Interp>.Instance.GetToken();
            
            MemoryStream ms = new MemoryStream();
            FileSystemFuncs.ReadZipEntryToStream(zipPath, entryPath, ms);

            Console.WriteLine("File {0}: ", entryPath);
            Console.WriteLine(Encoding.UTF8.GetString(ms.ToArray()));
        }

        /// <summary>
        /// Gets the path arg from interp being built for file pain nav.
        /// </summary>
        protected string GetPathFromInterp()
        {
            string result = PRIRORA.UtilsLib.Singleton<Interp>.Instance.GetToken();

            // don't mess with it - it's a directive for format traversal
            if (result == "..")
            {
                return result;
            }

            // is it a relative path
            if (result.Length < 2 || result[1] != ':')
            {
                result = Path.Combine(m_browsePath.CurPos.FullName, result);
            }

            return result;
        }
    }
}
