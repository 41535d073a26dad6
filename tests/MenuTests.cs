// The menu jobs through the host: boot, the two title menus, trial ending, ending, gallery, icon
// preview, the music demo and the resolution check.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Example;
using MoreMountains.Tools;
using UnityEngine;
using Xunit;
using Track = MoreMountains.Tools.MMSoundManager.MMSoundManagerTracks;

namespace Tests
{
	public class MenuTests : Play
	{
		/// <summary>
		/// Takes the first line of Languages/Japanese.txt beside the test binaries that starts with
		/// the key and a comma, and returns all after that comma, so commas inside the text stay.
		/// </summary>
		static string Jp(string key) => File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Languages", "Japanese.txt"))
			.First(l => l.StartsWith(key + ",")).Split(',', 2)[1];

		static float Volume(Track track) => MMSoundManager.Instance.GetTrackVolume(track, false);

		/// <summary>
		/// Counts lines starting with line anywhere in the output; the text is escaped so
		/// parentheses and dots match literally.
		/// </summary>
		static int Count(string output, string line) => Regex.Matches(output, "^" + Regex.Escape(line), RegexOptions.Multiline).Count;

		/// <summary>An axis pushed fully for a frame, then let go for a frame.</summary>
		static string[] Push(string axis, int value) => new[] { $"axis Player1_{axis} {value}", "wait 0.02", $"axis Player1_{axis} 0", "wait 0.02" };

		/// <summary>
		/// Spaces become tabs, so "MusicVolume i:8" is written as MusicVolume, tab, i:8, the form
		/// the prefs file uses; tests call this before Start.
		/// </summary>
		void Prefer(string lines) => File.WriteAllText(Prefs, lines.Replace(' ', '\t') + "\n");

		[Fact]
		public void BootLoadsSavesStartsSoundAndGoesToTheTitle()
		{
			Prefer("MusicVolume i:8");
			// One frame: Boot's own Start has run, the title not yet.
			Assert.Contains("scene SexyTitle", Start("Boot", "wait 0.02"));
			// Volume 8 reads as 0.16; the settings test below finds 4 as 0.08, 5 as 0.1 and 2 as
			// 0.02, a step of 0.02 each.
			Assert.Equal(0.16f, Volume(Track.Music), 3);
			Assert.Contains("music music_title", Run("wait 0.02"));
		}

		[Fact]
		public void TitleStartsStageOneOnceWithLocalizedLabelsAndFadesOutTheSound()
		{
			// Submit is pressed twice, 0.3 seconds apart, and the decide sound must still play
			// once.
			var output = Start("SexyTitle", "wait 0.02", "show", "press Submit", "wait 0.3", "press Submit");
			Assert.Contains("text StartButtonLabel: " + Jp("Title.Start"), output);
			// Up to 60 frames of 0.02 seconds, 1.2 seconds in all, run until Game loads.
			for (int i = 0; i < 60 && !output.Contains("scene Game"); i++)
			{
				output += Run("wait 0.02");
			}
			Assert.Equal(1, Count(output, "se se_decide"));
			Assert.Matches("music stop\nscene Game", output);
			Assert.Equal(1, GameController.StageNumber);
			// Master volume is 0 when Game loads, at the end of the fade, and back to 1 one frame
			// later.
			Assert.Equal(0f, Volume(Track.Master));
			Run("wait 0.02");
			Assert.Equal(1f, Volume(Track.Master));

			// A fader with no sound manager still fades and loads the next scene.
			var fader = new GameObject("Fader").AddComponent<SceneFader>();
			// A 0.1-second fade, so 0.15 seconds are enough for the load.
			fader.StartCoroutine(fader.FadeOut("SexyTitle", 0.1f));
			Assert.Contains("scene SexyTitle", Run("wait 0.15"));
		}

		[Fact]
		public void TitleStageSelectStartsStageTwoAndIgnoresAnAxisHeldAtLoad()
		{
			// An axis already held when the title loads must not move the cursor, so no select
			// sound plays.
			Assert.DoesNotContain("se_select", Start("SexyTitle", "axis Player1_Vertical -1", "wait 0.02"));
			Run("axis Player1_Vertical 0", "wait 0.02");
			Run(Push("Vertical", -1));
			Run("press Submit");
			Run(Push("Horizontal", 1));
			var output = Run("press Submit", "wait 0.65");
			Assert.Equal(1, Count(output, "scene Game"));
			Assert.Equal(2, GameController.StageNumber);
		}

		[Fact]
		public void TitleWrapsUpToQuitAndOpensTheGalleryByMouse()
		{
			Start("SexyTitle", "wait 0.02");
			// Pushing up from the first item wraps round to Quit.
			Run(Push("Vertical", 1));
			Assert.Contains("quit", Run("press Submit"));
			Start("SexyTitle", "wait 0.02");
			Assert.Contains("scene Gallery", Run("click GalleryButton", "wait 0.65"));
			// A second click during the fade starts nothing more.
			var twice = Start("SexyTitle", "wait 0.02", "click StartButton", "wait 0.1", "click StartButton", "wait 0.65");
			Assert.Equal((1, 1), (Count(twice, "se se_decide"), Count(twice, "scene Game")));
		}

