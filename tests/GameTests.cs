// The play jobs through the host: a stage, its gimmicks, hints and switch, the result, the lap-time
// picture, the control help, the helper programs, the flickering light and the walker reset.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using MoreMountains.CorgiEngine;
using UnityEngine;
using Xunit;
using Desktop = WindowRects.WindowRects;

namespace Tests
{
	/// <summary>
	/// Each test starts a scene with Start and sends more commands with Run; the assertions search
	/// the text both return for lines such as scene, text, image, se and objects.
	/// </summary>
	public class GameTests : Play
	{
		/// <summary>
		/// Counts the lines that begin with start; callers end the name with a space, so a line for
		/// a longer name that only begins the same way is not counted.
		/// </summary>
		static int Count(string output, string start) => output.Split('\n').Count(l => l.StartsWith(start));

		[Fact]
		public void StageOneCountsCoinsOpensTheDoorWithTheKeyAndGoesThroughTheLoadingScreenToTheResult()
		{
			var built = Start("Game", "wait 0.02", "objects DamageBall(Clone)", "objects Snake(Clone)", "objects Door", "objects LevelGoal");
			// A tuple reports both counts at once when either is wrong: stage one must spawn two
			// damage balls and one snake.
			Assert.Equal((2, 1), (Count(built, "DamageBall(Clone) "), Count(built, "Snake(Clone) ")));
			Assert.Contains("Door (18, 0.75, 0) sprite door_closed", built);
			Assert.Contains("LevelGoal (18, 0.75, 0) sprite - collider off", built);
			// Three coins and a pause show no heart effect; the fourth coin brings it, so the
			// effect waits for the count to reach four.
			Assert.DoesNotContain("HeartEffect", Run("coin", "coin", "coin", "wait 0.05", "show"));
			Assert.Contains("image HeartEffect heart 1", Run("coin", "wait 0.05", "show"));
			Assert.Contains("text CoinCount: 4", Run("show"));
			var open = Run("key", "objects Door", "objects LevelGoal");
			Assert.Contains("Door (18, 0.75, 0) sprite door_open", open);
			Assert.Contains("LevelGoal (18, 0.75, 0) sprite - collider on", open);
			var goal = Run("goal", "wait 0.02");
			// Carriage returns are removed so that the two scene lines, loading screen then
			// result, match back to back whatever line ending is printed.
			Assert.Contains("scene LoadingScreen\nscene Result\n", goal.Replace("\r", ""));
			Assert.DoesNotContain("exception", built + open + goal);
		}

		[Fact]
		public void LoadingAnotherStageReplacesTheCoinsKeyAndEnemiesOfTheFirst()
		{
			Start("Game", "wait 0.02");
			var stage = GameObject.Find("StageManager").GetComponent<StageManager>();
			stage.Enemies = new List<GameObject>();
			stage.Load("StageData/stage_02");
			var loaded = Run("wait 0.02", "objects Coins(Clone)", "objects Key(Clone)", "objects DamageBall(Clone)", "objects Snake(Clone)");
			Assert.Equal((5, 1, 0, 0), (Count(loaded, "Coins(Clone) "), Count(loaded, "Key(Clone) "), Count(loaded, "DamageBall(Clone) "), Count(loaded, "Snake(Clone) ")));
			Assert.Contains("Coins(Clone) (2, 3.5, 0)", loaded);
		}

		[Fact]
		public void HintsUnlockInAChainTheSwitchReleasesAfterTwoSecondsAndTheEscapeHelpAfterFive()
		{
			// Hint2 is pressed while still disabled: held as long as Hint1, it must stay locked. The
			// game's window reaches past the screen's right edge, so the switch leaves it where it is.
			Start("Game", "wait 0.02", $"window UnityWndClass {Constant.ApplicationName} 700 0 1280 768", "down Hint2", "down Hint1");
			// stomp presses the switch; at 1.9 seconds it is still down, just short of the two
			// seconds after which it comes back up.
			var pushed = Run("stomp", "wait 1.9");
			Assert.Contains("se se_switch_pushed", pushed);
			Assert.DoesNotContain("se_switch_released", pushed);
			// The left edge stays at 700 because 700 + 1280 = 1980 already passes the right edge
			// of the default 1920-pixel screen.
			Assert.Equal(700, Desktop.Desktop[0].Left);
			// At 1.9 + 1.3 = 3.2 seconds after the stomp the switch is back up, Hint1 has unlocked
			// its message, and the escape help still shows.
			var held = Run("wait 1.3", "up Hint1", "up Hint2", "show");
			Assert.Contains("se se_switch_released", held);
			Assert.Contains("text Hint1Message: カギをとるとゴールのとびらがひらくよ。", held);
			Assert.Contains("image Hint1Lock hint_unlocked 1", held);
			Assert.Contains("image Hint2 hint_button 1", held);
			Assert.Contains("image Hint2Lock hint_locked 1", held);
			Assert.DoesNotContain("Hint2Message", held);
			Assert.Contains("image EscapeHelpJoystick", held);
			// About five seconds after the stomp the escape help is gone, and Escape then leads to
			// the title.
			var later = Run("wait 1.85", "show", "press Escape", "wait 0.35");
			Assert.DoesNotContain("EscapeHelp", later);
			Assert.Contains("scene SexyTitle", later);
		}

