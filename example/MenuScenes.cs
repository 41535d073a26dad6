// The menu scenes' builders: the older title menu, the trial ending, the ending, the gallery and
// the music demo.
using System.Collections.Generic;
using System.Linq;
using E7.Introloop;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	public static partial class Scenes
	{
		/// <summary>
		/// The older title menu, over the title map. It reads only axes and buttons: it has no handler
		/// for the volume + and - buttons, so the scene has none; only the RTA checkbox is clicked.
		/// </summary>
		static void Title()
		{
			var (localization, sound, fader) = Common();
			MainCamera();
			// Before the menu: objects wake in creation order, and the menu's Start loads the map.
			var map = Map(Level(), sound);
			var canvas = Go("Canvas");
			canvas.transform.localScale = new Vector3(0.5f, 0.5f, 1);
			var menu = TitleMenu(canvas, "StartButton", "StageSelectButton", "SettingsButton", "QuitButton");
			var title = Wire(Add<TitleController>("TitleController"), new
			{
				_localization = localization,
				_soundManager = sound,
				StageManager = map,
				MenuButtons = menu.Buttons,
				StageSelectButtons = menu.StageRows,
				SettingsButtons = menu.SettingsRows,
				StageNumberToggles = menu.StageNumbers,
				VolumeControls = menu.Volumes,
				MenuIcon = menu.Icon,
				_sceneFader = fader,
				SelectionChangedSound = Sound("se_select"),
				DecideSound = Sound("se_decide"),
				VersionText = Label("Version", canvas.transform),
				LapSplit = Laps(canvas.transform),
				MenuItems = menu.Items,
				StageSelectItems = menu.StageSelectItems,
				SettingItems = menu.SettingItems,
				_rtaCheckbox = menu.Rta,
			});
			Host.Clicks[menu.Rta.gameObject] = title.RtaToggleChanged;
		}

		static void TrialEnding()
		{
			var (localization, sound, fader) = Common();
			Wire(Add<global::TrialEnding>("TrialEnding"), new
			{
				_localization = localization,
				_soundManager = sound,
				_sceneFader = fader,
			});
		}

		static void Ending()
		{
			var (localization, sound, fader) = Common();
			var canvas = Go("Canvas");
			Wire(Add<global::Ending>("Ending"), new
			{
				_localization = localization,
				_soundManager = sound,
				_sceneFader = fader,
				_messageText = Label("Message", canvas.transform),
				_creditText = Label("Credit", canvas.transform, "credits").gameObject,
			});
		}

		/// <summary>Six pictures, three columns by two rows, locked ones covered; a back button below.</summary>
		static void Gallery()
		{
			var (localization, sound, fader) = Common();
			var canvas = Go("Canvas");
			var grid = Go("GalleryButtons", canvas.transform);
			var group = grid.AddComponent<ToggleGroup>();
			var pictures = Enumerable.Range(0, 6).Select(i =>
			{
				var toggle = Toggle("Gallery" + (i + 1), grid.transform, group, 160 + 320 * (i % 3), 500 - 200 * (i / 3));
				Wire(toggle.gameObject.AddComponent<ImageItem>(), new
				{
					GalleryImage = Picture("GalleryImage" + (i + 1), toggle, "gallery_" + (i + 1)),
					_noImage = Picture("NoImage" + (i + 1), toggle, "no_image").gameObject,
				});
				return toggle;
			}).ToList();
			pictures[0].isOn = true;
			var showFrame = Picture("ShowFrame", canvas.transform, "show_frame").gameObject;
			var icons = Go("IconPreview", canvas.transform).AddComponent<IconPreview>();
			icons.icons = Enumerable.Range(1, 3).Select(i => new Sprite("icon_" + i)).ToArray();
			Wire(Add<global::Gallery>("Gallery"), new
			{
				_localization = localization,
				_soundManager = sound,
				_galleryButtons = pictures,
				_frameActiveColor = new Color(1, 0.8f, 0, 1),
				_showFrame = showFrame,
				_showImage = Picture("ShowImage", showFrame.transform),
				_messageText = Label("Message", showFrame.transform),
				_sceneFader = fader,
				_selectionChangedSound = Sound("se_select"),
				_decideSound = Sound("se_decide"),
				_errorSound = Sound("se_error"),
				_backButton = Toggle("BackButton", canvas.transform, null, 520, 100, "Title.Back"),
				_situationText = Label("Situation", canvas.transform),
			});
		}

		/// <summary>The music demo: play, stop, play near the end, and a volume slider.</summary>
		static void IntroloopDemo()
		{
			var demo = Wire(Add<global::IntroloopDemo>("IntroloopDemo"), new
			{
				_music = new IntroloopAudio("music_demo"),
				_player = Add<IntroloopPlayer>("DemoPlayer"),
				_soundManager = Sounds(),
				_playBeforeTheEndSeconds = 5f,
			});
			var canvas = Go("Canvas");
			var buttons = new (string Name, System.Action Click)[]
			{
				("PlayButton", demo.PlayButtonClicked),
				("StopButton", demo.StopButtonClicked),
				("PlayBeforeEndButton", demo.PlayBeforeEndButtonClicked),
			};
			for (int i = 0; i < buttons.Length; i++)
			{
				var button = Ui(buttons[i].Name, canvas.transform, 520, 600 - 60 * i);
				Label(buttons[i].Name + "Label", button.transform, buttons[i].Name.Replace("Button", ""));
				Host.Clicks[button] = buttons[i].Click;
			}
			Host.Slides[Ui("VolumeSlider", canvas.transform, 520, 360)] = demo.VolumeValueChanged;
		}
	}
}
