// The jobs that need no scene: save data, YAML files, water height, the TCP client, localization,
// the lap timer's text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Lean.Localization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Rect = WindowRects.WindowRects.Window;

namespace Tests
{
	/// <summary>
	/// xUnit builds a new instance for each test, so the Play constructor gives every test its own
	/// empty prefs file through PLAYERPREFS_FILE, and Dispose deletes it.
	/// </summary>
	public class PartsTests : Play
	{
		[Fact]
		public void SaveDataStartsAtDefaultsAndComesBackAfterSaving()
		{
			// Unload before Load so values are read from this test's empty prefs file and not kept
			// from an earlier test.
			SaveDataHolder.Unload();
			SaveDataHolder.Load();
			Assert.Equal((3, 3, true, 0, false, false), (SaveDataHolder.MusicVolume, SaveDataHolder.SoundEffectsVolume,
				SaveDataHolder.ShowJoystickHelp, SaveDataHolder.ReachedStageIndex, SaveDataHolder.IsStageCompleted(0), SaveDataHolder.IsRtaMode));

			// Completing stage 2 first pads the string: "01".
			SaveDataHolder.AddCompletedStage(1);
			SaveDataHolder.MusicVolume = 7;
			SaveDataHolder.IsRtaMode = true;
			SaveDataHolder.Save();
			// The saved line holds the key and its value separated by a tab.
			Assert.Contains("CompleteStages\ts:01", File.ReadAllText(Prefs));

			SaveDataHolder.MusicVolume = 0;
			SaveDataHolder.Load();
			Assert.Equal(0, SaveDataHolder.MusicVolume); // read once a session
			// Unload lets the next Load read the saved file again, which brings back 7 and the RTA
			// flag.
			SaveDataHolder.Unload();
			SaveDataHolder.Load();
			Assert.Equal((7, true, false, true), (SaveDataHolder.MusicVolume, SaveDataHolder.IsRtaMode, SaveDataHolder.IsStageCompleted(0), SaveDataHolder.IsStageCompleted(1)));
			// The test requires index 2 to throw, so the completed-stage index here ends at 1.
			Assert.Throws<IndexOutOfRangeException>(() => SaveDataHolder.AddCompletedStage(2));
		}

		/// <summary>
		/// Public get/set properties give YamlAccessor the members to write and read back.
		/// </summary>
		public class Map
		{
			public string Name { get; set; }
			public List<int> Values { get; set; }
		}

		[Fact]
		public void YamlFilesComeBackAsSavedAndAMissingFileGivesNothing()
		{
			var path = Prefs + ".yaml";
			YamlAccessor.Save(path, new Map { Name = "stage", Values = new List<int> { 3, 1, 4 } });
			var map = YamlAccessor.LoadFromFile<Map>(path);
			// Deleting right after loading cleans up and also sets up the missing-file check
			// below.
			File.Delete(path);
			Assert.Equal("stage", map.Name);
			Assert.Equal(new[] { 3, 1, 4 }, map.Values);
			Assert.Null(YamlAccessor.LoadFromFile<Map>(path));
			Assert.Null(YamlAccessor.LoadFromResources<Map>("StageData/none.yaml"));
		}

		[Fact]
		public void WaterKeepsItsVolumeAsTheScreenEdgesSqueezeTheWindow()
		{
			var water = new WindowWaterHeight(3, 5);
			// With the window fully on screen, the starting height of 3 comes back unchanged.
			Assert.Equal(new Vector2(200, 3), water.CurrentHeight(new Rect { Left = 100, Top = 100, Width = 400 }));
			// Past the left edge: the visible 6 of 10 hold the same water, higher, with no cap.
			Assert.Equal(new Vector2(9, 5), water.CurrentHeight(new Rect { Left = -4, Width = 10 }));
			Assert.Equal(20, water.CurrentHeight(new Rect { Left = -8.5f, Width = 10 }).y, 3);
			// Overflow stays false here even though 20 is above 5, because the left edge applies
			// no cap.
			Assert.False(water.Overflow);
			// Past the right edge of the 1920-wide screen: 100 of 200 visible would give 6, capped at 5.
			Assert.Equal(new Vector2(0, 5), water.CurrentHeight(new Rect { Left = 1820, Width = 200 }));
			Assert.True(water.Overflow);
			// After the capped read, the base appears to shrink to what fit: 5 × 100 / 200 = 2.5,
			// seen here with the window fully visible, and Overflow clears.
			Assert.Equal(2.5f, water.CurrentHeight(new Rect { Width = 200 }).y);
			Assert.False(water.Overflow);
		}