		[Fact]
		public void MovingTheGameWindowShiftsTheDamageBallsAndTheSwitchNudgesTheWindowThroughUser32()
		{
			// 768 px / 2 / orthographic size 5 = 76.8 px a unit; the balls start at x 8 and 14.
			Start("Game", "wait 0.02");
			// Moving the window 500 pixels left is 500 / 76.8 ≈ 6.51 units, so the balls at x 8
			// and 14 read 14.51 and 20.51.
			var moved = Run($"window UnityWndClass {Constant.ApplicationName} -500 0 1280 768", "wait 0.02", "objects DamageBall(Clone)");
			Assert.Contains("DamageBall(Clone) (14.51, 1.13, 0)", moved);
			Assert.Contains("DamageBall(Clone) (20.51, 1.88, 0)", moved);
			// The stomp moves the window one unit, 76.8 pixels, to the right, and the balls move
			// back the same unit to 13.51 and 19.51.
			var nudged = Run("stomp", "wait 0.02", "objects DamageBall(Clone)");
			Assert.Equal(-423, Desktop.Desktop[0].Left); // (int)(-500 + 76.8)
			Assert.Contains("DamageBall(Clone) (13.51, 1.13, 0)", nudged);
			Assert.Contains("DamageBall(Clone) (19.51, 1.88, 0)", nudged);

			// No game window yet when the stage starts: the first one seen moves nothing.
			Desktop.Desktop.Clear();
			UnityEngine.SceneManagement.SceneManager.LoadScene("Game");
			var late = Run("wait 0.02", $"window UnityWndClass {Constant.ApplicationName} 0 0 1280 768", "wait 0.02",
				$"window UnityWndClass {Constant.ApplicationName} -500 0 1280 768", "wait 0.02", "objects DamageBall(Clone)");
			// Since the first window seen, at 0, moves nothing, the later move to -500 gives the
			// same 6.51-unit shift as above.
			Assert.Contains("DamageBall(Clone) (14.51, 1.13, 0)", late);
			Assert.DoesNotContain("exception", late);
		}

		[Fact]
		public void StageTwoMakesOtherWindowsScaffoldsAndItsResultLeadsToTheTrialEnding()
		{
			// One push down and Submit open stage select, one push right and Submit pick stage
			// two, and the last wait covers the change to Game.
			var started = Start("SexyTitle", "wait 0.02", "axis Player1_Vertical -1", "wait 0.05", "axis Player1_Vertical 0", "press Submit",
				"axis Player1_Horizontal 1", "wait 0.05", "axis Player1_Horizontal 0", "press Submit", "wait 0.7");
			Assert.Contains("scene Game", started);
			Assert.Equal(2, GameController.StageNumber);
			Assert.Null(GameObject.Find("DamageBall(Clone)"));
			var memo = Run("window Notepad Memo 200 100 400 300", "wait 0.02", "objects WindowScaffold(Clone)");
			// Equal on the trimmed output, not Contains, also proves that this scaffold is the
			// only clone listed.
			Assert.Equal("WindowScaffold(Clone) (6.28, 6.85, 0) sprite scaffold collider on", memo.Trim());
			Assert.DoesNotContain("exception", started + memo);
			Assert.Equal(1, Count(Run("window ApplicationFrameWindow Calc 0 0 640 480", "wait 0.02", "objects WindowScaffold(Clone)"), "WindowScaffold"));
			Run("key", "goal", "wait 0.7");
			Assert.Null(GameObject.Find("SaveLaptimeButton"));
			Assert.Contains("scene TrialEnding", Run("press Submit", "wait 0.35"));
		}