		[Fact]
		public void TitleSettingsSaveAndApplyVolumesByAxisAndButtons()
		{
			Start("SexyTitle", "wait 0.02");
			// Three pushes down, then Submit, open the volume settings, where a push right changes
			// the music value.
			for (int i = 0; i < 3; i++)
			{
				Run(Push("Vertical", -1));
			}
			Run("press Submit");
			Run(Push("Horizontal", 1));
			Assert.Contains("text MusicValue: 4", Run("show"));
			Assert.Contains("MusicVolume\ti:4", File.ReadAllText(Prefs));
			Assert.Equal(0.08f, Volume(Track.Music), 3);

			var output = Run("click MusicVolumeUp", "click SoundEffectsVolumeDown", "show");
			Assert.Contains("text SoundEffectsValue: 2", output);
			// Clicking a row's button also turns on that row's toggle.
			Assert.Contains("toggle SoundEffectsRow on", output);
			Assert.Contains("MusicVolume\ti:5", File.ReadAllText(Prefs));
			Assert.Contains("SoundEffectsVolume\ti:2", File.ReadAllText(Prefs));
			Assert.Equal((0.1f, 0.02f), (Volume(Track.Music), Volume(Track.Sfx)));
		}

		[Fact]
		public void TitleShowsTheRtaCheckboxOnlyAfterBothStagesAndSavesIt()
		{
			// "10" marks only stage one complete, so no RTA checkbox shows; "11" marks both and
			// shows it, off until clicked.
			Prefer("CompleteStages s:10");
			Assert.DoesNotContain("RtaCheckbox", Start("SexyTitle", "wait 0.02", "show"));
			Prefer("CompleteStages s:11");
			Assert.Contains("toggle RtaCheckbox off", Start("SexyTitle", "wait 0.02", "show"));
			Run("click RtaCheckbox");
			Assert.Contains("RtaMode\ti:1", File.ReadAllText(Prefs));
		}

		[Fact]
		public void OlderTitleLeavesSettingsByEscapeQuitsAndStartsStageTwo()
		{
			Start("Title", "wait 0.02");
			Run(Push("Vertical", -1));
			Run(Push("Vertical", -1));
			// Two pushes down and Submit open the settings, and Escape closes them, putting the
			// selection back on StartButton.
			var output = Run("press Submit", "press Escape", "show");
			Assert.Contains("toggle StartButton on", output);
			Assert.DoesNotContain("MusicValue", output);
			Run(Push("Vertical", 1));
			Assert.Contains("quit", Run("press Submit"));

			Start("Title", "wait 0.02");
			Run(Push("Vertical", -1));
			Run("press Submit");
			Run(Push("Horizontal", 1));
			Assert.Contains("scene Game", Run("press Submit", "wait 0.85"));
			Assert.Equal(2, GameController.StageNumber);
		}

		[Fact]
		public void TrialEndingIgnoresSubmitDuringTheFadeIn()
		{
			// A Submit at 0.1 seconds, during the fade-in, is ignored; a later one leaves for the
			// title.
			Assert.DoesNotContain("scene SexyTitle", Start("TrialEnding", "wait 0.1", "press Submit", "wait 0.5"));
			Assert.Contains("scene SexyTitle", Run("press Submit", "wait 0.35"));
		}

		[Fact]
		public void EndingShowsEachPageThenTheCreditAndEscapeLeavesAnyTime()
		{
			// A Submit during the fade-in turns no page.
			Start("Ending", "press Submit", "wait 1.25");
			// Split() with no arguments splits on any whitespace, so each page is one word of
			// Ending.Messages and each Submit turns one page.
			foreach (var page in Jp("Ending.Messages").Split())
			{
				Assert.Contains("text Message: " + page, Run("show"));
				Run("press Submit");
			}
			var output = Run("show");
			Assert.Contains("text Credit: credits", output);
			Assert.DoesNotContain("text Message", output);
			Assert.Contains("scene SexyTitle", Run("press Submit", "wait 0.65"));

			Assert.Contains("scene SexyTitle", Start("Ending", "press Escape", "wait 0.65"));
		}

		[Fact]
		public void GalleryShowsOnlyCompletedStagesPictures()
		{
			// With no completed stage, Submit on a picture plays the error sound and opens
			// nothing.
			var output = Start("Gallery", "press Submit", "show");
			Assert.Contains("se se_error", output);
			Assert.DoesNotContain("ShowImage", output);

			Prefer("CompleteStages s:10");
			output = Start("Gallery", "press Submit", "show");
			Assert.Contains("image ShowImage gallery_1 1", output);
			Assert.Contains("text Message: " + Jp("Situation.1"), output);
			Assert.DoesNotContain("ShowImage", Run("press Submit", "show"));
			Assert.Contains("se se_error", Run("click Gallery2"));
			Assert.Contains("scene SexyTitle", Run("press Escape", "wait 0.65"));
		}

		[Fact]
		public void IconPreviewShowsEachIcon()
		{
			var output = Start("Gallery", "show");
			Assert.Contains("image icon0 icon_1 1", output);
			Assert.Contains("image icon2 icon_3 1", output);
		}

		[Fact]
		public void MusicDemoPlaysNearTheEndStopsPlaysAndSetsTheVolume()
		{
			Assert.Contains("music music_demo fade 0 from 5", Start("IntroloopDemo", "wait 0.02"));
			Assert.Contains("music stop", Run("click StopButton"));
			Assert.Contains("music music_demo fade 0 from 0", Run("click PlayButton"));
			// The slider's value becomes the music track volume exactly.
			Run("slide VolumeSlider 0.5");
			Assert.Equal(0.5f, Volume(Track.Music));
		}

		[Fact]
		public void BootAtAnotherResolutionSetsItsOwnAndRestarts()
		{
			// The screen is set to 1920 by 1080 after Boot starts; within 0.1 seconds Boot sets
			// 1280 by 768 and quits, and a second Boot at that size does not quit.
			Host.Start("Boot");
			Screen.SetResolution(1920, 1080, false);
			var output = Run("wait 0.1");
			Assert.Equal((1280, 768), (Screen.width, Screen.height));
			Assert.Contains("quit", output);
			Assert.DoesNotContain("exception", output);
			Assert.DoesNotContain("quit", Start("Boot", "wait 0.1"));
		}
	}
}
