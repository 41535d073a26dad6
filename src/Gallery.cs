/*
 * Runs the gallery scene: a three-column grid whose first two rows are gallery toggles and whose
 * third row is a back button. The cursor is driven by either player's axes, by Submit/Cancel, or
 * by mouse clicks. Start records which stages are completed, and only those images open; the
 * others play an error sound. _menuState switches between moving the cursor and viewing one
 * enlarged image, and every input path checks it before acting. Choosing back sets decided, which
 * stops all later input while the scene fades to the title.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Gallery : MonoBehaviour
{
	[SerializeField]
	private Localization _localization;

	[SerializeField]
	private SoundManager _soundManager;

	[SerializeField]
	private List<Toggle> _galleryButtons;

	[SerializeField]
	private Color _frameActiveColor;

	[SerializeField]
	private GameObject _showFrame;

	[SerializeField]
	private Image _showImage;

	[SerializeField]
	private Text _messageText;

	[SerializeField]
	private SceneFader _sceneFader;

	[SerializeField]
	private AudioClip _selectionChangedSound;

	[SerializeField]
	private AudioClip _decideSound;

	[SerializeField]
	private AudioClip _errorSound;

	[SerializeField]
	private Toggle _backButton;

	[SerializeField]
	private Text _situationText;

	/// <summary>
	/// Axis names for each of the two players; both players steer the same cursor.
	/// </summary>
	private readonly string[] verticalNames = new[] { "Player1_Vertical", "Player2_Vertical" };
	private readonly string[] horizontalNames = new[] { "Player1_Horizontal", "Player2_Horizontal" };

	/// <summary>
	/// Indices of stages completed in the save data; only these open an image.
	/// </summary>
	private HashSet<int> _galleryImageExists = new HashSet<int>();

	private enum AxisState { Idle, PlusMoving, MinusMoving }
	/// <summary>
	/// Last sampled state per axis. Comparing it with the new state each frame makes a held stick
	/// move the cursor once rather than every frame.
	/// </summary>
	private Dictionary<string, AxisState> axisUpDownState;
	private Dictionary<string, AxisState> axisLeftRightState;

	private enum MenuState { Selecting, ShowImage }
	private MenuState _menuState;

	private bool decided = false;
	/// <summary>
	/// Cursor position: rows 0 and 1 map to gallery toggles, and row 2 is the back button.
	/// </summary>
	private int _row;
	private int _column;

	private void Awake()
	{
		SaveDataHolder.Load();
		_localization.CurrentLanguage = SaveDataHolder.Language;
	}

	private void Start()
	{
		_soundManager.Initialize();
		_soundManager.PlayMusic(Constant.MusicSexy, 0);

		axisUpDownState = new Dictionary<string, AxisState>();
		axisLeftRightState = new Dictionary<string, AxisState>();
		foreach (var axisName in verticalNames)
		{
			// Sampling the axes here makes a stick that is already held when the scene starts
			// count as the previous state, so it does not move the cursor on the first frame.
			axisUpDownState[axisName] = UpdateAxisState(axisName);
		}
		foreach (var axisName in horizontalNames)
		{
			axisLeftRightState[axisName] = UpdateAxisState(axisName);
		}

		// Expects at least Constant.MaxStageNumber toggles. Each toggle's ImageItem hides its
		// placeholder when its stage is completed.
		for (int stageNumber = 0;stageNumber < Constant.MaxStageNumber; stageNumber++)
		{
			var imageItem = _galleryButtons[stageNumber].GetComponent<ImageItem>();
			bool galleryExists = SaveDataHolder.IsStageCompleted(stageNumber);
			if (galleryExists)
			{
				_galleryImageExists.Add(stageNumber);
			}
			imageItem.GalleryImageExists = galleryExists;
		}

		_showFrame.SetActive(false);
		StartCoroutine(_sceneFader.FadeIn(Constant.FadeSeconds));
	}

	void Update()
	{
		HandleInput();
	}

	void LateUpdate()
	{
		HandleClickInputs();
	}

	void HandleInput()
	{
		if (decided) return;

		bool directionPressed = false;
		foreach (var axisName in verticalNames)
		{
			AxisState state = axisUpDownState[axisName];
			AxisState newState = UpdateAxisState(axisName);
			axisUpDownState[axisName] = newState;
			// Only an Idle-to-moving edge counts. directionPressed lets only the first player's
			// edge move the cursor in a frame, while both axes still record their new state.
			if (!directionPressed && state == AxisState.Idle && newState != AxisState.Idle)
			{
				int vertical = 0;
				switch (newState)
				{
					case AxisState.PlusMoving:
						// Positive vertical input means up, which decreases _row.
						vertical = -1;
						break;
					case AxisState.MinusMoving:
						vertical = 1;
						break;
				}
				if (_menuState == MenuState.Selecting)
				{
					MoveCursor(vertical, 0);
					directionPressed = true;
				}
			}
		}

		// Reset so that a horizontal move can happen in the same frame as a vertical one.
		directionPressed = false;
		foreach (var axisName in horizontalNames)
		{
			AxisState state = axisLeftRightState[axisName];
			AxisState newState = UpdateAxisState(axisName);
			axisLeftRightState[axisName] = newState;
			if (!directionPressed && state == AxisState.Idle && newState != AxisState.Idle)
			{
				int horizontal = 0;
				switch (newState)
				{
					case AxisState.PlusMoving:
						horizontal = 1;
						break;
					case AxisState.MinusMoving:
						horizontal = -1;
						break;
				}
				if (_menuState == MenuState.Selecting)
				{
					MoveCursor(0, horizontal);
					directionPressed = true;
				}
			}
		}

		if (Input.GetButtonDown("Submit"))
		{
			switch (_menuState)
			{
				case MenuState.Selecting:
					// Rows 0 and 1 are gallery images; row 2 is the back button.
					if(_row < 2)
					{
						GallerySelected();
					}
					else
					{
						BackToTitle();
					}
					break;
				case MenuState.ShowImage:
					HideGalleryImage();
					break;
			}
		}

		if (Input.GetKeyDown(KeyCode.Escape) || Input.GetButtonDown("Cancel"))
		{
			switch (_menuState)
			{
				case MenuState.Selecting:
					BackToTitle();
					break;
				case MenuState.ShowImage:
					HideGalleryImage();
					break;
			}
		}
	}

	private void GallerySelected()
	{
		// Reads the toggle that is on rather than the cursor, so a mouse click also resyncs _row
		// and _column. For example, index 4 gives row 1, column 1.
		var currentSelection = _galleryButtons.FindIndex(x => x.isOn);
		_row = currentSelection / 3;
		_column = currentSelection % 3;

		if (_galleryImageExists.Contains(currentSelection))
		{
			var number = currentSelection + 1;
			// Text keys are 1-based: index 0 reads Situation.1.
			_messageText.text = Localization.Text(string.Format("Situation.{0}", number));
			ShowGalleryImage(currentSelection);
		}
		else
		{
			PlayBoopSound();
		}
	}

	/// <summary>
	/// Runs in LateUpdate on left-button release. The back button is tested before the gallery
	/// toggles, and in image view any click closes the image.
	/// </summary>
	void HandleClickInputs()
	{
		bool mouseLeftButtonUp = Input.GetMouseButtonUp(0);
		if (decided || !mouseLeftButtonUp)
		{
			return;
		}

		Vector2 mousePosition = Input.mousePosition;

		switch (_menuState)
		{
			case MenuState.Selecting:
				if (RectTransformUtility.RectangleContainsScreenPoint(_backButton.GetComponent<RectTransform>(), mousePosition))
				{
					BackToTitle();
				}
				else if (_galleryButtons.Exists(x => RectTransformUtility.RectangleContainsScreenPoint(x.GetComponent<RectTransform>(), mousePosition)))
				{
					GallerySelected();
				}
				break;
			case MenuState.ShowImage:
				HideGalleryImage();
				break;
		}
	}

	private void PlayDecideSound()
	{
		_soundManager.PlaySE(_decideSound, 0.75f);
	}

	private void PlaySelectionChangedSound()
	{
		_soundManager.PlaySE(_selectionChangedSound, 1f);
	}

	private void PlayBoopSound()
	{
		_soundManager.PlaySE(_errorSound, 1f);
	}

	private void MoveCursor(int moveY, int moveX)
	{
		// Mathf.Repeat wraps rows over 0 to 2. Moving up from row 0 gives Repeat(-1, 3) = 2, the
		// back button.
		_row = (int)Mathf.Repeat(_row + moveY, 3);
		bool backButtonSelected = _row == 2;

		// The column is kept while the back row is selected, so coming back restores the previous
		// column.
		if(!backButtonSelected)
		{
			_column = (int)Mathf.Repeat(_column + moveX, 3);
		}

		if (!backButtonSelected)
		{
			_galleryButtons[SelectedGalleryIndex()].isOn = true;
			PlaySelectionChangedSound();
		}

		SetToggleFrameVisible(!backButtonSelected);
		_backButton.isOn = backButtonSelected;
	}

	private void SetToggleFrameVisible(bool visible)
	{
		foreach (var toggle in _galleryButtons)
		{
			// Color.clear hides every frame while the back button or an enlarged image is active.
			toggle.graphic.color = visible ? _frameActiveColor : Color.clear;
		}
	}

	private int SelectedGalleryIndex()
	{
		// Row 1, column 2 gives index 5.
		return 3 * _row + _column;
	}

	AxisState UpdateAxisState(string axisName)
	{
		float value = Input.GetAxisRaw(axisName);
		// Dead zone of 0.8: smaller deflections count as Idle.
		if (value > +0.8f)
		{
			return AxisState.PlusMoving;
		}
		if (value < -0.8f)
		{
			return AxisState.MinusMoving;
		}
		return AxisState.Idle;
	}

	private void ShowGalleryImage(int index)
	{
		PlayDecideSound();
		SetToggleFrameVisible(false);
		_showImage.sprite = _galleryButtons[index].GetComponent<ImageItem>().GalleryImage.sprite;
		_showFrame.SetActive(true);
		_menuState = MenuState.ShowImage;
	}

	private void HideGalleryImage()
	{
		_showFrame.SetActive(false);
		SetToggleFrameVisible(true);
		_menuState = MenuState.Selecting;
	}

	private void BackToTitle()
	{
		// Set before the coroutine starts so that the input handlers ignore presses during the
		// 0.3-second delay and the fade.
		decided = true;
		StartCoroutine(ChangeSceneTo("SexyTitle"));
	}

	private IEnumerator ChangeSceneTo(string sceneName)
	{
		PlayDecideSound();
		yield return new WaitForSeconds(0.3f);

		StartCoroutine(_sceneFader.FadeOut(sceneName, Constant.FadeSeconds));
	}
}
