// Stand-in for the Lean.Localization asset: languages, a CSV source of `Key,Value` lines per
// language, and the current language's translations.
using System.Collections.Generic;
using UnityEngine;

namespace Lean.Localization
{
	public class LeanLocalization : MonoBehaviour
	{
		static string _currentLanguage;
		internal static readonly Dictionary<string, Dictionary<string, string>> translations = new Dictionary<string, Dictionary<string, string>>();

		public string CurrentLanguage { get => _currentLanguage; set => _currentLanguage = value; }

		/// <summary>The current language's text for the key, or null when it has none.</summary>
		public static string GetTranslationText(string name)
			=> _currentLanguage != null && translations.TryGetValue(_currentLanguage, out var texts) && texts.TryGetValue(name, out var text) ? text : null;
	}

	public class LeanLanguage : MonoBehaviour
	{
		public string TranslationCode;
		public List<string> Cultures = new List<string>();
	}

	public class LeanLanguageCSV : MonoBehaviour
	{
		public string Language;
		public TextAsset Source;

		/// <summary>Each `Key,Value` line of the source, split at its first comma, becomes a translation.</summary>
		public void LoadFromSource()
		{
			var texts = LeanLocalization.translations[Language] = new Dictionary<string, string>();
			foreach (var line in Source.text.Split('\n'))
			{
				int comma = line.IndexOf(',');
				if (comma > 0)
				{
					texts[line.Substring(0, comma)] = line.Substring(comma + 1).TrimEnd('\r');
				}
			}
		}
	}
}
