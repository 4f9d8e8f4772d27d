/*
 * Stand-in for the mod loader (BepInEx): the plug-in attributes, BaseUnityPlugin with its logger and
 * config file, the config entries, and UnityInput. Only the members the plug-in calls, plus the
 * keys the host holds.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        /// <summary>
        /// The version is ignored here, unlike BepInEx, which keeps it as the plug-in's version.
        /// </summary>
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
        }

        public string GUID { get; }
        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInProcess : Attribute
    {
        /// <summary>
        /// The process name is ignored here; BepInEx loads the plug-in only inside a process of
        /// that name.
        /// </summary>
        public BepInProcess(string ProcessName) { }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            BepInPlugin info = GetType().GetCustomAttribute<BepInPlugin>();
            Logger = new ManualLogSource(info.Name);
            Config = new ConfigFile(Path.Combine("BepInEx", "config", info.GUID + ".cfg"));
        }

        public ConfigFile Config { get; }
        protected ManualLogSource Logger { get; }
    }

    public class UnityInput
    {
        public static UnityInput Current { get; } = new UnityInput();

        // Stand-in only: the keys the host holds down.
        public readonly HashSet<KeyCode> Held = new HashSet<KeyCode>();

        /// <summary>
        /// GetKey reads only the Held set, never the keyboard.
        /// </summary>
        public bool GetKey(KeyCode key) => Held.Contains(key);
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        private readonly string _name;

        public ManualLogSource(string name) { _name = name; }

        public void LogInfo(object data) => Console.WriteLine($"[Info   :{_name}] {data}");
        public void LogWarning(object data) => Console.WriteLine($"[Warning:{_name}] {data}");
    }
}

namespace BepInEx.Configuration
{
    // Reads `[Section]` and `Key = Value` lines of the cfg file, when it exists, once.
    public class ConfigFile
    {
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        public ConfigFile(string path)
        {
            if (!File.Exists(path)) return;
            string section = "";
            foreach (string line in File.ReadAllLines(path).Select(l => l.Trim()))
            {
                if (line.StartsWith("[") && line.EndsWith("]")) section = line.Substring(1, line.Length - 2);
                else if (!line.StartsWith("#") && line.Contains("="))
                    _values[section + "." + line.Substring(0, line.IndexOf('=')).Trim()] = line.Substring(line.IndexOf('=') + 1).Trim();
            }
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            return Bind(section, key, defaultValue, new ConfigDescription(description));
        }

        /// <summary>
        /// Each call makes a new entry and nothing is written to the cfg file, unlike BepInEx,
        /// which returns the existing entry for a section and key already bound and saves defaults
        /// to the file.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription = null)
        {
            var entry = new ConfigEntry<T>(configDescription) { Value = defaultValue };
            if (_values.TryGetValue(section + "." + key, out string text))
            {
                try { entry.Value = (T)Parse(text, typeof(T)); }
                catch (Exception) { } // an unreadable value keeps the default
            }
            return entry;
        }

        private static object Parse(string text, Type type)
        {
            if (type.IsEnum) return Enum.Parse(type, text, true);
            if (type == typeof(Vector2))
            {
                float[] xy = Regex.Matches(text, @"-?[\d.]+").Cast<Match>().Select(m => float.Parse(m.Value, CultureInfo.InvariantCulture)).ToArray();
                if (xy.Length != 2) throw new FormatException(text);
                return new Vector2(xy[0], xy[1]);
            }
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }

    public class ConfigEntry<T>
    {
        private readonly ConfigDescription _description;
        private T _value;

        internal ConfigEntry(ConfigDescription description) { _description = description; }

        public T Value
        {
            get => _value;
            // Setting a value raises no SettingChanged event and saves nothing here, unlike
            // BepInEx; the clamping to AcceptableValues is the same.
            set => _value = _description?.AcceptableValues != null ? (T)_description.AcceptableValues.Clamp(value) : value;
        }
    }

    public class ConfigDescription
    {
        public ConfigDescription(string description, AcceptableValueBase acceptableValues = null)
        {
            AcceptableValues = acceptableValues;
        }

        public AcceptableValueBase AcceptableValues { get; }
    }

    public abstract class AcceptableValueBase
    {
        public abstract object Clamp(object value);
    }

    public class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable
    {
        private readonly T _min, _max;

        public AcceptableValueRange(T minValue, T maxValue)
        {
            _min = minValue;
            _max = maxValue;
        }

        public override object Clamp(object value) => _min.CompareTo(value) > 0 ? _min : _max.CompareTo(value) < 0 ? _max : value;
    }
}
