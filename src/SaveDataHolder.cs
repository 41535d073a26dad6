/*
 * Keeps player settings and progress in static properties and moves them to and from PlayerPrefs.
 * Load reads every key with a default, and later calls do nothing until Unload clears the loaded
 * flag. Unity also runs Unload at startup through RuntimeInitializeOnLoadMethod. Save writes every
 * value back and flushes PlayerPrefs. Stage completion is kept as a string with one character per
 * stage index.
 */
using UnityEngine;

public class SaveDataHolder : MonoBehaviour
{
    private static bool _isLoaded = false;
    private const string MusicVolumeKey = "MusicVolume";
    private const string SoundEffectsVolumeKey = "SoundEffectsVolume";     
    private const string ShowJoystickHelpKey = "ShowJoystickHelp";
    private const string ReachedStageIndexKey = "ReachedStageIndex";
    private const string CompleteStagesKey = "CompleteStages";
    private const string RtaModeKey = "RtaMode";
    /// <summary>
    /// A '0' character means the stage is not completed, and any other character counts as
    /// completed. The string is empty until Load or AddCompletedStage fills it.
    /// </summary>
    private static string _completedStageIndexes = "";

    public static string Language { get { return "Japanese"; } }
    public static int MusicVolume { get; set; }
    public static int SoundEffectsVolume { get; set; }
    public static bool ShowJoystickHelp { get; set; }
    public static int ReachedStageIndex { get; set; }
    public static bool IsStageCompleted(int stageIndex) 
    {
        // Indexes past the end of the string count as not completed, so the empty first-run value
        // means no stage is done.
        if (stageIndex >= _completedStageIndexes.Length)
        {
            return false;
        }
        return _completedStageIndexes[stageIndex] != '0'; 
    }

    public static bool IsRtaMode { get; set; }

    public static void AddCompletedStage(int stageIndex) 
    {
        // Pads the string with '0' up to MaxStageNumber characters, then marks the given stage.
        // With MaxStageNumber 2 and an empty string, padding gives "00" and AddCompletedStage(1)
        // then gives "01". An index at or beyond the padded length throws
        // IndexOutOfRangeException.
        for (int i = 0; i < Constant.MaxStageNumber; i++)
        {
            if (i >= _completedStageIndexes.Length)
            {
                _completedStageIndexes += '0';
            }
        }
        var chars = _completedStageIndexes.ToCharArray();
        chars[stageIndex] = '1';
        _completedStageIndexes = new string(chars);
    }

    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    public static void Unload()
    {
        _isLoaded = false;
    }

    public static void Load()
    {
        if (!_isLoaded)
        {
            // First-run defaults are volume 3 for music and sound effects, joystick help on,
            // reached stage 0, no completed stages and RtaMode off.
            MusicVolume = PlayerPrefs.GetInt(MusicVolumeKey, 3);
            SoundEffectsVolume = PlayerPrefs.GetInt(SoundEffectsVolumeKey, 3);
            // Any positive stored value counts as true.
            ShowJoystickHelp = (PlayerPrefs.GetInt(ShowJoystickHelpKey, 1) > 0);
            ReachedStageIndex = PlayerPrefs.GetInt(ReachedStageIndexKey, 0);
            _completedStageIndexes = PlayerPrefs.GetString(CompleteStagesKey, "");
            IsRtaMode = PlayerPrefs.GetInt(RtaModeKey, 0) != 0;
            _isLoaded = true;
        }
    } 

    public static void Save()
    {
        PlayerPrefs.SetInt(MusicVolumeKey, MusicVolume);
        PlayerPrefs.SetInt(SoundEffectsVolumeKey, SoundEffectsVolume);
        PlayerPrefs.SetInt(ShowJoystickHelpKey, ShowJoystickHelp ? 1 : 0);
        PlayerPrefs.SetInt(ReachedStageIndexKey, ReachedStageIndex);
        PlayerPrefs.SetString(CompleteStagesKey, _completedStageIndexes);
        PlayerPrefs.SetInt(RtaModeKey, IsRtaMode ? 1 : 0);
        PlayerPrefs.Save();
    }
}
