// Stand-in for I2 Localization's LocalizationManager: reads the game's language source, a CSV
// file under Resources/ (a Key column, then one column a language), and looks terms up in the
// current language.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace I2.Loc
{
    public class LanguageSource
    {
        public readonly List<string> Languages = new List<string>();
        public readonly Dictionary<string, string[]> Terms = new Dictionary<string, string[]>();
    }

    public static class LocalizationManager
    {
        public const string SourcePath = "I2Languages";
        static string currentLanguage;

        public static List<LanguageSource> Sources { get; } = new List<LanguageSource>();

        public static void UpdateSources()
        {
            Sources.Clear();
            var asset = Resources.Load<TextAsset>(SourcePath);
            if (asset == null) return;
            var lines = asset.text.Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Length > 0).ToList();
            var source = new LanguageSource();
            source.Languages.AddRange(lines[0].Split(',').Skip(1));
            foreach (var line in lines.Skip(1))
            {
                var cells = line.Split(',');
                source.Terms[cells[0]] = cells.Skip(1).ToArray();
            }
            Sources.Add(source);
        }

        static void EnsureSources()
        {
            if (Sources.Count == 0) UpdateSources();
        }

        public static List<string> GetAllLanguages()
        {
            EnsureSources();
            return Sources.SelectMany(s => s.Languages).Distinct().ToList();
        }

        public static bool HasLanguage(string language) => GetAllLanguages().Contains(language);

        /// <summary>The first language of the sources until one is set.</summary>
        public static string CurrentLanguage
        {
            get => currentLanguage ?? GetAllLanguages().FirstOrDefault();
            set
            {
                currentLanguage = value;
                Debug.Log("LocalizationManager.CurrentLanguage " + value);
            }
        }

        /// <summary>The term in the current (or the given) language; null for an unknown term.</summary>
        public static string GetTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true, bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null)
        {
            EnsureSources();
            string language = overrideLanguage ?? CurrentLanguage;
            foreach (var source in Sources)
            {
                int index = source.Languages.IndexOf(language);
                if (index >= 0 && source.Terms.TryGetValue(Term, out var texts) && index < texts.Length) return texts[index];
            }
            return null;
        }
    }
}
