/*
 * Reads a text map of name pairs and looks names up in it, falling back to the name itself when it
 * has no entry.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PRIRORA.GUIUtils
{
    public static class NameMapper
    {
        public const string DefaultMapFileName = "Sort.txt";

        public static Dictionary<string,string> LoadMap( string filePath )
        {
            var result = new Dictionary<string,string>();

            // A missing file gives an empty map rather than an error.
            if ( File.Exists( filePath ) )
            {
                using ( var reader = File.OpenText( filePath ) )
                {
                    string line;
                    while ( ( line = reader.ReadLine() ) != null )
                    {
                        // Blank lines and lines whose first character is # are skipped. A # that
                        // follows leading spaces is not treated as a comment.
                        if ( !string.IsNullOrEmpty( line ) && !string.IsNullOrWhiteSpace( line ) && line[0] != '#' )
                        {
                            // Because the split is on single spaces, the first two tokens become
                            // key and value and any further tokens are ignored. A later line with
                            // the same key overwrites an earlier one.
                            var parts = line.Split( ' ' ); // No proper quoting for now
                            if ( parts.Count() >= 2 )
                            {
                                var key = parts[0];
                                var value = parts[1];
                                result[key] = value;
                            }
                        }
                    }
                }
            }

            return result;
        }

        public static string GetMappedName(Dictionary<string,string> map, string origName)
        {
            string mappedName;
            if ( !map.TryGetValue( origName, out mappedName ) )
            {
                mappedName = origName;
            }

            return mappedName;
        }
    }
}
