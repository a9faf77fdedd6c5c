/*
 * Keeps a process-wide cache of named settings files, each held in memory as a flat
 * string-to-string map and stored on disk as XML in the ini directory. GetIniFile creates and
 * loads a file on the first request and returns the same instance afterwards, so every caller
 * shares one map. Set and TryGet change and read that map, and nothing reaches disk until TrySave
 * or SaveIniFiles runs. Typed values pass through strings in the invariant culture in both
 * directions.
 */
namespace PRIRORA.TalbeVik
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Xml.Linq;
    using PRIRORA.Severity;
    using PRIRORA.UtilsLib;

    public static class IniFileManager
    {
        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("IniFileManager");
        /// <summary>
        /// The cache is keyed by exact file name, so names that differ only in case get separate
        /// instances.
        /// </summary>
        private static readonly Dictionary<string, IniFile> IniFiles = new Dictionary<string, IniFile>();

        public static IniFile GetProcessIniFile() => GetIniFile(ProcessUtil.ExecutableName + ".ini");

        public static IniFile GetIniFile(string fileName)
        {
            IniFile iniFile;
            if (IniFiles.TryGetValue(fileName, out iniFile))
            {
                return iniFile;
            }

            iniFile = new IniFile(fileName);
            // A missing or unreadable file is still cached, as an empty map, and it is not
            // reloaded on later requests.
            iniFile.TryLoad();
            IniFiles.Add(fileName, iniFile);
            return iniFile;
        }

        public static void SaveIniFiles()
        {
            foreach (IniFile iniFile in IniFiles.Values)
            {
                IniFile localIniFile = iniFile;
                // Each save runs as its own fire-and-forget task, so this method returns before
                // any file is written and callers cannot observe failures.
                Task.Run(() =>
                {
                    try
                    {
                        ThreadManager.AddAndSetDebugName("SaveIniFiles");
                        localIniFile.TrySave();
                    }
                    catch (Exception exception)
                    {
                        TraceSource.TraceEvent(TraceEventType.Error, 0, "IniFileManager: SaveIniFiles: Exception: {0}", exception);
                        if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                        {
                            // Rethrowing here faults the task rather than the caller.
                            throw;
                        }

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
        private readonly string _fileName;
        private readonly Dictionary<string, string> _namedValues = new Dictionary<string, string>();

        public IniFile(string fileName)
        {
            _fileName = fileName;
        }

        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("IniFile");

        public string Filename => _fileName;

        public bool TryLoad()
        {
            string fileName = Path.Combine(SystemFilePaths.IniFileDir, Filename);
            if (File.Exists(fileName))
            {
                XDocument loaded;
                try
                {
                    using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        loaded = XDocument.Load(fileStream);
                    }
                }
                catch (Exception exception)
                {
                    TraceSource.TraceEvent(TraceEventType.Error, 0, "TryLoad threw {0}", exception);
                    return false;
                }
                if (loaded != null && loaded.Root != null)
                {
                    lock (_namedValues)
                    {
                        // Descendants walks every nested element, not just the root's children,
                        // and a parent's Value joins all its inner text: for <a><b>1</b></a>, both
                        // a and b map to "1".
                        foreach (XElement el in loaded.Root.Descendants())
                        {
                            // The first element with a given name wins, and keys already in the
                            // map, for example from a Set before loading, are kept over the file's
                            // values.
                            if (!_namedValues.ContainsKey(el.Name.ToString()))
                            {
                                _namedValues.Add(el.Name.ToString(), el.Value);
                            }
                        }
                    }
                }
                // True means the file existed and parsed, even if its root holds no elements.
                return true;
            }
            return false;
        }

        public bool TrySave()
        {
            try
            {
                Directory.CreateDirectory(SystemFilePaths.IniFileDir);
                string fileName = Path.Combine(SystemFilePaths.IniFileDir, Filename);

                XDocument test;
                lock (_namedValues)
                {
                    // Every key becomes an element name under one root, so a key that is not a
                    // valid XML name throws here and makes the whole save return false.
                    test = new XDocument(
                        new XElement("initialisation",
                            _namedValues.Select(kv => new XElement(kv.Key, kv.Value))));
                }
                // The document is built from the map inside the lock, and the disk write happens
                // outside it, so concurrent Set calls are not held up by the write.
                test.Save(fileName);
            }
            catch (Exception exception)
            {
                TraceSource.TraceEvent(TraceEventType.Error, 0, "TrySave threw {0}", exception);
                return false;
            }
            return true;
        }

        public bool TryGet<T>(string key, out T value)
        {
            lock (_namedValues)
            {
                string str;
                if (_namedValues.TryGetValue(key, out str))
                {
                    try
                    {
                        // Parsing uses the invariant culture to match Set: "1.5" read as double
                        // gives 1.5 under any system locale, while "abc" read as int is logged and
                        // returns false with value 0.
                        value = (T)Convert.ChangeType(str, typeof(T), CultureInfo.InvariantCulture);
                        return true;
                    }
                    catch (Exception exception)
                    {
                        TraceSource.TraceEvent(TraceEventType.Error, 0, "TryGet threw {0}", exception);
                    }
                }
            }
            value = default(T);
            return false;
        }

        /// <summary>
        /// A raw string lookup with no conversion; for string arguments it is chosen over the
        /// generic overload.
        /// </summary>
        public bool TryGet(string key, out string value)
        {
            lock (_namedValues)
            {
                return _namedValues.TryGetValue(key, out value);
            }
        }

        public void Set<T>(string key, T value)
        {
            lock (_namedValues)
            {
                IFormattable formattable = value as IFormattable;
                string text = formattable != null ? formattable.ToString(null, CultureInfo.InvariantCulture) : value.ToString();
                if (_namedValues.ContainsKey(key))
                {
                    // Formattable values are stored with the invariant culture, matching reads.
                    // A null value throws.
                    _namedValues[key] = text;
                }
                else
                {
                    _namedValues.Add(key, text);
                }
            }
        }

        /// <summary>
        /// Removals and clears change memory only until the next save.
        /// </summary>
        public void Remove(string key)
        {
            lock (_namedValues)
            {
                _namedValues.Remove(key);
            }
        }

        public void Clear()
        {
            lock (_namedValues)
            {
                _namedValues.Clear();
            }
        }
    }
}
