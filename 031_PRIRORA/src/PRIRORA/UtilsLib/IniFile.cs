/*
 * Keeps one cached IniFile per file name, each holding a flat string-to-string map that is loaded
 * from and saved to XML in SystemFilePaths.IniFileDir. IniFileManager creates and loads a file on
 * its first request and returns the same object afterwards. SaveIniFiles writes all cached files
 * on background tasks. IniFile guards its map with a lock, so reads, writes and saves can come
 * from different threads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;


namespace PRIRORA.UtilsLib
{
    public static class IniFileManager
    {
        //----------
        // fields

        private static readonly Dictionary<string, IniFile> iniFiles = new Dictionary<string, IniFile>();

        //----------

        public static IniFile GetProcessIniFile()
        {
            // The cache key is the bare file name. The directory is only applied inside TryLoad
            // and TrySave.
            return GetIniFile(ProcessUtil.ExecutableName + ".ini");
        }

        public static IniFile GetIniFile(string fileName)
        {
            if (iniFiles.TryGetValue(fileName, out IniFile iniFile))
            {
                return iniFile;
            }

            iniFile = new IniFile(fileName);
            // The load result is ignored, so a missing or unparsable file still yields a cached,
            // empty IniFile that later Set calls fill.
            iniFile.TryLoad();
            iniFiles.Add(fileName, iniFile);

            return iniFile;
        }

        public static void SaveIniFiles()
        {
            foreach (IniFile iniFile in iniFiles.Values)
            {
                IniFile IniFileRef = iniFile;

                // One task per file is started and never awaited, so the method returns before any
                // file is written.
                Task.Run(() =>
                {
                    try
                    {
                        ThreadManager.AddAndSetDebugName("SaveIniFiles");
                        IniFileRef.TrySave();
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("IniFileManager: SaveIniFiles: Exception: {0}", e);
#pragma warning disable CS0162
                        // The exception is rethrown only when this flag is set. Otherwise the
                        // failure is just logged.
                        if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                        {
                            throw;
                        }
#pragma warning restore CS0162
                    }
                    finally
                    {
                        ThreadManager.ClearDebugName();
                    }
                });
            }
        }
    }

    public class IniFile
    {
        //----------
        // fields

        private readonly string fileName;

        private readonly Dictionary<string, string> variables = new Dictionary<string, string>();

        //----------

        public IniFile(string fileName)
        {
            this.fileName = fileName;
        }

        //----------

        public string Filename => fileName;

        //----------

        public bool TryLoad()
        {
            string fileName = Path.Combine(SystemFilePaths.IniFileDir, Filename);

            if (File.Exists(fileName))
            {
                XDocument xDocument;

                try
                {
                    using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        xDocument = XDocument.Load(fileStream);
                    }
                }
                catch (Exception)
                {
                    return false;
                }

                // Descendants walks every depth below the root. For <a><b>x</b></a>, both "a" and
                // "b" become keys with value "x".
                if (xDocument?.Root != null)
                {
                    lock (variables)
                    {
                        foreach (XElement variable in xDocument.Root.Descendants())
                        {
                            // The first occurrence of a key wins. Keys already in memory are also
                            // not overwritten by the load.
                            if (!variables.ContainsKey(variable.Name.ToString()))
                            {
                                variables.Add(variable.Name.ToString(), variable.Value);
                            }
                        }
                    }
                }

                return true;
            }

            return false;
        }

        public bool TrySave()
        {
            try
            {
                SystemFilePaths.CheckCreateDataDir(SystemFilePaths.IniFileDir, null, null, null);

                string fileName = Path.Combine(SystemFilePaths.IniFileDir, Filename);

                XDocument xDocument;
                // The map is copied into the XDocument under the lock, so the slow disk write
                // happens without holding it.
                lock (variables)
                {
                    // Keys become element names, so a key that is not a valid XML name makes this
                    // throw and TrySave return false.
                    xDocument = new XDocument(new XElement("initialisation", variables.Select(x => new XElement(x.Key, x.Value))));
                }

#pragma warning disable CS0618
                xDocument.Save(fileName);
#pragma warning restore CS0618
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        public bool TryGet<T>(string key, out T value)
        {
            lock (variables)
            {
                if (variables.TryGetValue(key, out string tempValue))
                {
                    try
                    {
                        // For example, "42" as int gives 42. "abc" as int throws, and the call
                        // falls through to return false with value set to default.
                        value = (T) Convert.ChangeType(tempValue, typeof(T));
                        return true;
                    }
                    catch (Exception)
                    {}
                }
            }

            value = default;
            return false;
        }

        /// <summary>
        /// Callers asking for a string bind here instead of the generic overload and get the stored
        /// text unconverted.
        /// </summary>
        public bool TryGet(string key, out string value)
        {
            lock (variables)
            {
                return variables.TryGetValue(key, out value);
            }
        }

        public void Set<T>(string key, T value)
        {
            lock (variables)
            {
                if (variables.ContainsKey(key))
                {
                    // ToString is called on value, so a null value throws instead of being stored.
                    // A bool is stored as "True", which the generic TryGet can convert back.
                    variables[key] = value.ToString();
                }
                else
                {
                    variables.Add(key, value.ToString());
                }
            }
        }

        public void Remove(string key)
        {
            lock (variables)
            {
                variables.Remove(key);
            }
        }

        public void Clear()
        {
            lock (variables)
            {
                variables.Clear();
            }
        }
    }
}