		[Fact]
		public void TcpClientReadsWhatTheServerWritesUntilThePeerCloses()
		{
			// Binding port 0 and releasing it finds a free port for the server.
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			var server = new TcpipServer(port);
			server.Activate(1);
			// With no client waiting, Accept returns null.
			Assert.Null(server.Accept());
			var client = new TcpipConnection("127.0.0.1", port);
			// Read before Open returns -1.
			Assert.Equal(-1, client.Read(new byte[4], 4, 10));
			Assert.True(client.Open());
			TcpipConnection accepted = null;
			// The connection arrives asynchronously, so Accept is polled up to 100 times, 10 ms
			// apart.
			for (int i = 0; i < 100 && accepted == null; i++)
			{
				accepted = server.Accept();
				System.Threading.Thread.Sleep(10);
			}
			var line = Encoding.ASCII.GetBytes("1,2,hero,False\n");
			accepted.Write(line, line.Length);
			var buffer = new byte[64];
			// Read returns the count of bytes received, here the whole line.
			Assert.Equal(line.Length, client.Read(buffer, buffer.Length, 200));
			Assert.Equal("1,2,hero,False\n", Encoding.ASCII.GetString(buffer, 0, line.Length));
			// A null buffer gives 0.
			Assert.Equal(0, client.Read(null, 4, 10));
			client.Close();
			// Once the client closes, the server-side Read returns -1.
			Assert.Equal(-1, accepted.Read(buffer, buffer.Length, 200));
			accepted.Close();
			server.Deactivate();
			// After Deactivate, nothing listens, so Open fails.
			Assert.False(new TcpipConnection("127.0.0.1", port).Open());
		}

		[Fact]
		public void LocalizationReadsQuotedSpacedAndCommentRows()
		{
			var folder = Directory.CreateTempSubdirectory().FullName;
			File.WriteAllLines(Path.Combine(folder, "Japanese.txt"), new[]
			{
				"#Japanese,ja,ja-JP",
				"# Comment,not a row",
				"\"Quoted\",\"a, b\"",
				"Spaced, Value",
				"Blank,  ",
				"Lines,one\\ntwo",
				"\"Unquoted\",second",
			});
			// The header "#x,y" has only two fields.
			File.WriteAllText(Path.Combine(folder, "Bad.txt"), "#x,y\nQuoted,bad\n");
			var go = new GameObject("Localization");
			// Unity does not run Awake on an inactive object, so the fields below are set before
			// the component starts.
			go.SetActive(false);
			var localization = go.AddComponent<Localization>();
			localization.LeanLocalization = new GameObject("Lean").AddComponent<LeanLocalization>();
			Set(localization, "_releaseLanguagesDirectory", folder);

			// Setting CurrentLanguage loads Japanese.txt from the folder set above.
			localization.CurrentLanguage = "Japanese";
			// Quotes keep the comma inside the value.
			Assert.Equal("a, b", Localization.Text("Quoted"));
			Assert.Equal("Value", Localization.Text("Spaced"));
			// A literal backslash-n in the file becomes a newline.
			Assert.Equal("one\ntwo", Localization.Text("Lines"));
			Assert.Equal("second", Localization.Text("Unquoted"));
			// A missing key returns the key itself (see "Missing"), so the "# Comment" line was
			// not read as a row.
			Assert.Equal("Comment", Localization.Text("Comment"));
			// A value of only spaces also falls back to the key.
			Assert.Equal("Blank", Localization.Text("Blank"));
			Assert.Equal("Missing", Localization.Text("Missing"));
			// A file whose header has fewer than three fields is no language: nothing changes.
			localization.CurrentLanguage = "Bad";
			Assert.Equal("Japanese", localization.CurrentLanguage);
			Assert.Equal("ja", GameObject.Find("Japanese").GetComponent<LeanLanguage>().TranslationCode);
			Directory.Delete(folder, true);
		}

		[Fact]
		public void LapTimesShowSecondsUnderAMinuteAndMinutesFromOne()
		{
			var go = new GameObject("LapSplit");
			// The object is kept inactive for the same reason as the localization object.
			go.SetActive(false);
			var laps = go.AddComponent<LapSplit>();
			laps.TotalText = new GameObject("Total").AddComponent<Text>();
			laps.LapTexts = new List<Text> { new GameObject("Lap1").AddComponent<Text>(), new GameObject("Lap2").AddComponent<Text>() };
			var start = new DateTime(2026, 1, 1);
			LapSplit.StartDateTime = start;
			LapSplit.LapTimes = new Dictionary<int, DateTime> { [1] = start.AddMilliseconds(42567) };
			LapSplit.StopDateTime = start.AddMilliseconds(75300);
			Engine.Call(laps, "Update");
			Assert.Equal("1:15.30", laps.TotalText.text);
			// Lap 1 at 42.567 s shows 42.56, so the text is cut to two decimals, not rounded.
			Assert.Equal("1,  42.56", laps.LapTexts[0].text);
			// No time is recorded for lap 2, so its text is hidden.
			Assert.False(laps.LapTexts[1].gameObject.activeSelf);
		}
	}
}
