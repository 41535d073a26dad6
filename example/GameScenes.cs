// The play scenes: Game (a stage), LoadingScreen and Result.
using System.Collections.Generic;
using MoreMountains.CorgiEngine;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	public static partial class Scenes
	{
		/// <summary>
		/// Builds the Game scene in creation order, which is also the order objects wake: shared
		/// services, camera and helps, the level with its player, the map, the UI, the templates,
		/// and last the controller wired to all of them.
		/// </summary>
		static void Game()
		{
			var (localization, sound, fader) = Common();
			var camera = MainCamera();
			// The order of names fixes the indices, so helps[2] is the escape help handed to the
			// controller below.
			var helps = Helps(camera, "MoveHelp", "JumpHelp", "EscapeHelp");
			Add<Light>("FlickeringLight").gameObject.AddComponent<FlickeringLight>();
			var level = Level();
			// Before the controller: its Awake loads the map, which needs the stage manager awake.
			var stage = Map(level, sound);
			Add<GameManager>("GameManager");
			var canvas = Go("Canvas");
			var coins = Add<CoinCounter>("CoinCounter", canvas.transform);
			coins.CounterText = Label("CoinCount", coins);
			var hints = new List<HintItem>();
			// Three hint buttons at x 1000, each 60 below the last: i = 1 gives y 540, 2 gives
			// 480, 3 gives 420.
			for (int i = 1; i <= 3; i++)
			{
				hints.Add(Hint("Hint" + i, canvas, 1000, 600 - 60 * i));
			}
			// Chains the hints so each knows the one after it; hints[2] is left with no next hint.
			hints[0].NextHintItem = hints[1];
			hints[1].NextHintItem = hints[2];
			// The scaffold is built as a live object with collider, sprite and behaviour, then
			// passed through Engine.Prefab as the controller's template.
			var scaffold = Go("WindowScaffold");
			scaffold.AddComponent<BoxCollider2D>();
			scaffold.AddComponent<SpriteRenderer>().sprite = new Sprite("scaffold");
			scaffold.AddComponent<WindowScaffold>();
			var laps = Laps(canvas.transform);
			var water = Block("Water");
			var bullet = Engine.Prefab(Block("Bullet"));
			// Wire matches each property name to a controller field by reflection, so every name
			// here must equal a field name exactly.
			var game = Wire(Add<GameController>("GameController"), new
			{
				_localization = localization,
				_soundManager = sound,
				MwLevelManager = level,
				StageManager = stage,
				CoinCounter = coins,
				_pushButton = stage.Switch.GetComponent<PushButton>(),
				SceneFader = fader,
				WindowScaffoldPrefab = Engine.Prefab(scaffold),
				_water = water,
				HintItems = hints,
				LapSplit = laps,
				_escapeHelp = helps[2].gameObject,
				_waterSound = Sound("se_water"),
				_bulletPrefab = bullet,
				_cannon = stage.Cannon,
				_bulletSound = Sound("se_bullet"),
			});
			// Added after wiring, because it needs the finished controller to call on Escape.
			game.gameObject.AddComponent<EscapeKey>().Game = game;
		}

		/// <summary>A hint button: its lock picture, the message it unlocks, the hold circle; pointer down and up wired.</summary>
		static HintItem Hint(string name, GameObject canvas, float x, float y)
		{
			// The button is a 240 by 48 UI rectangle at x, y, with the lock, message and circle as
			// its children.
			var button = Ui(name, canvas.transform, x, y);
			var hint = button.AddComponent<HintItem>();
			hint.ButtonImage = button.AddComponent<Image>();
			hint.ButtonImage.sprite = new Sprite("hint_button");
			hint.LockButtonImage = Picture(name + "Lock", hint, "hint_locked");
			hint.UnlockSprite = new Sprite("hint_unlocked");
			hint.MessageText = Label(name + "Message", hint);
			hint.CircleImage = Picture(name + "Circle", hint, "hint_circle");
			// The hold circle starts hidden.
			hint.CircleImage.gameObject.SetActive(false);
			// Keyed by the button object, so the host's down and up commands on this hint's name
			// reach ButtonDown and ButtonUp.
			Host.Downs[button] = hint.ButtonDown;
			Host.Ups[button] = hint.ButtonUp;
			return hint;
		}

		/// <summary>
		/// The loading screen needs only its controller.
		/// </summary>
		static void LoadingScreen()
		{
			Add<LoadingScreenController>("LoadingScreenController");
		}

		static void Result()
		{
			var (localization, sound, fader) = Common();
			var camera = MainCamera();
			// helps[0] becomes NextHelp and helps[1] BackToTitleHelp in the wiring below.
			var helps = Helps(camera, "NextHelp", "BackToTitleHelp");
			var level = Level();
			var stage = Map(level, sound);
			Add<GameManager>("GameManager");
			var canvas = Go("Canvas");
			// Two counters, each with its own label as its text: the total coins and the coins
			// gained.
			var total = Add<CoinCounter>("TotalCoinCounter", canvas.transform);
			total.CounterText = Label("TotalCoins", total);
			var acquired = Add<CoinCounter>("AcquireCoinCounter", canvas.transform);
			acquired.CounterText = Label("AcquiredCoins", acquired);
			var frame = Picture("ShowFrame", canvas.transform, "frame");
			// The save button sits at x 1000, y 100; its click is wired after the controller
			// exists.
			var saveLaptime = Ui("SaveLaptimeButton", canvas.transform, 1000, 100);
			saveLaptime.AddComponent<Image>().sprite = new Sprite("save_laptime");
			// Before the controller, as it is in the scene: the lap display's Start hides its coin
			// text before the controller's Start asks whether it is visible.
			var laps = Laps(canvas.transform);
			var clear = Label("GameClearMessage", canvas.transform, "GAME CLEAR").gameObject;
			var heart = Add<ParticleSystem>("HeartParticles");
			// The gallery picture and situation text are children of the frame, so they count as
			// active in hierarchy only while the frame is.
			var gallery = Picture("GalleryImage", frame);
			var situation = Label("SituationText", frame);
			var result = Wire(Add<ResultController>("ResultController"), new
			{
				_localization = localization,
				_soundManager = sound,
				StageManager = stage,
				MwLevelManager = level,
				TotalCoinCounter = total,
				AcquireCoinCounter = acquired,
				SceneFader = fader,
				JingleSound = Sound("se_jingle"),
				CoinCountSound = Sound("se_coin_count"),
				GameClearMessage = clear,
				ControlHelps = helps,
				NextHelp = helps[0],
				BackToTitleHelp = helps[1],
				_heartEffect = heart,
				_charmSound = Sound("se_charm"),
				_showFrame = frame.gameObject,
				_galleryImage = gallery,
				_situationText = situation,
				LapSplit = laps,
				_gallerySprites = new List<Sprite> { new Sprite("gallery_1"), new Sprite("gallery_2") },
				_saveLaptimeButton = saveLaptime,
			});
			// Set after Wire, because the handler is a method of the finished controller.
			Host.Clicks[saveLaptime] = result.SaveLaptimeImage;
		}
	}

	/// <summary>Stands for the Game scene's escape handling: Escape goes back to the title, as the escape help says.</summary>
	class EscapeKey : MonoBehaviour
	{
		/// <summary>
		/// Set by the Game builder just after this component is added.
		/// </summary>
		public GameController Game;

		void Update()
		{
			// Checked each frame, so a single press calls BackToTitle once.
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				Game.BackToTitle();
			}
		}
	}
}
