// Stand-in for the Unity engine's Resources: reads the files under Resources/ beside the program.
// A ScriptableObject is filled from a JSON file of its serialized fields; a TextAsset holds a
// file's text; art is missing, so a Sprite is a blank placeholder named by its path.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }

        public string text { get; }
    }

    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();

        public static string RootFolder => Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>The same path gives the same object each time; a missing file gives null.</summary>
        public static T Load<T>(string path) where T : Object
        {
            if (loaded.TryGetValue((path, typeof(T)), out var cached)) return (T)cached;
            Object result = null;
            if (typeof(T) == typeof(Sprite))
            {
                // Sprites are never looked up on disk, so any path gives a placeholder, while
                // Unity returns null for a sprite that does not exist.
                result = Sprite.Placeholder(path);
            }
            else if (typeof(T) == typeof(TextAsset))
            {
                string file = FindFile(path);
                if (file != null) result = new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
            }
            else if (typeof(ScriptableObject).IsAssignableFrom(typeof(T)) && !typeof(T).IsAbstract)
            {
                string file = FindFile(path);
                if (file != null)
                {
                    var asset = ScriptableObject.CreateInstance(typeof(T));
                    asset.name = Path.GetFileName(path);
                    using (var document = JsonDocument.Parse(File.ReadAllText(file)))
                    {
                        Fill(asset, document.RootElement);
                    }
                    result = asset;
                }
            }
            loaded[(path, typeof(T))] = result;
            return (T)result;
        }

        static string FindFile(string path)
        {
            string folder = Path.Combine(RootFolder, Path.GetDirectoryName(path) ?? string.Empty);
            if (!Directory.Exists(folder)) return null;
            return Directory.GetFiles(folder, Path.GetFileName(path) + ".*").OrderBy(f => f).FirstOrDefault();
        }

        /// <summary>Sets the serialized fields named in the JSON object; others keep their values.</summary>
        static void Fill(object target, JsonElement json)
        {
            var fields = Cloner.SerializedFields(target.GetType()).GroupBy(f => f.Name).ToDictionary(g => g.Key, g => g.First());
            foreach (var property in json.EnumerateObject())
            {
                if (fields.TryGetValue(property.Name, out var field)) field.SetValue(target, Convert(property.Value, field.FieldType));
            }
        }

        static object Convert(JsonElement json, Type type)
        {
            if (json.ValueKind == JsonValueKind.Null) return null;
            if (type == typeof(string)) return json.ValueKind == JsonValueKind.String ? json.GetString() : json.GetRawText();
            if (type == typeof(int)) return json.GetInt32();
            if (type == typeof(float)) return json.GetSingle();
            if (type == typeof(bool)) return json.GetBoolean();
            if (type.IsEnum) return json.ValueKind == JsonValueKind.String ? Enum.Parse(type, json.GetString()) : Enum.ToObject(type, json.GetInt32());
            if (type.IsArray)
            {
                var element = type.GetElementType();
                var items = json.EnumerateArray().Select(item => Convert(item, element)).ToArray();
                var array = Array.CreateInstance(element, items.Length);
                for (int i = 0; i < items.Length; i++) array.SetValue(items[i], i);
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in json.EnumerateArray()) list.Add(Convert(item, type.GetGenericArguments()[0]));
                return list;
            }
            // A field that refers to another engine object is always left null, while Unity's
            // serialized assets keep such references.
            if (typeof(Object).IsAssignableFrom(type)) return null;
            var instance = Activator.CreateInstance(type, true);
            Fill(instance, json);
            return instance;
        }
    }
}
