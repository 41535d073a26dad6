/*
 * Runs a stage. Awake loads the stage data for the static StageNumber and sets up that stage's
 * window gimmick, and Update keeps the coin counter and the gimmick in step each frame. The
 * gimmicks read desktop window rectangles through WindowRects. Stage 1 turns the game window's
 * horizontal motion into movement of damage balls and lets a push button nudge the window right.
 * Stage 2 places a scaffold under every other listed window. _pixelPerView converts pixels to
 * world units for both; other stage numbers get no gimmick.
 */
using DG.Tweening;
using MoreMountains.CorgiEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using WindowRects;

public class GameController : MonoBehaviour
{
	public static int StageNumber { get; set; }
	public static int CurrentCoins { get; private set; }

	[SerializeField]
	private Localization _localization;

	[SerializeField]
	private SoundManager _soundManager;

	public MwLevelManager MwLevelManager;
	public StageManager StageManager;
	public CoinCounter CoinCounter;

	[SerializeField]
	private PushButton _pushButton;
	public SceneFader SceneFader;

	public GameObject WindowScaffoldPrefab;
	private GameManager GameManager;

	[SerializeField]
	private GameObject _water;

	/// <summary>
	/// Runs before the first scene loads, so stages start at 1.
	/// </summary>
	[RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType.BeforeSceneLoad)]
	static void Unload()
	{
		StageNumber = 1;
	}

	void Awake()
	{
		GameManager = GameObject.Find("GameManager").GetComponent<GameManager>();

		SaveDataHolder.Load();
		_localization.CurrentLanguage = SaveDataHolder.Language;

		_waterOriginalPosition = _water.transform.position;
		_water.SetActive(false);

		this.StageManager.Enemies = new List<GameObject>();
		// {0:00} zero-pads the number, so stage 3 loads StageData/stage_03.
		this.StageManager.Load(Path.Combine("StageData", string.Format("stage_{0:00}", StageNumber)));
		InitializeGimmick();

		// Orthographic size is half the view height in world units, so this gives pixels per world
		// unit. A 720-pixel screen with size 5 gives 72.
		_pixelPerView = Screen.height / 2.0f / Camera.main.orthographicSize;
	}

	public List<HintItem> HintItems;

	public LapSplit LapSplit;

	void Start()
	{
		_soundManager.Initialize();
		_soundManager.PlayMusic(Constant.MusicGame, 0);

		// Adding the negative of the current points resets the score to zero.
		GameManager.AddPoints(-GameManager.Points);

		InitializeHintMessages(StageNumber);

		// Only the first hint starts usable; each HintItem enables its NextHintItem once it is
		// unlocked.
		HintItems[0].ButtonEnable = true;
		HintItems[1].ButtonEnable = false;
		HintItems[2].ButtonEnable = false;

		StartCoroutine(HideKeyHelp());
	}

	[SerializeField]
	private GameObject _escapeHelp;

	IEnumerator HideKeyHelp()
	{
		yield return new WaitForSeconds(5.0f);
		_escapeHelp.SetActive(false);
	}

	void Update()
	{
		UpdateCoinCounts();
		UpdateStageGimmick();
	}

	float _pixelPerView;
	Vector2? _previousWindowPosition;
	bool _buttonPushed;

	void UpdateCoinCounts()
	{
		int coins = GameManager.Points;
		CurrentCoins = coins;
		this.CoinCounter.Count = coins;
	}

	public void ExitScene()
	{
		// global:: selects the LapSplit type, because the LapSplit field shadows that name inside
		// this class.
		global::LapSplit.LapTimes[StageNumber] = DateTime.Now;

		TearDownStageGimmick();

		_soundManager.FadeOutMusic(0.6f);
	}

	public void BackToTitle()
	{
		var character = this.MwLevelManager.Players[0];
		// The player is switched to AI, paused and frozen before the engine pause event, so it
		// cannot act during the fade.
		character.CharacterType = Character.CharacterTypes.AI;
		character.GetComponent<CharacterPause>().PauseCharacter();
		character.GetComponent<Character>().Freeze();
		CorgiEngineEvent.Trigger(CorgiEngineEventTypes.TogglePause, null);

		StartCoroutine(this.SceneFader.FadeOut("SexyTitle", Constant.FadeSeconds));
	}

	private void HandlePushButton()
	{
		var character = this.MwLevelManager.Players[0];
		if (character != null)
		{
			_pushButton.UpdateState(character);
		}
		// _buttonPushed is true only on the first frame of a press, while elapsed time is still
		// zero. Holding the button keeps adding to _buttonPushedElapsed, and letting go resets it.
		_buttonPushed = _pushButton.Pushed && _buttonPushedElapsed <= 0f;
		if (_pushButton.Pushed)
		{
			_buttonPushedElapsed += Time.deltaTime;
		}
		else
		{
			_buttonPushedElapsed = 0.0f;
		}
	}

	void InitializeGimmick()
	{
		// Clears any window filters before the stage adds its own.
		WindowRects.WindowRects.ClearFilters();
		switch (StageNumber)
		{
			case 1:
				InitializeAffectDamageBall();
				break;
			case 2:
				InitializeCreateScaffold();
				break;
		}
	}

	void UpdateStageGimmick()
	{
		HandlePushButton();
		switch (StageNumber)
		{
			case 1:
				AffectDamageBall();
				break;
			case 2:
				CreateScaffold();
				break;
		}
	}

	void TearDownStageGimmick()
	{
		switch (StageNumber)
		{
		}
	}

	Vector2? UpdateSingleWindow(List<WindowRects.WindowRects.Window> rects)
	{
		if (rects.Count > 0)
		{
			// Only the first rectangle is used, and its top-left corner stands for the window
			// position.
			return new Vector2(rects[0].Left, rects[0].Top);
		}
		return null;
	}

	private void InitializeHintMessages(int stageNumber)
	{
		for(int hintNumber = 0; hintNumber < 3; hintNumber++)
		{
			HintItems[hintNumber].SetMessage(Localization.Text(string.Format("Hint.{0}-{1}", stageNumber, hintNumber + 1)));
		}
	}

	void InitializeAffectDamageBall()
	{
		// Stage 1 tracks windows of class UnityWndClass. The position found now is the baseline
		// for the first ball movement.
		WindowRects.WindowRects.AddFindClassName("UnityWndClass");
		var rects = WindowRects.WindowRects.Rects;
		_previousWindowPosition = UpdateSingleWindow(rects);
	}
	void AffectDamageBall()
	{
		// Holding the push button for more than 2 seconds releases it.
		if(_buttonPushedElapsed > 2f)
		{
			_pushButton.Release();
		}

		var rects = WindowRects.WindowRects.Rects;
		if (rects.Count <= 0)
		{
			return;
		}
		if (_buttonPushed)
		{
			var rect = rects[0];
			var windowRight = rect.Left + rect.Width;
			// The window is shifted right by one world unit's worth of pixels, but only while its
			// right edge lies left of ScreenRects.ScreenRect(0, 0).X.
			if (windowRight < ScreenRects.ScreenRect(0, 0).X)
			{
				Window.Move((int)(rect.Left + _pixelPerView), (int)rect.Top, (int)rect.Width, (int)rect.Height);
			}
		}
		var position = UpdateSingleWindow(rects);
		if (position == null)
		{
			return;
		}

		// The first position seen moves nothing; window motion in pixels becomes ball motion in world
		// units, opposite in direction.
		var dx = position.Value.x - _previousWindowPosition.GetValueOrDefault(position.Value).x;

		foreach(var item in this.StageManager.Enemies)
		{
			if(item.name == "DamageBall(Clone)")
			{
				// Unity names instantiated copies with a (Clone) suffix, so this matches spawned
				// DamageBall objects. At 72 px per unit, a window moving 144 px right shifts each
				// ball 2 units left.
				item.transform.position += Vector3.right * -dx / _pixelPerView;
			}
		}

		// Stored as the baseline for the next frame's delta.
		_previousWindowPosition = position;
	}

	List<WindowScaffold> scaffolds;
	PuppetMaster puppetMaster;
	WindowWaterHeight _windowWaterHeight;

	void InitializeCreateScaffold()
	{
		// Stage 2 skips windows of these two class names.
		WindowRects.WindowRects.AddIgnoreClassName("Windows.UI.Core.CoreWindow");
		WindowRects.WindowRects.AddIgnoreClassName("ApplicationFrameWindow");
		scaffolds = new List<WindowScaffold>();
	}

	Vector3 _waterOriginalPosition;
	WaterFaller _waterFaller;

	[SerializeField]
	AudioClip _waterSound;

	float _buttonPushedElapsed;
	void CreateScaffold()
	{
		List<WindowRects.WindowRects.Window> rects = WindowRects.WindowRects.Rects;
		int index = -1;
		Vector2 position = new Vector2();
		for (int i = 0; i < rects.Count; i++)
		{
			WindowRects.WindowRects.Window rect = rects[i];
			// Finds the game's own window by class and title. Its top-left corner becomes the
			// origin for placing scaffolds.
			if (rect.ClassName == "UnityWndClass" && rect.Name == "SexyMW")
			{
				position = new Vector2(rect.Left, rect.Top);
				index = i;
				break;
			}
		}

		if (index < 0)
		{
			// Without the game window there is no origin, so emptying the list hides every
			// scaffold below.
			rects.Clear();
		}

		// The pool only grows: scaffolds are created as the number of windows rises and are reused
		// on later frames.
		for (int wi = scaffolds.Count; wi < rects.Count; wi++)
		{
			var item = Instantiate(WindowScaffoldPrefab).GetComponent<WindowScaffold>();
			scaffolds.Add(item);
		}

		for (int i = 0; i < rects.Count; i++)
		{
			if (i == index)
			{
				// The game window itself gets no scaffold.
				scaffolds[i].gameObject.SetActive(false);
				continue;
			}
			var rect = rects[i];
			// Offset in pixels of the window's top-centre from the game window's centre. With the
			// game window at (100, 50) on a 1280x720 screen, a 200-wide window at left 740 and top
			// 300 gives (100, -110).
			var rectPosition = new Vector3(
				rect.Left + rect.Width / 2.0f - (position.x + Screen.width / 2),
				rect.Top - (position.y + Screen.height / 2)
			);
			// Screen y grows downward, so y is negated; the result is then converted from pixels
			// to world units and offset by the camera. At 72 px per unit, (100, -110) lands at
			// camera + (1.39, 1.53).
			var unityPosition = new Vector3(rectPosition.x, -rectPosition.y, 0f) / _pixelPerView + Camera.main.transform.position;
			var width = rect.Width / _pixelPerView;
			scaffolds[i].Place(unityPosition, width);
			scaffolds[i].gameObject.SetActive(true);
		}
		// Scaffolds beyond the current window count are hidden, not destroyed.
		for (int wi = rects.Count; wi < scaffolds.Count; wi++)
		{
			scaffolds[wi].gameObject.SetActive(false);
		}
	}

	[SerializeField]
	private GameObject _bulletPrefab;

	[SerializeField]
	private GameObject _cannon;

	bool _bulletFired;
	GameObject _movingBullet;
	CannonBullet _cannonBullet;

	[SerializeField]
	private AudioClip _bulletSound;

	float _noSoundElapsed;
}
