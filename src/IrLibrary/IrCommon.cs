/*
 * Shared helpers: INI-style settings read and written through a line-based parser, checks on IP
 * and port text, a blocking HTTP GET and a screen capture of a control. Each settings call rereads
 * the whole file and finds the key with FindKey. For writes, it saves every line back. All of this
 * runs under one lock, so calls from different threads of this process don't interleave. The typed
 * readers go through ReadString and fall back to their default whenever the text is missing or
 * won't parse.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace IrLibrary.Common
{
    public static class IrCommon
    {
        /// <summary>
        /// Guards the read-modify-write in WriteString against reads and writes on other threads of
        /// this process; other processes aren't covered.
        /// </summary>
        private static readonly object SettingsLock = new object();

        /// <summary>
        /// The exe's folder, ending with a separator.
        /// </summary>
        public static string StrAppPath => AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// file "" is the program's settings file, Config.ini in the exe's folder.
        /// </summary>
        private static string SettingsFile(string file) =>
            Path.Combine(StrAppPath, string.IsNullOrEmpty(file) ? "Config.ini" : file);

        public static string ReadString(string key, string def = "", string file = "", string section = "Main")
        {
            lock (SettingsLock)
            {
                var lines = ReadLines(SettingsFile(file));
                int i = FindKey(lines, section, key, out _);
                // The value is everything after the first '=', trimmed, so "ip = 1=2" gives "1=2";
                // def is used only when the key is absent, and a key with an empty value returns
                // "".
                return i < 0 ? def : lines[i].Substring(lines[i].IndexOf('=') + 1).Trim();
            }
        }

        /// <summary>
        /// Parsed with invariant culture, so a missing, empty or non-numeric value such as "12a"
        /// yields def.
        /// </summary>
        public static int ReadInt(string key, int def = 0, string file = "", string section = "Main") =>
            int.TryParse(ReadString(key, "", file, section), NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : def;

        /// <summary>
        /// Invariant culture: "1.5" parses, while "1,5" does not and yields def.
        /// </summary>
        public static float ReadFloat(string key, float def = 0, string file = "", string section = "Main") =>
            float.TryParse(ReadString(key, "", file, section), NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : def;

        public static bool ReadBoolean(string key, bool def = false, string file = "", string section = "Main") =>
            bool.TryParse(ReadString(key, "", file, section), out bool v) ? v : def;

        public static void WriteString(string key, string value, string file = "", string section = "Main")
        {
            lock (SettingsLock)
            {
                string path = SettingsFile(file);
                var lines = ReadLines(path);
                int i = FindKey(lines, section, key, out int end);
                // An existing key line is replaced whole, so its spacing and the case of its key
                // are lost; a new key goes straight after the section's last entry, and a missing
                // section is appended at the end of the file.
                if (i >= 0) lines[i] = key + "=" + value;
                else if (end >= 0) lines.Insert(end, key + "=" + value);
                else lines.AddRange(new[] { "[" + section + "]", key + "=" + value });
                File.WriteAllLines(path, lines, Encoding.UTF8);
            }
        }

        private static List<string> ReadLines(string path) =>
            File.Exists(path) ? File.ReadAllLines(path, Encoding.UTF8).ToList() : new List<string>();

        /// <summary>
        /// The line of key in section, or -1; end is where the section's last entry ends, or -1 when
        /// there is no such section.
        /// </summary>
        private static int FindKey(List<string> lines, string section, string key, out int end)
        {
            end = -1;
            bool inSection = false;
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    inSection = string.Equals(line.Substring(1, line.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase);
                    // end points after the header, then after each entry of the section, so with
                    // lines [Main], a=1, blank, [Other] a new key goes at index 2, before the
                    // blank line; a later repeat of the section moves end into it.
                    if (inSection) end = i + 1;
                    continue;
                }
                if (!inSection || line.Length == 0 || line.StartsWith(";")) continue;
                end = i + 1;
                int eq = line.IndexOf('=');
                // Keys and sections compare case-insensitively, and the first matching key wins.
                if (eq > 0 && string.Equals(line.Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase)) return i;
            }
            return -1;
        }

        /// <summary>
        /// Four dot-separated numbers from 0 to 255, e.g. 192.168.1.100.
        /// </summary>
        public static bool IsIp(string text)
        {
            var parts = (text ?? "").Split('.');
            return parts.Length == 4 && parts.All(p => p.Length > 0 && p.Length <= 3 && p.All(c => c >= '0' && c <= '9') && int.Parse(p) <= 255);
        }

        /// <summary>
        /// NumberStyles.None rejects signs and spaces, leaving 0 to 65535.
        /// </summary>
        public static bool IsUshort(string text) =>
            ushort.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out _);

        /// <summary>
        /// HTTP GET of url; the body as text. Throws when no answer comes within timeout seconds.
        /// </summary>
        public static string GetStringFromUrl(string url, int timeout)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            // Timeout bounds getting the response and ReadWriteTimeout each read of the body, both
            // in ms.
            request.Timeout = request.ReadWriteTimeout = timeout * 1000;
            using (var response = request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Saves the control's area as it shows on screen, as a BMP file.
        /// </summary>
        public static void SaveToImage(System.Windows.Forms.Control control, string fileName)
        {
            using (var bitmap = new Bitmap(control.Width, control.Height))
            {
                using (var graphics = Graphics.FromImage(bitmap))
                {
                    // Copies screen pixels, so whatever covers the control on screen is captured
                    // too.
                    graphics.CopyFromScreen(control.PointToScreen(Point.Empty), Point.Empty, control.Size);
                }
                bitmap.Save(fileName, ImageFormat.Bmp);
            }
        }
    }
}
