/*
 * Builds Lean Localization languages at runtime from text files and loads their translations when
 * a language is chosen. Initialize runs once, from Awake or from the CurrentLanguage setter. It
 * reads the first line of each .txt file in the release directory to create a LeanLanguage with a
 * translation code and cultures, plus a matching LeanLanguageCSV, keyed by file name. Setting
 * CurrentLanguage picks a language, then joins that language's file from every registered
 * directory into one CSV text and hands it to the CSV component. Comments, blank lines and quotes
 * are stripped from that text. Text then looks up translated phrases statically.
 */
using Lean.Localization;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class Localization : MonoBehaviour
{
    [SerializeField]
    private string _editorLanguagesDirectory;

    [SerializeField]
    private string _releaseLanguagesDirectory;

    private List<string> _languages = new List<string>();
    private Dictionary<string, string> _languageName = new Dictionary<string, string>();
    private Dictionary<string, LeanClasses> _leanClasses = new Dictionary<string, LeanClasses>();
    /// <summary>
    /// Directories searched, in this order, for &lt;language&gt;.txt whenever a language is set.
    /// Each file's lines are appended to the joined text in the same order.
    /// </summary>
    private List<string> _additionalDirectories = new List<string>();
    public LeanLocalization LeanLocalization;
    private bool _initialized = false;

    private void Awake()
    {
        Initialize();
    }

    public void Initialize()
    {
        // Running twice would register the release directory again and rebuild the language
        // objects, and _leanClasses.Add would throw on a repeated language name.
        if (_initialized)
        {
            return;
        }
        _initialized = true;
        // The release directory's file comes first in the joined text unless AddAdditionalDirectory
        // ran before this.
        _additionalDirectories.Add(_releaseLanguagesDirectory);

        SetLanguages(_releaseLanguagesDirectory);
    }

    /// <summary>
    /// Each .txt file whose first line passes SetCultures becomes a language named after the file,
    /// so English.txt gives English. A failing file has its LeanLanguage object destroyed and is
    /// skipped. Its CSV object is created only after that check. Directory.GetFiles throws if the
    /// directory does not exist.
    /// </summary>
    private void SetLanguages(string directory)
    {
        foreach (string path in Directory.GetFiles(directory))
        {
            if (!path.EndsWith(".txt"))
            {
                continue;
            }
            string languageName = Path.GetFileNameWithoutExtension(path);

            LeanLanguage leanLanguage = new GameObject(languageName).AddComponent<LeanLanguage>();
            leanLanguage.transform.parent = LeanLocalization.transform;
            if (!SetCultures(leanLanguage, path, languageName))
            {
                Destroy(leanLanguage.gameObject);
                continue;
            }
            _languages.Add(languageName);
            LeanLanguageCSV leanLanguageCSV = new GameObject("CSV-" + languageName).AddComponent<LeanLanguageCSV>();
            leanLanguageCSV.transform.parent = LeanLocalization.transform;
            leanLanguageCSV.Language = languageName;

            _leanClasses.Add(languageName, new LeanClasses(leanLanguage, leanLanguageCSV));
        }
    }

    /// <summary>
    /// Reads only the first line. It drops the first character, splits the rest on commas, takes
    /// the second field as the translation code and every later field as a culture. A line such as
    /// #English, en, en-US gives code en and culture en-US. An empty file, an empty first line or
    /// fewer than three fields returns false.
    /// </summary>
    private bool SetCultures(LeanLanguage leanLanguage, string path, string languageName)
    {
        foreach (string line in File.ReadLines(path))
        {
            if (line.Length < 1)
            {
                return false;
            }
            string[] words = line.Substring(1).Split(',');
            if (words.Length < 3)
            {
                return false;
            }
            leanLanguage.TranslationCode = words[1].Trim();
            for (int i = 2; i < words.Length; i++)
            {
                string culture = words[i].Trim();
                leanLanguage.Cultures.Add(culture);
            }
            return true;
        }
        return false;
    }

    public List<string> Languages { get { return _languages; } }

    /// <summary>
    /// Returns the display name stored in _languageName, or the language key unchanged when there
    /// is none.
    /// </summary>
    public string NativeLanguageText(string language)
    {
        if (!_languageName.ContainsKey(language))
        {
            return language;
        }
        return _languageName[language];
    }

    public void AddAdditionalDirectory(string directory)
    {
        _additionalDirectories.Add(directory);
    }

    public string CurrentLanguage 
    { 
        get 
        { 
            return LeanLocalization.CurrentLanguage; 
        } 
        set 
        {
            if (!_initialized)
            {
                Initialize();
            }
            string language = value;
            if (string.IsNullOrWhiteSpace(language))
            {
                language = Application.systemLanguage.ToString();
            }
            if (!_leanClasses.ContainsKey(language))
            {
                // Set preferred language
                language = "English";
            }
            // English is the fallback; if even English has no file, the setter returns and leaves
            // the current language as it was.
            if (!_leanClasses.ContainsKey(language))
            {
                return;
            }
            string filename = language + ".txt";
            var sb = new StringBuilder();
            // Every registered directory must contain this file, because File.ReadLines throws
            // FileNotFoundException when it is missing.
            foreach (string directory in _additionalDirectories)
            {
                LoadLocaleFile(sb, Path.Combine(directory, filename));
            }
            LeanClasses leanClasses = _leanClasses[language];
            // Trim removes the newline appended after the final line, along with any surrounding
            // whitespace.
            TextAsset textAsset = new TextAsset(sb.ToString().Trim());
            leanClasses.LeanLanguageCSV.Source = textAsset;
            leanClasses.LeanLanguageCSV.LoadFromSource();
            LeanLocalization.CurrentLanguage = language;
        }
    }

    /// <summary>
    /// Appends each line to builder followed by a newline, skipping empty lines and lines that
    /// start with '#'. A line that begins or ends with a quote goes through RemoveQuotations. Any
    /// other line has every ", " turned into ",", so Start, Begin becomes Start,Begin.
    /// </summary>
    private void LoadLocaleFile(StringBuilder builder, string path)
    {
        foreach (string line in File.ReadLines(path))
        {
            // 改行
            if (line.Length == 0 || line[0] == '#')
            {
                continue;
            }
            string strLine = line;
            int lastIndex = strLine.Length - 1;
            if (strLine[0] == '"' || strLine[0] == '\'' || strLine[lastIndex] == '"' || strLine[lastIndex] == '\'')
            {
                strLine = RemoveQuotations(line);
            }
            else
            {
                strLine = strLine.Replace(", ", ",");
            }
            builder.Append(strLine + "\n");
        }
    }

    private string RemoveQuotations(string line)
    {
        char q1st = line[0];
        char q2nd = line[line.Length - 1];
        return RemoveQuotation(line, q1st, q2nd);
    }

    /// <summary>
    /// A quoted second column loses its closing quote, the last character. "Start","Begin",
    /// Start,"Begin" and "Start",Begin all give Start,Begin.
    /// </summary>
    private string RemoveQuotation(string line, char quotation1st, char quotation2nd)
    {
        string firstColumn = string.Empty;
        // ,または"
        int contentsStart;
        // For a quoted first column, the loop scans from index 1 to the matching quote;
        // firstColumn is the text between the quotes, with any backslashes kept. For
        // "Start","Begin" the loop stops at 6, firstColumn is Start and contentsStart moves to 7,
        // the comma. Without a closing quote, firstColumn stays empty.
        if (quotation1st == '\"' || quotation1st == '\'')
        {
            for (contentsStart = 1; contentsStart < line.Length; contentsStart++)
            {
                char c = line[contentsStart];
                if (c == '\\')
                {
                    // Skips the escaped character too, so an escaped quote does not end the column.
                    contentsStart++;
                    continue;
                }
                if (c == quotation1st)
                {
                    firstColumn = line.Substring(1, contentsStart-1);
                    contentsStart += 1;
                    break;
                }
            }
        }
        else
        {
            // An unquoted first column ends at the first comma; a line with no comma gives -1, and
            // Substring throws.
            contentsStart = line.IndexOf(',');
            firstColumn = line.Substring(0, contentsStart);
        }
        // An unquoted second column is the rest of the line after the comma.
        if (quotation2nd != '\"' && quotation2nd != '\'')
        {
            return firstColumn + "," + line.Substring(contentsStart + 1);
        }
        // 開始位置に移動
        for (; contentsStart < line.Length; contentsStart++)
        {
            if (line[contentsStart] == quotation2nd)
            {
                contentsStart += 1;
                break;
            }
        }
        // The second column runs from contentsStart up to, but not including, the last character;
        // from 9, the length 15 - 1 - 9 = 5 gives Begin.
        string secondColumn = line.Substring(contentsStart, line.Length - 1 - contentsStart);
        return firstColumn + "," + secondColumn;
    }

    /// <summary>
    /// If the translation is null or whitespace, the message itself is returned, so untranslated
    /// text shows its key. Literal backslash-n pairs in a translation become real newlines.
    /// </summary>
    public static string Text(string message)
    {
        string text = LeanLocalization.GetTranslationText(message);
        if (!string.IsNullOrWhiteSpace(text))
        {
            return text.Replace(@"\n", "\n");
        }
        return message;
    }

    /// <summary>
    /// Pairs each language's LeanLanguage with the CSV component that loads its phrases, so the
    /// CurrentLanguage setter can reach both by name.
    /// </summary>
    private class LeanClasses
    {
        public LeanLanguage LeanLanguage;
        public LeanLanguageCSV LeanLanguageCSV;

        public LeanClasses(LeanLanguage leanLanguage, LeanLanguageCSV leanLanguageCSV)
        {
            LeanLanguage = leanLanguage;
            LeanLanguageCSV = leanLanguageCSV;
        }
    }
}
