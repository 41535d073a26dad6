/*
 * Runs the title screen, which has three menu pages: main, stage select and settings. Awake loads
 * save data and the language. Start applies the stored volumes, records the starting axis states,
 * shows the main page and clears the lap splits. Each frame, HandleInput turns axis edges from
 * either player into one cursor move and one left or right change, then handles Submit and Cancel
 * for the current page. Choosing a stage stores the static stage number, resets coins, may start
 * the speedrun timer, and fades to the Game scene. After that, the decided flag blocks all further
 * input.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using System.IO;

public class TitleController : MonoBehaviour
{
    /// <summary>
    /// メニュー項目の間隔
    /// </summary>
    public int MenuItemStep = 100;

    [SerializeField]
    private Localization _localization;

    [SerializeField]
    private SoundManager _soundManager;

    public StageManager StageManager;

    /// <summary>
    /// Main menu order matches the Submit cases: 0 starts at stage 1, 1 opens stage select, 2 opens
    /// settings, 3 quits.
    /// </summary>
    public List<Toggle> MenuButtons;

    /// <summary>
    /// Index 0 is the stage number row and index 1 is the back item.
    /// </summary>
    public List<Toggle> StageSelectButtons;

    /// <summary>
    /// Indices 0 and 1 adjust the VolumeControls with the same index, and index 2 is the back item.
    /// </summary>
    public List<Toggle> SettingsButtons;

    /// <summary>
    /// Toggle i stands for stage i + 1; the selected stage is whichever toggle is on.
    /// </summary>
    public List<Toggle> StageNumberToggles;

    /// <summary>
    /// Element 0 is music volume and element 1 is sound effect volume, matching the SaveDataHolder
    /// fields they are written to.
    /// </summary>
    public List<VolumeControl> VolumeControls;

    public GameObject MenuIcon;

    [SerializeField]
    private SceneFader _sceneFader;

    public AudioClip SelectionChangedSound;

    public AudioClip DecideSound;

    public Text VersionText;

    public LapSplit LapSplit;

    public GameObject MenuItems;

    public GameObject StageSelectItems;

    public GameObject SettingItems;

    [SerializeField]
    private Toggle _rtaCheckbox;

    /// <summary>
    /// Axes are reduced to three states, so that only a change from Idle counts as a press.
    /// </summary>
    enum AxisState { Idle, PlusMoving, MinusMoving };

    enum MenuState { Main, StageSelect, Settings };

    /// <summary>
    /// Both players' axes are polled, so either stick or its keys can drive the menu.
    /// </summary>
    private readonly string[] verticalNames = { "Player1_Vertical", "Player2_Vertical" };
    private readonly string[] horizontalNames = { "Player1_Horizontal", "Player2_Horizontal" };

    //現在のメニュー項目の状態
    MenuState menuState = MenuState.Main;

    /// <summary>
    /// 現在のメニュー状態
    /// </summary>
    private MenuState CurrentMenuState
    {
        get
        {
            return menuState;
        }
        // Changing page resets _menuIndex to 0 and shows only that page's items. Callers then call
        // MoveButtonSelected(0, ...) to move the icon and the toggle to the first item.
        set
        {
            menuState = value;
            bool mainActive = false, stageSelectActive = false, settingActive = false;
            switch (value)
            {
                case MenuState.Main:
                    mainActive = true;
                    break;
                case MenuState.StageSelect:
                    stageSelectActive = true;
                    break;
                case MenuState.Settings:
                    settingActive = true;
                    break;
            }
            _menuIndex = 0;
            MenuItems.SetActive(mainActive);
            MenuIcon.SetActive(mainActive);
            StageSelectItems.SetActive(stageSelectActive);
            SettingItems.SetActive(settingActive);
        }
    }

    private int _menuIndex;
    /// <summary>
    /// These hold the state each axis had last frame; comparing it with the new state makes a held
    /// stick move the cursor only once.
    /// </summary>
    private Dictionary<string, AxisState> axisUpDownState;
    private Dictionary<string, AxisState> axisLeftRightState;
    /// <summary>
    /// Icon position for item 0; every cursor position is an offset from this point.
    /// </summary>
    private Vector2 menuIconFirstPosition;

    private void Awake()
    {
        // Loading in Awake puts the saved values in place before Start reads the volumes and the
        // RTA flag.
        SaveDataHolder.Load();
        _localization.CurrentLanguage = SaveDataHolder.Language;
    }

    private void Start()
    {
        _soundManager.Initialize();

        VolumeControls[0].Volume = SaveDataHolder.MusicVolume;
        VolumeControls[1].Volume = SaveDataHolder.SoundEffectsVolume;

        _soundManager.PlayMusic(Constant.MusicTitle);

        VersionText.text = "Ver." + Application.version;
        StageManager.Load(Path.Combine("StageData", "title"));

        axisUpDownState = new Dictionary<string, AxisState>();
        axisLeftRightState = new Dictionary<string, AxisState>();
        
        // Seeding with the current states means a stick already held when the scene opens is not
        // taken as a new press.
        foreach (var name in verticalNames)
            axisUpDownState[name] = UpdateAxisState(name);

        foreach (var name in horizontalNames)
            axisLeftRightState[name] = UpdateAxisState(name);

        menuIconFirstPosition = MenuIcon.transform.position;

        // This goes through the setter, so page visibility and _menuIndex are set as well.
        CurrentMenuState = MenuState.Main;

        // The RTA checkbox appears only once ReachedStageIndex is at least 1.
        _rtaCheckbox.gameObject.SetActive(SaveDataHolder.ReachedStageIndex >= 1);
        _rtaCheckbox.isOn = SaveDataHolder.IsRtaMode;

        // Returning to the title always discards the static lap data from the previous run.
        HandleLapSplit();
    }

    private void HandleLapSplit()
    {
        LapSplit.ClearCount();
        LapSplit.HideCounts();
    }

    private void Update()
    {
        HandleInput();
    }

    bool decided = false;
    private void HandleInput()
    {
        // Once a stage is chosen, input is ignored for the rest of the delay and fade.
        if (decided) return;

        // メニュー項目選択切り替え
        // キーボードとジョイスティックの2つの場合がある
        bool menuChanged = false;
        foreach (var name in verticalNames)
        {
            var oldState = axisUpDownState[name];
            var newState = UpdateAxisState(name);
            axisUpDownState[name] = newState;

            // menuChanged limits the cursor to one move per frame, even if both players press at
            // once.
            if (!menuChanged && oldState == AxisState.Idle && newState != AxisState.Idle)
            {
                // Up (PlusMoving) lowers the index, because item 0 is at the top and the icon
                // moves down as the index grows.
                int moveY = 0;
                switch (newState)
                {
                    case AxisState.PlusMoving:
                        moveY = -1;
                        break;
                    case AxisState.MinusMoving:
                        moveY = 1;
                        break;
                }

                switch (CurrentMenuState)
                {
                    case MenuState.Main:
                        MoveButtonSelected(moveY, MenuButtons);
                        break;
                    case MenuState.StageSelect:
                        MoveButtonSelected(moveY, StageSelectButtons);
                        // The stage number backgrounds are visible only while the cursor is on row
                        // 0.
                        StageNumberBackVisible(_menuIndex < 1);
                        break;
                    case MenuState.Settings:
                        MoveButtonSelected(moveY, SettingsButtons);
                        break;
                }

                PlaySelectionChangedSound();
                menuChanged = true;
            }
        }

        bool settingsChanged = false;
        foreach (var name in horizontalNames)
        {
            var oldState = axisLeftRightState[name];
            var newState = UpdateAxisState(name);
            axisLeftRightState[name] = newState;

            if (!settingsChanged && oldState == AxisState.Idle && newState != AxisState.Idle)
            {
                int moveX = 0;
                switch (newState)
                {
                    case AxisState.PlusMoving:
                        moveX = 1;
                        break;
                    case AxisState.MinusMoving:
                        moveX = -1;
                        break;
                }

                // ChangeStageNumber itself returns for index 1, so only row 0 actually changes the
                // stage.
                if (CurrentMenuState == MenuState.StageSelect && _menuIndex <= 1)
                    // ステージ番号の切り替え対応
                    ChangeStageNumber(moveX);

                if (CurrentMenuState == MenuState.Settings && _menuIndex <= 2)
                    // 音量設定の上げ下げ対応
                    ChangeVolumeValue(moveX);

                // The cursor sound plays on any new horizontal press, even when nothing changes.
                PlaySelectionChangedSound();
                settingsChanged = true;
            }
        }

        if (Input.GetButtonDown("Submit"))
        {
            // 決定処理
            switch (CurrentMenuState)
            {
                case MenuState.Main:
                    switch (_menuIndex)
                    {
                        case 0:
                            // This is the only path that runs StartStage while the state is Main,
                            // so it is the only one that can start the RTA timer.
                            StartStage(1);
                            break;

                        case 1:
                            PlayDecideSound();
                            //「ステージを選ぶ」選択中なら「はじめから挑戦」を選択状態にする
                            MenuButtons[0].isOn = true;
                            // The state change resets the index to 0; MoveButtonSelected(0, ...)
                            // then moves the icon and the toggle to the first item.
                            CurrentMenuState = MenuState.StageSelect;
                            MoveButtonSelected(0, StageSelectButtons);
                            StageNumberBackVisible(true);
                            break;

                        case 2:
                            PlayDecideSound();
                            //「設定」選択中なら「はじめから挑戦」を選択状態にする
                            MenuButtons[0].isOn = true;
                            CurrentMenuState = MenuState.Settings;
                            MoveButtonSelected(0, SettingsButtons);
                            break;
                        case 3:
                            Application.Quit();
                            break;
                    }
                    break;
                case MenuState.StageSelect:
                    switch (_menuIndex)
                    {
                        case 0:
                            // The stage number is the 1-based position of the number toggle that
                            // is on.
                            var stageNumber = StageNumberToggles.FindIndex(x => x.isOn) + 1;
                            StartStage(stageNumber);
                            break;
                        case 1:
                            // Turning the first toggle back on leaves stage select with its first
                            // item highlighted for the next visit.
                            StageSelectButtons[0].isOn = true;
                            BackFromStageSelect();
                            break;
                    }
                    break;
                case MenuState.Settings: // 音量の値変更はAxis処理で行っている
                    if (_menuIndex == 2)
                    {
                        //「戻る」
                        SettingsButtons[0].isOn = true;
                        BackFromSettings();
                    }
                    break;
            }
        }

        // Escape or Cancel goes back one page; on the main page it does nothing.
        if (Input.GetKeyDown(KeyCode.Escape) || Input.GetButtonDown("Cancel"))
        {
            switch (CurrentMenuState)
            {
                case MenuState.Main:
                    break;
                case MenuState.StageSelect:
                    // ステージセレクト画面→メインメニュー
                    BackFromStageSelect();
                    break;
                case MenuState.Settings:
                    // 設定画面→メインメニュー
                    BackFromSettings();
                    break;
            }
        }
    }

    private void StartStage(int stageNumber)
    {
        GameController.StageNumber = stageNumber;
        ResultController.TotalCoins = 0;
        decided = true;
        // The speedrun timer runs only for a start from the main menu; a start from stage select
        // is not timed.
        if (SaveDataHolder.IsRtaMode && CurrentMenuState == MenuState.Main)
        {
            LapSplit.StartCount();
        }
        StartCoroutine(PlayStage());
    }

    private void ChangeStageNumber(int moveX)
    {
        // Only the stage number row, index 0, changes the stage.
        if (_menuIndex >= 1) return;

        // ステージ数をループさせる
        var newStage = (int)Mathf.Repeat(StageNumberToggles.FindIndex(x => x.isOn) + moveX, Constant.MaxStageNumber);
        // Mathf.Repeat wraps the index in both directions. For example, index 0 with moveX -1
        // becomes MaxStageNumber - 1, the last stage.
        StageNumberToggles[newStage].isOn = true;
    }

    private void StageNumberBackVisible(bool visible)
    {
        foreach (var item in StageNumberToggles)
        {
            // Black shows the toggle backgrounds and clear hides them.
            item.graphic.color = visible ? Color.black : Color.clear;
        }
    }

    private void ChangeVolumeValue(int moveX)
    {
        // Index 2 is the back item, which has no volume.
        if (_menuIndex >= 2) return;

        var volumeControl = VolumeControls[_menuIndex];
        volumeControl.AddVolumeCount(moveX);
        
        // 表示を更新した場合セーブデータにも書き込む
        SaveDataHolder.MusicVolume = VolumeControls[0].Volume;
        // Both values are saved each time, although only one of them changed.
        SaveDataHolder.SoundEffectsVolume = VolumeControls[1].Volume;
        SaveDataHolder.Save();
        // The new volume takes effect straight away, so the cursor sound is already heard at the
        // new level.
        ApplySoundVolumes();
    }

    /// <summary>
    /// 音量左右入力時に呼び出し
    /// </summary>
    private void ApplySoundVolumes()
    {
        // A step from 0 to 10 becomes a percentage before the ratio is applied. For example, step
        // 5 gives 100 * 5 / 10 = 50, times AdjustMusicVolumeRatio.
        _soundManager.MusicVolumePercent = (int)(100 * SaveDataHolder.MusicVolume / 10f * Constant.AdjustMusicVolumeRatio);     // 最大音量20%
        _soundManager.SeVolumePercent = (int)(100 * SaveDataHolder.SoundEffectsVolume / 10f * Constant.AdjustSeVolumeRatio); // 最大音量10%
    }

    /// <summary>
    /// 決定音を鳴らします
    /// </summary>
    private void PlayDecideSound()
    {
        _soundManager.PlaySE(DecideSound, 0.75f);
    }

    /// <summary>
    /// カーソル音を鳴らします
    /// </summary>
    private void PlaySelectionChangedSound()
    {
        _soundManager.PlaySE(SelectionChangedSound, 1f);
    }

    // ステージセレクトから戻った時処理
    private void BackFromStageSelect()
    {
        CurrentMenuState = MenuState.Main;
        MoveButtonSelected(0, MenuButtons);
    }

    /// <summary>
    /// 設定から戻る
    /// </summary>
    private void BackFromSettings()
    {
        CurrentMenuState = MenuState.Main;
        MoveButtonSelected(0, MenuButtons);
    }

    /// <summary>
    /// メニュー項目を移動する
    /// </summary>
    /// <param name="moveY">移動量</param>
    private void MoveButtonSelected(int moveY,List<Toggle> buttons)
    {
        // Adding Count before the modulo keeps the result non-negative. With 4 main buttons, index
        // 0 and a move of -1 gives (-1 + 4) % 4 = 3, which wraps to the last item. A move of 0
        // re-applies the current index.
        _menuIndex = _menuIndex + moveY;
        // あまりを使ってループさせる
        _menuIndex = ((_menuIndex + buttons.Count) % buttons.Count);
        buttons[_menuIndex].isOn = true;
        var scale = MenuIcon.transform.parent.localScale.x;
        // The icon steps down by MenuItemStep per item, scaled by the parent's x scale.
        MenuIcon.transform.position = menuIconFirstPosition + Vector2.down * MenuItemStep * _menuIndex * scale;
    }

    private AxisState UpdateAxisState(string axisName)
    {
        var axisValue = Input.GetAxisRaw(axisName);
        // Readings between -0.8 and 0.8 count as Idle, so slight stick tilts do not move the
        // cursor.
        if (axisValue > 0.8f) return AxisState.PlusMoving;
        if (axisValue < -0.8f) return AxisState.MinusMoving;
        return AxisState.Idle;
    }

    IEnumerator PlayStage()
    {
        PlayDecideSound();
        // The short wait lets the decide sound start before the scene fades.
        yield return new WaitForSeconds(0.3f);
        StartCoroutine(_sceneFader.FadeOut("Game", 0.5f));
    }

    /// <summary>
    /// The choice is saved at once; StartStage reads SaveDataHolder.IsRtaMode when a run begins.
    /// </summary>
    public void RtaToggleChanged()
    {
        SaveDataHolder.IsRtaMode = _rtaCheckbox.isOn;
        SaveDataHolder.Save();
    }
}
