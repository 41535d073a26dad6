/*
 * Plays the ending. After a 1.2-second fade-in it shows localized messages one page at a time,
 * then the credits, then returns to the title scene. Update calls HandleInput, which sets the
 * _showNext flag; WaitNextInput waits for that flag and clears it, so each submit or left click
 * advances one page. An Escape, cancel or pause press at any point goes straight to the title, and
 * _decided then blocks all further input.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Ending : MonoBehaviour
{
	[SerializeField]
	private Localization _localization;

	[SerializeField]
	private SoundManager _soundManager;

	[SerializeField]
	private SceneFader _sceneFader;

	[SerializeField]
	private Text _messageText;

	[SerializeField]
	private GameObject _creditText;

	private bool _showNext;
	private bool _decided;

	private void Awake()
	{
		SaveDataHolder.Load();
		_localization.CurrentLanguage = SaveDataHolder.Language;
	}

	private void Start()
	{
		_soundManager.Initialize();

		_creditText.SetActive(false);
		_messageText.enabled = false;
		StartCoroutine(PlayEnding());
	}

	private void Update()
	{
		HandleInput();
	}

	private void HandleInput()
	{
		// Once back to the title is chosen, input stops: no page turns and no second fade starts.
		if (_decided)
		{
			return;
		}
		if (Input.GetButtonDown("Submit") || Input.GetMouseButtonDown(0))
		{
			_showNext = true;
		}

		if (Input.GetKeyDown(KeyCode.Escape) || Input.GetButtonDown("Cancel") || Input.GetButtonDown("Player1_Pause"))
		{
			StartCoroutine(BacktoTitle());
		}
	}

	private IEnumerator PlayEnding()
	{
		yield return StartCoroutine(_sceneFader.FadeIn(1.2f));

		// Drops presses made during the fade-in so that the first page is not skipped.
		_showNext = false;
		_messageText.enabled = true;

		string messages = Localization.Text("Ending.Messages");
		// Split() with no arguments breaks on whitespace, so each word of the localized text
		// becomes its own page.
		foreach (var message in messages.Split())
		{
			_messageText.text = message;
			yield return WaitNextInput();
		}

		_messageText.enabled = false;

		_creditText.SetActive(true);
		yield return WaitNextInput();
		yield return StartCoroutine(BacktoTitle());
	}

	private IEnumerator WaitNextInput()
	{
		while (!_showNext)
		{
			yield return null;
		}
		// Clearing the flag here means each press is used by one page only.
		_showNext = false;
	}

	private IEnumerator BacktoTitle()
	{
		// Setting this before the delay makes HandleInput ignore presses during the wait and the
		// fade.
		_decided = true;
		yield return new WaitForSeconds(0.3f);
		StartCoroutine(_sceneFader.FadeOut("SexyTitle", Constant.FadeSeconds));
	}
}