		[Fact]
		public void ResultCountsFourCoinsIntoACompletionWithItsPictureThenGoesToStageTwo()
		{
			// The first Submit skips the count and its show; it comes too early to leave.
			Start("Game", "wait 0.02", "coin", "coin", "coin", "coin", "key", "goal", "wait 0.1");
			var shown = Run("press Submit", "wait 0.05", "show");
			Assert.Contains("text TotalCoins: 4", shown);
			Assert.Contains("image GalleryImage gallery_1 1", shown);
			Assert.Contains("text SituationText: はじめてのぼうけん。", shown);
			// With the Result line removed no scene line is left, so that early Submit did not
			// leave the result.
			Assert.DoesNotContain("scene", shown.Replace("scene Result", ""));
			Assert.Equal(4, ResultController.TotalCoins);
			var prefs = File.ReadAllText(Prefs);
			// Prefs lines hold key, tab, type letter and value; CompleteStages "10" marks stage
			// one done and stage two not, as the title and gallery tests read it too.
			Assert.Contains("CompleteStages\ts:10", prefs);
			Assert.Contains("ReachedStageIndex\ti:0", prefs);
			Assert.Contains("scene Game", Run("wait 0.5", "press Submit", "wait 0.35"));
			Assert.Equal(2, GameController.StageNumber);
		}

		[Fact]
		public void ResultBelowFourCoinsCompletesNothingAndLetsTheFirstSubmitAfterSixTenthsLeave()
		{
			Start("Game", "wait 0.02", "coin", "coin", "coin", "key", "goal", "wait 0.3");
			Assert.DoesNotContain("scene", Run("press Escape", "wait 0.35"));
			// By now 0.3 + 0.35 = 0.65 seconds have passed, over the six tenths after which the
			// first Submit leaves.
			var left = Run("press Submit", "wait 0.35");
			Assert.Contains("scene Game", left);
			Assert.DoesNotContain("music_gallery", left);
			Assert.Equal(3, ResultController.TotalCoins);
			Assert.Contains("CompleteStages\ts:" + Environment.NewLine, File.ReadAllText(Prefs));
		}

