/*
 * Runs the title screen: Awake loads saved data, and Start restores volumes, starts the title
 * music, reads the initial axis positions for both players, shows the main panel and shows the RTA
 * checkbox only once every stage is completed. Each frame, Update turns axis edges and
 * Submit/Cancel into cursor moves or actions, and LateUpdate does the same for left-click
 * releases. _menuIndex is shared by all panels and is reset to 0 whenever CurrentMenuState
 * changes. Choosing a stage or the gallery sets decided, which stops both input paths while the
 * scene fades. Volume changes are written to SaveDataHolder and saved at once.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SexyTitle : MonoBehaviour
{
    /// <summary>
    /// Distance between menu rows, scaled by the parent's x scale in UpdateCursorIconPosition; with
    /// step 100, row 2 and scale 0.5 the cursor sits 100 units below row 0.
    /// </summary>
    public int MenuItemStep = 100;

    [SerializeField] private Localization _localization;
    [SerializeField] private SoundManager _soundManager;
    /// <summary>
    /// The input code depends on list positions: index 1 of _stageSelectButtons and index 2 of
    /// _settingsButtons are the back entries, and settings rows 0 and 1 match _volumeControls 0
    /// (music) and 1 (sound effects).
    /// </summary>
    [SerializeField] public List<Toggle> _menuButtons;
    [SerializeField] public List<Toggle> _stageSelectButtons;
    [SerializeField] public List<Toggle> _settingsButtons;
    [SerializeField] public List<Toggle> _stageNumberToggles;
    [SerializeField] public List<VolumeControl> _volumeControls;
    [SerializeField] public GameObject _menuIcon;
    [SerializeField] public SceneFader _sceneFader;
    [SerializeField] public AudioClip _selectionChangedSound;
    [SerializeField] public AudioClip _decideSound;
    [SerializeField] public Text _versionText;
    [SerializeField] public LapSplit _lapSplit;
    [SerializeField] public GameObject _menuItems;
    [SerializeField] public GameObject _stageSelectItems;
    [SerializeField] public GameObject _settingItems;
    [SerializeField] private Toggle _rtaCheckbox;

    /// <summary>
    /// One axis reading reduced to three states, compared with the previous frame's reading to
    /// detect a fresh push.
    /// </summary>
    private enum AxisState
    {
        Idle,
        PlusMoving,
        MinusMoving,
    }

    /// <summary>
    /// Same order as the plain case numbers in ExecuteSelectedMenuItem.
    /// </summary>
    private enum MenuItems
    {
        Start,
        StageSelect,
        Gallery,
        Settings,
        Quit,
    }

    /// <summary>
    /// Gallery has no panel in the CurrentMenuState setter, so setting it would hide all three
    /// panels.
    /// </summary>
    private enum MenuState
    {
        Main,
        StageSelect,
        Gallery,
        Settings,
    }

    /// <summary>
    /// Both players' sticks drive the same menu.
    /// </summary>
    private readonly string[] verticalNames = { "Player1_Vertical", "Player2_Vertical" };
    private readonly string[] horizontalNames = { "Player1_Horizontal", "Player2_Horizontal" };

    private MenuState menuState;
    private int _menuIndex;

    /// <summary>
    /// Last state per axis name; Start seeds them, so a stick already held at load is not taken as
    /// a new push.
    /// </summary>
    private Dictionary<string, AxisState> axisUpDownState;
    private Dictionary<string, AxisState> axisLeftRightState;

    /// <summary>
    /// World position of the cursor at row 0, captured in Start before any move.
    /// </summary>
    private Vector2 menuIconFirstPosition;

    /// <summary>
    /// Once true, HandleInput and HandleClickInputs return at once, so nothing else can be chosen
    /// during the fade.
    /// </summary>
    private bool decided = false;
    /// <summary>
    /// Set by a command-line flag in HandleLapSplit, then combined with the saved flag in
    /// StartStage.
    /// </summary>
    private bool isRtaMode = false;

    void Awake()
    {
        // Must run before Start reads volumes and the RTA flag from SaveDataHolder; Unity calls
        // Awake first.
        SaveDataHolder.Load();
        _localization.CurrentLanguage = SaveDataHolder.Language;
    }

    // Start is called before the first frame update
    void Start()
    {
        _soundManager.Initialize();

        _volumeControls[0].Volume = SaveDataHolder.MusicVolume;
        _volumeControls[1].Volume = SaveDataHolder.SoundEffectsVolume;

        _soundManager.PlayMusic(Constant.MusicTitle, 0);

        _versionText.text = "Ver." + Application.version;

        axisUpDownState = new Dictionary<string, AxisState>();
        axisLeftRightState = new Dictionary<string, AxisState>();

        foreach (var v in verticalNames)
        {
            axisUpDownState[v] = UpdateAxisState(v);
        }

        foreach (var h in horizontalNames)
        {
            axisLeftRightState[h] = UpdateAxisState(h);
        }

        menuIconFirstPosition = _menuIcon.transform.position;
        // The setter shows only the main panel and zeroes _menuIndex.
        CurrentMenuState = MenuState.Main;

        // Stops at the first uncompleted stage; the checkbox appears only if stages 0 through
        // MaxStageNumber-1 are all completed.
        var allCompleted = true;
        for (var i = 0; i < Constant.MaxStageNumber; i++)
        {
            if(SaveDataHolder.IsStageCompleted(i) == false)
            {
                allCompleted = false;
                break;
            }
        }
        _rtaCheckbox.gameObject.SetActive(allCompleted);
        _rtaCheckbox.isOn = SaveDataHolder.IsRtaMode;

        // Endless spin of the cursor icon: one full turn every 6 seconds at constant speed.
        _menuIcon.transform.DOLocalRotate(new Vector3(0, 0, -360), 6, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1, LoopType.Restart);

        HandleLapSplit();
    }

    private void HandleLapSplit()
    {
        _lapSplit.ClearCount();
        _lapSplit.HideCounts();

        // An argument equal to "--rta" in any letter case turns RTA mode on for this run only; it
        // is not saved.
        foreach (var arg in System.Environment.GetCommandLineArgs())
        {
            if (arg.ToLower() == "--rta")
            {
                isRtaMode = true;
                break;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        HandleInput();
    }

    private void LateUpdate()
    {
        HandleClickInputs();
    }

    private void HandleInput()
    {
        if (decided)
        {
            return;
        }

        // Only the first player whose axis leaves Idle this frame moves the cursor, but every axis
        // state is still stored, so a second push in the same frame does not fire on a later
        // frame.
        var verticalMoved = false;
        foreach (var v in verticalNames)
        {
            var oldState = axisUpDownState[v];
            var newState = UpdateAxisState(v);
            axisUpDownState[v] = newState;

            if (!verticalMoved)
            {
                // Edge trigger: a held stick moves one row; it must drop back to within ±0.8
                // before it can move again.
                if (oldState == AxisState.Idle && newState != AxisState.Idle)
                {
                    var y = 0;
                    switch (newState)
                    {
                        // A positive vertical axis means up, which is the row above, so the index
                        // goes down by one.
                        case AxisState.PlusMoving:
                            y = -1;
                            break;
                        case AxisState.MinusMoving:
                            y = 1;
                            break;
                    }

                    switch (CurrentMenuState)
                    {
                        case MenuState.Main:
                            MoveButtonSelected(y, _menuButtons);
                            break;
                        case MenuState.StageSelect:
                            MoveButtonSelected(y, _stageSelectButtons);
                            // Stage numbers get their gray backing only while row 0, the number
                            // row, is selected.
                            StageNumberBackVisible(_menuIndex < 1);
                            break;
                        case MenuState.Settings:
                            MoveButtonSelected(y, _settingsButtons);
                            break;
                    }
                    PlaySelectionChangedSound();
                    verticalMoved = true;
                }
            }
        }

        var horizontalMoved = false;
        foreach (var h in horizontalNames)
        {
            var oldState = axisLeftRightState[h];
            var newState = UpdateAxisState(h);
            axisLeftRightState[h] = newState;

            if (!horizontalMoved)
            {
                if (oldState == AxisState.Idle && newState != AxisState.Idle)
                {
                    var x = 0;
                    switch (newState)
                    {
                        case AxisState.PlusMoving:
                            x = 1;
                            break;
                        case AxisState.MinusMoving:
                            x = -1;
                            break;
                    }

                    // ChangeStageNumber acts only on row 0 and ChangeVolumeValue only on rows 0
                    // and 1; each checks this itself.
                    if (CurrentMenuState == MenuState.StageSelect && _menuIndex <= 1)
                    {
                        ChangeStageNumber(x);
                    }
                    if (CurrentMenuState == MenuState.Settings && _menuIndex <= 2)
                    {
                        ChangeVolumeValue(x);
                    }
                    // The sound plays on any horizontal push, even where nothing changes.
                    PlaySelectionChangedSound();
                    horizontalMoved = true;
                }
            }
        }

        if (Input.GetButtonDown("Submit"))
        {
            if (CurrentMenuState == MenuState.Main)
            {
                ExecuteSelectedMenuItem(_menuIndex);
            }
            else if (CurrentMenuState == MenuState.StageSelect)
            {
                switch (_menuIndex)
                {
                    case 0:
                        StartSelectedStage();
                        break;
                    case 1:
                        // Puts the stage-select highlight back on its first row, so the next visit
                        // starts there.
                        _stageSelectButtons[0].isOn = true;
                        BackFromStageSelect();
                        break;
                }
            }
            else if (_menuIndex == 2)
            {
                _settingsButtons[0].isOn = true;
                BackFromSettings();
            }
        }

        // The main panel ignores cancel; only the sub panels go back.
        if (Input.GetKeyDown(KeyCode.Escape) || Input.GetButtonDown("Cancel"))
        {
            switch (CurrentMenuState)
            {
                case MenuState.StageSelect:
                    BackFromStageSelect();
                    break;
                case MenuState.Settings:
                    BackFromSettings();
                    break;
            }
        }
    }

    private void ExecuteSelectedMenuItem(int index)
    {
        switch(index)
        {
            case 0:
                StartButtonClicked();
                break;
            case 1:
                StageSelectClicked();
                break;
            case 2:
                GalleryButtonClicked();
                break;
            case 3:
                SettingsClicked();
                break;
            case 4:
                QuitButtonClicked();
                break;
        }
    }

    private void StartSelectedStage()
    {
        // Toggles are 0-based and stages are 1-based, so the third toggle starts stage 3; if no
        // toggle is on, FindIndex gives -1 and stage 0 is passed.
        var stageNumber = _stageNumberToggles.FindIndex(x => x.isOn);
        StartStage(stageNumber + 1);
    }

    /// <summary>
    /// Called from LateUpdate, after every Update of the frame, so it reads toggle states already
    /// set by the same click.
    /// </summary>
    private void HandleClickInputs()
    {
        // As with the keys, a choice already made stops the mouse too.
        if (decided || !Input.GetMouseButtonUp(0))
        {
            return;
        }

        var p = Input.mousePosition;

        switch (CurrentMenuState)
        {
            case MenuState.Main:
                foreach (var menuButton in _menuButtons)
                {
                    if (RectTransformUtility.RectangleContainsScreenPoint(
                        menuButton.GetComponent<RectTransform>(), p))
                    {
                        // The index comes from whichever toggle is now on, not from the loop
                        // position.
                        _menuIndex = _menuButtons.FindIndex(x => x.isOn);
                        UpdateCursorIconPosition();
                        ExecuteSelectedMenuItem(_menuIndex);
                    }
                }
                break;
            case MenuState.StageSelect:
                // The back button is tested first; the break leaves the switch, so the stage
                // toggles are not tested.
                if (RectTransformUtility.RectangleContainsScreenPoint(
                    _stageSelectButtons[1].GetComponent<RectTransform>(), p))
                {
                    BackFromStageSelect();
                    break;
                }
                foreach (var stageNumberButton in _stageNumberToggles)
                {
                    if (RectTransformUtility.RectangleContainsScreenPoint(
                        stageNumberButton.GetComponent<RectTransform>(), p))
                    {
                        StartSelectedStage();
                    }
                }
                break;
            case MenuState.Settings:
                // Only the back row reacts here; the volume rows use MusicVolumeChanged and
                // SoundEffectVolumeChanged.
                if (RectTransformUtility.RectangleContainsScreenPoint(
                    _settingsButtons[2].GetComponent<RectTransform>(), p))
                {
                    BackFromSettings();
                }
                break;
        }
    }

    private void StartStage(int stageNumber)
    {
        // Static fields carry the stage and a fresh coin total into the next scene.
        GameController.StageNumber = stageNumber;

        ResultController.TotalCoins = 0;

        decided = true;

        // Either the command-line flag or the saved checkbox enables RTA mode, but the split count
        // starts only from the main panel's Start item, not from stage select.
        isRtaMode |= SaveDataHolder.IsRtaMode;
        _rtaCheckbox.gameObject.SetActive(false);
        if (isRtaMode && (CurrentMenuState == MenuState.Main))
        {
            _lapSplit.StartCount();
        }

        StartCoroutine(PlayStage());
    }

    private void ChangeStageNumber(int moveX)
    {
        if (_menuIndex >= 1)
        {
            return;
        }
        // Mathf.Repeat wraps in both directions: with 5 stages, 4 + 1 gives 0 and 0 - 1 gives 4.
        var stageNumber = (int)Mathf.Repeat(_stageNumberToggles.FindIndex(x => x.isOn) + moveX, Constant.MaxStageNumber);
        _stageNumberToggles[stageNumber].isOn = true;
    }

    private void StageNumberBackVisible(bool visible)
    {
        foreach (var toggle in _stageNumberToggles)
        {
            // Gray 96/255 backing when visible, fully transparent otherwise.
            toggle.graphic.color = visible ? new Color(96 / 255f, 96 / 255f, 96 / 255f) : Color.clear;
        }
    }

    private void ChangeVolumeValue(int moveX)
    {
        if (_menuIndex >= 2)
        {
            return;
        }
        // Called with moveX 0 by the click handlers; it then only re-reads both controls, saves
        // them and reapplies the volumes.
        _volumeControls[_menuIndex].AddVolumeCount(moveX);
        SaveDataHolder.MusicVolume = _volumeControls[0].Volume;
        SaveDataHolder.SoundEffectsVolume = _volumeControls[1].Volume;
        SaveDataHolder.Save();
        ApplySoundVolumes();
    }

    private void ApplySoundVolumes()
    {
        // Saved level divided by 10, as a percent, times a ratio; level 7 with ratio 1 gives 70.
        // The cast drops any fraction.
        _soundManager.MusicVolumePercent = (int)(100f * SaveDataHolder.MusicVolume / 10f * Constant.AdjustMusicVolumeRatio);
        _soundManager.SeVolumePercent = (int)(100f * SaveDataHolder.SoundEffectsVolume / 10f * Constant.AdjustSeVolumeRatio);
    }

    private void PlayDecideSound()
    {
        _soundManager.PlaySE(_decideSound, 0.75f);
    }

    private void PlaySelectionChangedSound()
    {
        _soundManager.PlaySE(_selectionChangedSound, 1f);
    }

    /// <summary>
    /// The setter has zeroed _menuIndex, so a move of 0 highlights the first main item and puts the
    /// cursor on row 0.
    /// </summary>
    private void BackFromStageSelect()
    {
        CurrentMenuState = MenuState.Main;
        MoveButtonSelected(0, _menuButtons);
    }

    private void BackFromSettings()
    {
        CurrentMenuState = MenuState.Main;
        MoveButtonSelected(0, _menuButtons);
    }

    /// <summary>
    /// The setter stores the state, zeroes _menuIndex and shows only the matching panel; the cursor
    /// icon is shown only with the main panel.
    /// </summary>
    private MenuState CurrentMenuState
    {
        get
        {
            return menuState;
        }
        set
        {
            menuState = value;

            var toggleMainMenuItems = false;
            var toggleStageSelectItems = false;
            var toggleSettingItems = false;

            switch (value)
            {
                case MenuState.Main:
                    toggleMainMenuItems = true;
                    break;
                case MenuState.StageSelect:
                    toggleStageSelectItems = true;
                    break;
                case MenuState.Settings:
                    toggleSettingItems = true;
                    break;
            }

            _menuIndex = 0;

            _menuItems.SetActive(toggleMainMenuItems);
            _menuIcon.SetActive(toggleMainMenuItems);
            _stageSelectItems.SetActive(toggleStageSelectItems);
            _settingItems.SetActive(toggleSettingItems);
        }
    }

    /// <summary>
    /// Wraps both ways: with 5 buttons at index 0, a move of -1 gives (-1 + 5) % 5 = 4. Only steps
    /// smaller than the list length wrap this way.
    /// </summary>
    private void MoveButtonSelected(int moveY, List<Toggle> buttons)
    {
        _menuIndex += moveY;
        _menuIndex = (_menuIndex + buttons.Count) % buttons.Count;
        buttons[_menuIndex].isOn = true;
        UpdateCursorIconPosition();
    }

    private void UpdateCursorIconPosition()
    {
        // The parent's x scale turns the row step into world units.
        var scale = _menuIcon.transform.parent.localScale.x;
        _menuIcon.transform.position = menuIconFirstPosition + (Vector2.down * MenuItemStep * _menuIndex * scale);
    }

    private AxisState UpdateAxisState(string axisName)
    {
        // Raw axis value with no smoothing; readings within ±0.8 count as Idle.
        var v = Input.GetAxisRaw(axisName);
        if (v > 0.8f)
        {
            return AxisState.PlusMoving;
        }
        if (v < -0.8f)
        {
            return AxisState.MinusMoving;
        }
        return AxisState.Idle;
    }

    /// <summary>
    /// Plays the decide sound, waits 0.3 seconds so it can be heard, then starts the fade that
    /// loads the scene.
    /// </summary>
    private IEnumerator ChangeSceneTo(string sceneName)
    {
        PlayDecideSound();
        yield return new WaitForSeconds(0.3f);

        StartCoroutine(_sceneFader.FadeOut(sceneName, Constant.FadeSeconds));
    }

    private IEnumerator PlayStage()
    {
        // Yielding the nested IEnumerator runs ChangeSceneTo inside this coroutine.
        yield return ChangeSceneTo("Game");
    }

    public void StartButtonClicked()
    {
        // Start always begins at stage 1.
        StartStage(1);
    }

    public void StageSelectClicked()
    {
        PlayDecideSound();
        // Puts the main highlight back on its first row for when the player returns.
        _menuButtons[0].isOn = true;
        CurrentMenuState = MenuState.StageSelect;
        MoveButtonSelected(0, _stageSelectButtons);
        StageNumberBackVisible(true);
    }

    public void GalleryButtonClicked()
    {
        // Set before the 0.3 second wait, so input stops at once.
        decided = true;
        StartCoroutine(ChangeSceneTo("Gallery"));
    }

    public void SettingsClicked()
    {
        PlayDecideSound();
        _menuButtons[0].isOn = true;
        CurrentMenuState = MenuState.Settings;
        MoveButtonSelected(0, _settingsButtons);
    }

    public void QuitButtonClicked()
    {
        Application.Quit();
    }

    public void MusicVolumeChanged()
    {
        // Points _menuIndex at the music row so ChangeVolumeValue saves the value the click has
        // just changed.
        _menuIndex = 0;
        _settingsButtons[0].isOn = true;
        ChangeVolumeValue(0);
        PlaySelectionChangedSound();
    }

    public void SoundEffectVolumeChanged()
    {
        // Same as MusicVolumeChanged, but for the sound-effects row.
        _menuIndex = 1;
        _settingsButtons[1].isOn = true;
        ChangeVolumeValue(0);
        PlaySelectionChangedSound();
    }

    public void RtaToggleChanged()
    {
        // Saved at once; StartStage reads it from SaveDataHolder when a stage begins.
        SaveDataHolder.IsRtaMode = _rtaCheckbox.isOn;
        SaveDataHolder.Save();
    }
}
