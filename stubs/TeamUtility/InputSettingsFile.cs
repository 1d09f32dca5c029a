// Stand-in for the TeamUtility.IO input manager asset: reads the project's default bindings
// (InputSettings.json beside the program) into configurations.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace TeamUtility.IO
{
    internal static class InputSettingsFile
    {
        public const string FileName = "InputSettings.json";

        // Loads every configuration; playerOne gets the name of the one active at start.
        public static List<InputConfiguration> Load(out string playerOne)
        {
            string path = Path.Combine(AppContext.BaseDirectory, FileName);
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("InputManager: the input settings are missing; expected " + path, path);
            }

            List<InputConfiguration> configurations = new List<InputConfiguration>();
            using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(path)))
            {
                JsonElement root = document.RootElement;
                foreach (JsonElement entry in root.GetProperty("configurations").EnumerateArray())
                {
                    configurations.Add(ReadConfiguration(entry));
                }
                playerOne = root.GetProperty("playerOne").GetString();
            }
            return configurations;
        }

        private static InputConfiguration ReadConfiguration(JsonElement entry)
        {
            InputConfiguration configuration = new InputConfiguration();
            configuration.name = entry.GetProperty("name").GetString();
            configuration.device = Enum.Parse<InputDevice>(entry.GetProperty("device").GetString());
            foreach (JsonElement axisEntry in entry.GetProperty("axes").EnumerateArray())
            {
                AxisConfiguration axis = ReadAxis(axisEntry);
                configuration.axes.Add(axis.name, axis);
            }
            return configuration;
        }

        private static AxisConfiguration ReadAxis(JsonElement entry)
        {
            AxisConfiguration axis = new AxisConfiguration();
            axis.name = entry.GetProperty("name").GetString();
            axis.kind = Enum.Parse<AxisKind>(entry.GetProperty("type").GetString());
            JsonElement value;
            if (entry.TryGetProperty("positive", out value))
            {
                axis.positive = ReadKey(value, axis.name);
            }
            if (entry.TryGetProperty("negative", out value))
            {
                axis.negative = ReadKey(value, axis.name);
            }
            if (entry.TryGetProperty("axis", out value))
            {
                axis.rawAxis = value.GetString();
            }
            if (entry.TryGetProperty("sensitivity", out value))
            {
                axis.sensitivity = value.GetSingle();
            }
            if (entry.TryGetProperty("invert", out value))
            {
                axis.invert = value.GetBoolean();
            }
            return axis;
        }

        private static KeyCode ReadKey(JsonElement value, string axisName)
        {
            KeyCode key;
            if (!Enum.TryParse(value.GetString(), false, out key))
            {
                throw new FormatException("InputManager: unknown key '" + value.GetString() + "' for '" + axisName + "' in " + FileName);
            }
            return key;
        }
    }
}
