using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace irvoip
{
    /// <summary>
    /// Reads and writes the values of an .ini file, section by section.
    /// </summary>
    public class IniFile
    {
        private readonly string _path;

        public IniFile(string path)
        {
            _path = path;
        }

        public string IniReadValue(string section, string key)
        {
            // A missing file reads as "", the same as a missing key or an empty value.
            if (!File.Exists(_path))
                return "";

            List<string> lines = File.ReadAllLines(_path).ToList();
            int insertAt;
            int index = findKey(lines, section, key, out insertAt);
            if (index == -1)
                return "";

            // The value is everything after the first '=', trimmed, so "a=b=c" gives "b=c" for key
            // "a".
            return lines[index].Substring(lines[index].IndexOf('=') + 1).Trim();
        }

        public void IniWriteValue(string section, string key, string value)
        {
            List<string> lines = File.Exists(_path) ? File.ReadAllLines(_path).ToList() : new List<string>();
            int insertAt;
            int index = findKey(lines, section, key, out insertAt);
            string line = key + "=" + value;

            if (index != -1)
                lines[index] = line;
            else if (insertAt != -1)
                lines.Insert(insertAt, line);
            else
            {
                // A section that does not exist is added at the end of the file.
                lines.Add("[" + section + "]");
                lines.Add(line);
            }

            File.WriteAllLines(_path, lines);
        }

        /// <summary>
        /// Finds the line of the key in the section.
        /// </summary>
        /// <param name="insertAt">where a new key of the section goes; -1 when the section is missing</param>
        /// <returns>the key's line, or -1</returns>
        private static int findKey(List<string> lines, string section, string key, out int insertAt)
        {
            insertAt = -1;
            bool inSection = false;

            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    // Searching stops at the next header, so only the first section with a
                    // matching name is searched.
                    if (inSection)
                        break;
                    // Section and key names match without regard to case. Spaces inside the
                    // brackets are ignored.
                    inSection = string.Equals(line.Substring(1, line.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase);
                    if (inSection)
                        insertAt = i + 1;
                }
                else if (inSection && line != "")
                {
                    // Every non-empty line moves the insert point, even a line that is not a key.
                    insertAt = i + 1;
                    int equals = line.IndexOf('=');
                    // equals > 0 rules out a line that begins with '=' as a key.
                    if (equals > 0 && string.Equals(line.Substring(0, equals).Trim(), key, StringComparison.OrdinalIgnoreCase))
                        return i;
                }
            }

            return -1;
        }
    }
}
