// A stand-in for the game's script API: the script base class and its ini settings, as the game's
// host gives them to a script. The host here is the example or a test.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace GTA
{
    public abstract class Script
    {
        public event EventHandler Tick;
        public event KeyEventHandler KeyUp;

        /// <summary>
        /// The ini beside the script's assembly and named after it.
        /// </summary>
        public ScriptSettings Settings { get; }

        protected Script()
        {
            Settings = ScriptSettings.Load(Path.ChangeExtension(GetType().Assembly.Location, ".ini"));
        }

        /// <summary>
        /// Called by the host once a frame.
        /// </summary>
        public void RaiseTick()
        {
            Tick?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Called by the host when a key is released.
        /// </summary>
        public void RaiseKeyUp(Keys key)
        {
            KeyUp?.Invoke(this, new KeyEventArgs(key));
        }
    }

    public class ScriptSettings
    {
        readonly string path;
        readonly Dictionary<string, Dictionary<string, string>> sections = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        ScriptSettings(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// Reads `[Section]` and `Name = Value` lines; a missing file gives empty settings.
        /// </summary>
        internal static ScriptSettings Load(string path)
        {
            ScriptSettings settings = new ScriptSettings(path);
            if (!File.Exists(path))
                return settings;

            string section = "";
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                    section = line.Substring(1, line.Length - 2).Trim();
                else if (line.Contains("=") && !line.StartsWith(";"))
                {
                    int split = line.IndexOf('=');
                    settings.Section(section)[line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim();
                }
            }
            return settings;
        }

        Dictionary<string, string> Section(string name)
        {
            if (!sections.TryGetValue(name, out Dictionary<string, string> values))
                sections[name] = values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            return values;
        }

        /// <summary>
        /// The entry's value, or the default where it is missing or does not parse.
        /// </summary>
        public T GetValue<T>(string section, string name, T defaultValue)
        {
            if (!Section(section).TryGetValue(name, out string value))
                return defaultValue;
            try
            {
                if (typeof(T).IsEnum)
                    return (T)Enum.Parse(typeof(T), value, true);
                return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException || e is InvalidCastException)
            {
                return defaultValue;
            }
        }

        public void SetValue<T>(string section, string name, T value)
        {
            Section(section)[name] = Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public bool Save()
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, Dictionary<string, string>> section in sections)
            {
                if (section.Value.Count == 0)
                    continue;
                lines.Add("[" + section.Key + "]");
                foreach (KeyValuePair<string, string> entry in section.Value)
                    lines.Add(entry.Key + " = " + entry.Value);
                lines.Add("");
            }
            File.WriteAllLines(path, lines);
            return true;
        }
    }
}
