/*
 * Holds game-wide constants: scene names, music track indexes, the fade duration in seconds, stage
 * and coin limits, volume scaling ratios, grid ratios and two fixed positions. The two Vector3
 * values are static readonly rather than const because C# allows const only for built-in types
 * such as numbers and strings. SoundManager multiplies the saved volumes by the music and
 * sound-effect ratios.
 */
using UnityEngine;

public static class Constant
{
    public const string ApplicationName = "SexyMW";
    public const string DevelopmentMapDataDirectory = "..\\stage_data";
    public const string TitleScene = "SexyTitle";
    public const string GalleryScene = "Gallery";
    public const string GameScene = "Game";
    public const string ResultScene = "Result";
    public const string EndingScene = "TrialEnding";
    public const int MusicTitle = 0;
    public const int MusicGame = 1;
    public const int MusicSexy = 2;
    public const float FadeSeconds = 0.3f;
    /// <summary>
    /// The number of stages; SaveDataHolder pads the completed-stage string to this length.
    /// </summary>
    public const int MaxStageNumber = 2;
    public const int MaxStageCoins = 4;
    public const float MasterVolumeValue = 0.2f;
    public const float AdjustMusicVolumeRatio = 0.2f;
    public const float AdjustJingleVolumeRatio = 0.5f;
    public const float AdjustSeVolumeRatio = 0.1f;
    public const float GridRatioX = 1.0f;
    public const float GridRatioY = 0.75f;
    public static readonly Vector3 InvalidPosition = new Vector3(-1, -1, -1);
    public static readonly Vector3 CameraOffset = new Vector3(0, -0.3f, 0);
}
