/*
 * Shows an ending screen and returns to the SexyTitle scene on the first Submit, mouse click,
 * Escape, Cancel or Player1_Pause input. Awake sets the language from save data, and Start fades
 * the screen in. Input is ignored while a fade is running and after the first press, so the fade
 * out to the title starts only once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TrialEnding : MonoBehaviour
{
    [SerializeField]
    private Localization _localization;

    [SerializeField]
    private SoundManager _soundManager;

    [SerializeField]
    private SceneFader _sceneFader;

    bool _ended;

    private void Awake()
    {
        SaveDataHolder.Load();
        _localization.CurrentLanguage = SaveDataHolder.Language;
    }

    private void Start()
    {
        _soundManager.Initialize();
        StartCoroutine(_sceneFader.FadeIn(Constant.FadeSeconds));
    }

    void Update()
    {
        HandleInput();
    }

    /// <summary>
    /// 入力を検知してタイトルへ戻ります。
    /// </summary>
    private void HandleInput()
    {
        if (_sceneFader.IsFading) return;

        if (_ended) return;

        if (Input.GetButtonDown("Submit") || Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Escape) || Input.GetButtonDown("Cancel") || Input.GetButtonDown("Player1_Pause"))
        {
            _ended = true;
            StartCoroutine(BacktoTitle());
        }
    }

    IEnumerator BacktoTitle()
    {
        yield return _sceneFader.FadeOut("SexyTitle", Constant.FadeSeconds);
    }
}
