// The scenes, one builder each: it creates the scene's controller and every object its fields use,
// wired as the scene would be (serialized fields set by reflection, as the engine's loader does).
// Art and sound are named blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using E7.Introloop;
using Lean.Localization;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace Example
{
	public static partial class Scenes
	{
		/// <summary>
		/// Maps each scene name to its builder and empties the UI handler tables, so a new start
		/// keeps no handlers from an earlier one.
		/// </summary>
		public static void Register()
		{
			Engine.Builders["Boot"] = Boot;
			Engine.Builders["SexyTitle"] = SexyTitle;
			Engine.Builders["Title"] = Title;
			Engine.Builders["Game"] = Game;
			Engine.Builders["LoadingScreen"] = LoadingScreen;
			Engine.Builders["Result"] = Result;
			Engine.Builders["TrialEnding"] = TrialEnding;
			Engine.Builders["Ending"] = Ending;
			Engine.Builders["Gallery"] = Gallery;
			Engine.Builders["IntroloopDemo"] = IntroloopDemo;
			// The non-generic IDictionary lets one loop clear the three Action tables and the
			// Action<float> table alike.
			foreach (var handlers in new System.Collections.IDictionary[] { Host.Clicks, Host.Downs, Host.Ups, Host.Slides })
			{
				handlers.Clear();
			}
		}

		static GameObject Go(string name, Component parent = null, bool active = true)
		{
			var go = new GameObject(name);
			// A null parent leaves the object at the scene's root.
			go.transform.SetParent(parent?.transform);
			// Passing active false creates the object inactive.
			go.SetActive(active);
			return go;
		}

		static T Add<T>(string name, Component parent = null) where T : Component => Go(name, parent).AddComponent<T>();

		/// <summary>Sets the target's fields, public or private, from the values of the same names.</summary>
		static T Wire<T>(T target, object fields)
		{
			// Takes each property of the anonymous object and sets the target field of the same
			// name to its value.
			foreach (var value in fields.GetType().GetProperties())
			{
				var type = target.GetType();
				System.Reflection.FieldInfo field = null;
				// Walks up the base types, since GetField on a derived type does not return a base
				// class's private fields; a name that no class in the chain has runs type to null
				// and ends in a NullReferenceException.
				for (; field == null; type = type.BaseType)
				{
					field = type.GetField(value.Name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
				}
				// The value must be assignable to the field's type, or SetValue throws an
				// ArgumentException.
				field.SetValue(target, value.GetValue(fields));
			}
			return target;
		}

		/// <summary>A UI element at a screen rectangle of x, y (bottom left), width 240, height 48.</summary>
		static GameObject Ui(string name, Component parent, float x, float y)
		{
			var go = Go(name, parent);
			go.AddComponent<RectTransform>().rect = new Rect(x, y, 240, 48);
			return go;
		}

		static Text Label(string name, Component parent, string text = "", bool localized = false)
		{
			var label = Add<Text>(name, parent);
			label.text = text;
			// Localized labels get LocalizedText; their text is then the key, as Toggle and
			// TitleMenu pass it.
			if (localized)
			{
				label.gameObject.AddComponent<LocalizedText>();
			}
			return label;
		}

		static Image Picture(string name, Component parent = null, string sprite = null)
		{
			var image = Add<Image>(name, parent);
			// With no sprite name the image has no sprite at all.
			image.sprite = sprite == null ? null : new Sprite(sprite);
			return image;
		}

		/// <summary>A toggle with an image as its graphic and, given a key, a localized label.</summary>
		static Toggle Toggle(string name, Component parent, ToggleGroup group, float x, float y, string labelKey = null)
		{
			var go = Ui(name, parent, x, y);
			var toggle = go.AddComponent<Toggle>();
			// The toggle's graphic is its own image.
			toggle.graphic = go.AddComponent<Image>();
			toggle.group = group;
			if (labelKey != null)
			{
				Label(name + "Label", go.transform, labelKey, true);
			}
			return toggle;
		}

		/// <summary>A column of toggles in one group, the first on, from the top of the screen down.</summary>
		static List<Toggle> Column(Component parent, float x, params string[] names)
		{
			// The group lives on the parent, so each column needs its own parent.
			var group = parent.gameObject.AddComponent<ToggleGroup>();
			// Rows go down 60 apart from y 600: the first at 600, the second at 540, the third at
			// 480.
			var toggles = names.Select((n, i) => Toggle(n, parent, group, x, 600 - 60 * i)).ToList();
			// An empty name list throws here, since there is no first toggle.
			toggles[0].isOn = true;
			return toggles;
		}

		static AudioClip Sound(string name) => new AudioClip(name);

		/// <summary>What every menu scene has: the localization, the sound manager and the fader.</summary>
		static (Localization, SoundManager, SceneFader) Common()
		{
			// The Lean component is made first and handed to Localization.
			var lean = Add<LeanLocalization>("LeanLocalization");
			var localization = Wire(Add<Localization>("Localization"), new
			{
				_releaseLanguagesDirectory = Path.Combine(AppContext.BaseDirectory, "Languages"),
				LeanLocalization = lean,
			});
			var sound = Sounds();
			var fader = Wire(Add<SceneFader>("SceneFader"), new
			{
				_fadeImage = Fade(),
				_MMSoundManager = MMSoundManager.Instance,
				_soundManager = sound,
			});
			return (localization, sound, fader);
		}

		/// <summary>The fader's black screen, clear and off until a fade.</summary>
		static Image Fade()
		{
			// No parent, so the fade image sits at the scene's root.
			var fade = Picture("Fade");
			fade.color = Color.clear;
			fade.enabled = false;
			return fade;
		}

		static SoundManager Sounds()
		{
			return Wire(Add<SoundManager>("SoundManager"), new
			{
				_musicClips = new List<IntroloopAudio> { new IntroloopAudio("music_title"), new IntroloopAudio("music_game"), new IntroloopAudio("music_gallery") },
				_musicPlayer = Add<IntroloopPlayer>("IntroloopPlayer"),
				_audioMixer = new AudioMixerGroup { name = "Master" },
			});
		}

		static LapSplit Laps(Component parent)
		{
			var laps = Add<LapSplit>("LapSplit", parent);
			// The lap texts are children of the lap display: total, coins and two laps.
			laps.TotalText = Label("LapTotal", laps);
			laps.CoinText = Label("LapCoins", laps);
			laps.LapTexts = new List<Text> { Label("Lap1", laps), Label("Lap2", laps) };
			return laps;
		}

		static Camera MainCamera()
		{
			var camera = Add<Camera>("Main Camera");
			// Tagged MainCamera so lookups of the main camera by tag can find it.
			camera.tag = "MainCamera";
			return camera;
		}

		static ControlHelp Help(string name, Component parent)
		{
			var help = Add<ControlHelp>(name, parent);
			help.Joystick = Picture(name + "Joystick", help, "help_joystick").gameObject;
			help.Keyboard = Picture(name + "Keyboard", help, "help_keyboard").gameObject;
			return help;
		}

		/// <summary>The control helps under the camera; returns their list.</summary>
		static List<ControlHelp> Helps(Component camera, params string[] names)
		{
			// The helps object is a child of the camera; its Controls list is the one returned, in
			// the order of the names.
			var helps = Add<ControlHelps>("ControlHelps", camera);
			helps.Controls = names.Select(n => Help(n, helps)).ToList();
			return helps.Controls;
		}

		/// <summary>The level manager with the player, tagged Player.</summary>
		static MwLevelManager Level()
		{
			// Tagged Player, and given the pause, animator, collider and sprite components the
			// level's character carries.
			var player = Add<Character>("Player");
			player.tag = "Player";
			player.gameObject.AddComponent<CharacterPause>();
			player.gameObject.AddComponent<Animator>();
			player.gameObject.AddComponent<BoxCollider2D>();
			player.gameObject.AddComponent<SpriteRenderer>().sprite = new Sprite("player");
			var level = Add<MwLevelManager>("LevelManager");
			// The level manager holds this single player.
			level.Players = new List<Character> { player };
			return level;
		}

		static GameObject Block(string name)
		{
			var go = Go(name);
			// The sprite name is the object's name in lower case, so Block("Bullet") shows
			// "bullet".
			go.AddComponent<SpriteRenderer>().sprite = new Sprite(name.ToLowerInvariant());
			go.AddComponent<BoxCollider2D>();
			return go;
		}

		/// <summary>The stage manager and the objects a map places: prefabs, tile sprites, start, goal, switch, cannon, drain.</summary>
		static StageManager Map(MwLevelManager level, SoundManager sound)
		{
			var enemies = new Dictionary<StageManager.EnemyName, GameObject>();
			// One enemy template per enum value; every kind but DamageBall also gets an AI
			// character, a walk and a direction brain.
			foreach (var name in Enum.GetValues<StageManager.EnemyName>())
			{
				var enemy = Block(name.ToString());
				if (name != StageManager.EnemyName.DamageBall)
				{
					enemy.AddComponent<Character>().CharacterType = Character.CharacterTypes.AI;
					enemy.AddComponent<MwAIWalk>();
					enemy.AddComponent<ResetDirectionBrain>();
				}
				// The live block is passed through Engine.Prefab and the result stored as the
				// template.
				enemies[name] = Engine.Prefab(enemy);
			}

			var goal = Add<LevelGoal>("LevelGoal");
			Wire(goal, new
			{
				Collider = goal.gameObject.AddComponent<BoxCollider2D>(),
				KeyBalloon = Picture("KeyBalloon", goal, "key_balloon").gameObject,
				Door = Add<SpriteRenderer>("Door", goal),
				OpenedDoor = new Sprite("door_open"),
				ClosedDoor = new Sprite("door_closed"),
				_gateEffects = Add<SpriteRenderer>("GateEffects", goal).gameObject,
				_heartEffect = Picture("HeartEffect", goal, "heart").gameObject,
			});

			var button = Add<PushButton>("Switch");
			button.gameObject.AddComponent<BoxCollider2D>();
			Wire(button, new
			{
				_soundManager = sound,
				_button = Block("SwitchButton"),
				_pushedSound = Sound("se_switch_pushed"),
				_releaseSound = Sound("se_switch_released"),
			});
			// Block always makes a root object, so the switch's button is moved under the switch
			// after it is wired.
			button._button.transform.SetParent(button.transform);

			return Wire(Add<StageManager>("StageManager"), new
			{
				LevelStart = Go("LevelStart"),
				LevelGoal = goal.gameObject,
				Switch = button.gameObject,
				Cannon = Block("Cannon"),
				Drain = Block("Drain"),
				MwLevelManager = level,
				PlatformPrefabs = Enum.GetValues<StageManager.Platform>().ToDictionary(p => p, p => Engine.Prefab(Block(p.ToString()))),
				EnemyPrefabs = enemies,
				TileImagePrefabs = Enumerable.Range(0, 4).Select(i => new Sprite("tile" + i)).ToList(),
			});
		}

		/// <summary>
		/// Boot has only the sound manager, the volume changer wired to it and the resolution
		/// changer.
		/// </summary>
		static void Boot()
		{
			var sound = Sounds();
			Wire(Add<VolumeChangerController>("VolumeChangerController"), new { _soundManager = sound });
			Add<ScreenResolutionChanger>("ScreenResolutionChanger");
		}

		/// <summary>A title menu's items: the main column, stage select with the stage numbers, settings with the volumes.</summary>
		class Menu
		{
			/// <summary>
			/// Holds the objects TitleMenu makes so the title builders can hand them to their
			/// controllers.
			/// </summary>
			public GameObject Items, StageSelectItems, SettingItems, Icon;
			public List<Toggle> Buttons, StageRows, StageNumbers, SettingsRows;
			public List<VolumeControl> Volumes;
			public Toggle Rta;
		}

		/// <summary>The menu's items on a canvas; each main button is labelled by the key Title.&lt;name without "Button"&gt;.</summary>
		static Menu TitleMenu(GameObject canvas, params string[] buttons)
		{
			var menu = new Menu
			{
				Items = Go("MenuItems", canvas.transform),
				StageSelectItems = Go("StageSelectItems", canvas.transform),
				SettingItems = Go("SettingItems", canvas.transform),
			};
			// Each main button gets the key Title. plus its name without "Button": "StartButton"
			// gives "Title.Start".
			menu.Buttons = Column(menu.Items.transform, 520, buttons);
			foreach (var button in menu.Buttons)
			{
				Label(button.name + "Label", button, "Title." + button.name.Replace("Button", ""), true);
			}
			menu.StageRows = Column(menu.StageSelectItems.transform, 520, "StageRow", "StageSelectBack");
			Label("StageSelectBackLabel", menu.StageRows[1], "Title.Back", true);
			var stageGroup = Go("StageNumbers", menu.StageSelectItems.transform).AddComponent<ToggleGroup>();
			// Two stage toggles at y 600, x 780 and 900, children of the group's own object and
			// members of its group.
			menu.StageNumbers = Enumerable.Range(0, 2).Select(i => Toggle("Stage" + (i + 1), stageGroup, stageGroup, 780 + 120 * i, 600)).ToList();
			menu.StageNumbers[0].isOn = true;
			menu.SettingsRows = Column(menu.SettingItems.transform, 520, "MusicRow", "SoundEffectsRow", "SettingsBack");
			Label("MusicLabel", menu.SettingsRows[0], "Title.Music", true);
			Label("SoundEffectsLabel", menu.SettingsRows[1], "Title.SoundEffects", true);
			Label("SettingsBackLabel", menu.SettingsRows[2], "Title.Back", true);
			menu.Volumes = new[] { "Music", "SoundEffects" }.Select(n =>
			{
				var volume = Add<VolumeControl>(n + "Volume", menu.SettingItems.transform);
				volume.ValueText = Label(n + "Value", volume);
				return volume;
			}).ToList();
			menu.Icon = Picture("MenuIcon", canvas.transform, "menu_icon").gameObject;
			// The RTA checkbox has no group, so a click flips it.
			menu.Rta = Toggle("RtaCheckbox", canvas.transform, null, 1000, 100, "Title.Rta");
			return menu;
		}

		static void SexyTitle()
		{
			var (localization, sound, fader) = Common();
			var canvas = Go("Canvas");
			// Unlike the older title, this menu also has a gallery button.
			var menu = TitleMenu(canvas, "StartButton", "StageSelectButton", "GalleryButton", "SettingsButton", "QuitButton");
			var title = Wire(Add<global::SexyTitle>("SexyTitle"), new
			{
				_localization = localization,
				_soundManager = sound,
				_menuButtons = menu.Buttons,
				_stageSelectButtons = menu.StageRows,
				_settingsButtons = menu.SettingsRows,
				_stageNumberToggles = menu.StageNumbers,
				_volumeControls = menu.Volumes,
				_menuIcon = menu.Icon,
				_sceneFader = fader,
				_selectionChangedSound = Sound("se_select"),
				_decideSound = Sound("se_decide"),
				_versionText = Label("Version", canvas.transform),
				_lapSplit = Laps(canvas.transform),
				_menuItems = menu.Items,
				_stageSelectItems = menu.StageSelectItems,
				_settingItems = menu.SettingItems,
				_rtaCheckbox = menu.Rta,
			});
			// Called after Wire, since the handlers are the finished menu's methods; volumes and
			// handlers pair by index, music first.
			VolumeButtons(menu.SettingItems, menu.Volumes, title.MusicVolumeChanged, title.SoundEffectVolumeChanged);
			Host.Clicks[menu.Rta.gameObject] = title.RtaToggleChanged;
		}

		/// <summary>The + and - buttons beside each volume: they step the control, then the menu saves and applies it.</summary>
		static void VolumeButtons(GameObject parent, List<VolumeControl> volumes, params Action[] changed)
		{
			// volumes[i] pairs with changed[i]; fewer handlers than volumes throws an
			// IndexOutOfRangeException.
			for (int i = 0; i < volumes.Count; i++)
			{
				// Copied into locals so each closure keeps its own control and handler rather than
				// the shared i.
				var volume = volumes[i];
				var after = changed[i];
				// Up sits at x 900 and Down at x 760 on each row: Music at y 600, sound effects at
				// 540.
				Host.Clicks[Ui(volume.name + "Up", parent.transform, 900, 600 - 60 * i)] = () => { volume.AddVolume(); after(); };
				Host.Clicks[Ui(volume.name + "Down", parent.transform, 760, 600 - 60 * i)] = () => { volume.ReduceVolume(); after(); };
			}
		}
	}
}