		[Fact]
		public void RtaRunStopsAtTheLastResultAndSavesTheLapTimesAsAPngOnTheDesktop()
		{
			File.WriteAllText(Prefs, "RtaMode\ti:1\n");
			var home = Environment.GetEnvironmentVariable("HOME");
			var temp = Directory.CreateTempSubdirectory().FullName;
			var desktop = Directory.CreateDirectory(Path.Combine(temp, "Desktop")).FullName;
			// Pointing HOME at a temporary folder moves the Desktop special folder under it, which
			// the first assertion inside try confirms before the run.
			Environment.SetEnvironmentVariable("HOME", temp);
			try
			{
				Assert.Equal(desktop, Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
				var run = Start("SexyTitle", "wait 0.02", "press Submit", "wait 0.7", "key", "goal", "wait 0.7", "press Submit", "wait 0.4");
				Assert.Equal(2, GameController.StageNumber);
				var result = Run("key", "goal", "wait 0.05", "show");
				// Only the start of each lap line is matched, so the times after the comma are not
				// fixed.
				foreach (var text in new[] { "text LapTotal: ", "text Lap1: 1,  ", "text Lap2: 2,  ", "image SaveLaptimeButton save_laptime 1" })
				{
					Assert.Contains(text, result);
				}
				Run("click SaveLaptimeButton");
				// The name is MW- and LapSplit.StopDateTime to the minute as yyyy-MMdd-HHmm, so
				// the file is looked up by the same time the run stopped at.
				var png = File.ReadAllBytes(Path.Combine(desktop, "MW-" + LapSplit.StopDateTime.ToString("yyyy-MMdd-HHmm") + ".png"));
				Assert.Equal(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, png.Take(8));
				Assert.DoesNotContain("exception", run + result);
			}
			finally
			{
				Environment.SetEnvironmentVariable("HOME", home);
				Directory.Delete(temp, true);
			}
		}

		[Fact]
		public void ControlHelpFollowsTheLastDeviceUsedAndSavesIt()
		{
			Assert.Contains("image MoveHelpJoystick help_joystick 1", Start("Game", "wait 0.02", "show"));
			var keys = Run("press W", "show");
			Assert.Contains("image MoveHelpKeyboard help_keyboard 1", keys);
			Assert.DoesNotContain("MoveHelpJoystick", keys);
			Assert.Contains("ShowJoystickHelp\ti:0", File.ReadAllText(Prefs));
			// The stick moving while D is held is the key's doing; let go, it is the stick.
			Assert.Contains("MoveHelpKeyboard", Run("hold D", "axis Player1_Horizontal 1", "wait 0.02", "show"));
			// With D released and the stick still at 1, the help returns to the joystick and 1 is
			// saved.
			Assert.Contains("image MoveHelpJoystick help_joystick 1", Run("release D", "wait 0.02", "show"));
			Assert.Contains("ShowJoystickHelp\ti:1", File.ReadAllText(Prefs));
		}

		/// <summary>Calls send every 16 ms until the log holds that many lines; gives the milliseconds taken.</summary>
		static long Stream(string log, Action send, int lines)
		{
			var clock = Stopwatch.StartNew();
			// The loop stops after five seconds at most, so a helper that never writes fails the
			// checks below instead of hanging.
			while (clock.ElapsedMilliseconds < 5000 && (!File.Exists(log) || File.ReadAllLines(log).Length < lines))
			{
				send();
				Thread.Sleep(16);
			}
			return clock.ElapsedMilliseconds;
		}

		[Fact]
		public void HelpersReceiveTheirLinesAndAnUnchangedLineAgainAfterHalfASecond()
		{
			Start("Game");
			var log = Prefs + ".log";
			// PUPPET_LOG names the file the helpers' lines are read from; it is cleared again in
			// finally.
			Environment.SetEnvironmentVariable("PUPPET_LOG", log);
			try
			{
				// The hero's sprite name and flipX give the hero and True at the end of each
				// puppet line.
				var hero = new GameObject("Hero").AddComponent<SpriteRenderer>();
				hero.sprite = new Sprite("hero");
				hero.flipX = true;
				var puppet = new PuppetMaster();
				puppet.Open();
				Assert.True(puppet.IsPuppetActive);
				Stream(log, () => puppet.Send(new Vector3(1.7f, -2.2f), hero), 1);
				// Sending the same position again yields a second line only after 450 to 1000 ms,
				// the half-second resend of an unchanged line; a new position below comes within
				// 300 ms.
				Assert.InRange(Stream(log, () => puppet.Send(new Vector3(1.7f, -2.2f), hero), 2), 450, 1000);
				Assert.InRange(Stream(log, () => puppet.Send(new Vector3(3.9f, 4), hero), 3), 0, 300);
				puppet.Close();
				Assert.False(puppet.IsPuppetActive);

				// The next helper takes the same port, so the first must have let it go.
				var cannon = new CannonBullet();
				cannon.Open();
				Stream(log, () => cannon.Send(new Vector3(5.5f, 6), true), 4);
				cannon.Close();
				var water = new WaterFaller();
				water.Open();
				Stream(log, () => water.Fall(false, new Vector3(-1.5f, 2)), 5);
				water.Close();
				// Coordinates arrive cut toward zero: 1.7 gives 1, -2.2 gives -2, 3.9 gives 3 and
				// -1.5 gives -1.
				Assert.Equal(new[] { "1,-2,hero,True", "1,-2,hero,True", "3,4,hero,True", "5,6,True", "-1,2,False" }, File.ReadAllLines(log));
			}
			finally
			{
				Environment.SetEnvironmentVariable("PUPPET_LOG", null);
				File.Delete(log);
			}
		}

		[Fact]
		public void FlickeringLightRangeMovesWithinThreeAboveItsBase()
		{
			Start("Game", "wait 0.02");
			var light = GameObject.Find("FlickeringLight").GetComponent<Light>();
			var ranges = new List<float>();
			// Forty samples 0.02 seconds apart must each lie between 10 and 13, and a spread of at
			// least half a unit shows the range really moves.
			for (int i = 0; i < 40; i++)
			{
				Run("wait 0.02");
				ranges.Add(light.range);
			}
			Assert.All(ranges, r => Assert.InRange(r, 10, 13));
			Assert.InRange(ranges.Max() - ranges.Min(), 0.5f, 3);
		}

		[Fact]
		public void WalkerResetTurnsItToFaceLeftAndKeepsItThere()
		{
			Start("Game", "wait 0.02");
			var snake = GameObject.Find("Snake(Clone)");
			var walker = snake.GetComponent<Character>();
			// A fresh snake faces right; the first reset turns it left, and a second leaves it
			// left rather than flipping it back.
			Assert.True(walker.IsFacingRight);
			snake.GetComponent<ResetDirectionBrain>().ResetBrain();
			Assert.False(walker.IsFacingRight);
			snake.GetComponent<ResetDirectionBrain>().ResetBrain();
			Assert.False(walker.IsFacingRight);
		}
	}
}
