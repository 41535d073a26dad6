// The host's commands: the player's input, what is on screen as text, the platformer engine's
// events in the Game scene, and the desktop's windows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using MoreMountains.CorgiEngine;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
	public static class Host
	{
		/// <summary>What the scene wires to its UI objects: a click, a pointer down or up, a slider moved.</summary>
		public static readonly Dictionary<GameObject, Action> Clicks = new Dictionary<GameObject, Action>();
		public static readonly Dictionary<GameObject, Action> Downs = new Dictionary<GameObject, Action>();
		public static readonly Dictionary<GameObject, Action> Ups = new Dictionary<GameObject, Action>();
		public static readonly Dictionary<GameObject, Action<float>> Slides = new Dictionary<GameObject, Action<float>>();

		/// <summary>Starts play at the scene, with the desktop holding only the game's own window.</summary>
		public static void Start(string scene)
		{
			Scenes.Register();
			PlaceHelpers();
			WindowRects.User32.Connect();
			WindowRects.WindowRects.Desktop.Clear();
			WindowRects.WindowRects.Desktop.Add(new WindowRects.WindowRects.Window
			{
				ClassName = "UnityWndClass", Name = Constant.ApplicationName, Width = 1280, Height = 768,
			});
			Engine.Start(scene, typeof(Constant).Assembly);
		}

		/// <summary>
		/// The helper programs' stand-ins go where the game starts them: the puppet helpers under each
		/// AppExePath in the current folder, move_window.exe there too.
		/// </summary>
		static void PlaceHelpers()
		{
			var here = Directory.GetCurrentDirectory();
			var path = typeof(PuppetMaster).GetField("AppExePath", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
			foreach (var helper in new[] { new PuppetMaster(), new CannonBullet(), new WaterFaller() })
			{
				File.Copy(Path.Combine(AppContext.BaseDirectory, "puppet.sh"), Path.Combine(here, (string)path.GetValue(helper)), true);
			}
			var moveWindow = Path.Combine(AppContext.BaseDirectory, "move_window.exe");
			if (Path.GetFullPath(moveWindow) != Path.Combine(here, "move_window.exe"))
			{
				File.Copy(moveWindow, Path.Combine(here, "move_window.exe"), true);
			}
		}

		public static void Command(string line)
		{
			var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
			{
				return;
			}
			float Number(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
			switch (words[0])
			{
				case "wait":
					Engine.Run(Number(1));
					break;
				case "press":
					Input.Press(words[1]);
					Engine.Frame();
					break;
				case "hold":
					Input.Hold(Enum.Parse<KeyCode>(words[1]));
					break;
				case "release":
					Input.Release(Enum.Parse<KeyCode>(words[1]));
					break;
				case "axis":
					Input.SetAxis(words[1], Number(2));
					break;
				case "click":
					Click(Find(words[1]));
					break;
				case "down":
					Pointer(Find(words[1]), Downs, true);
					break;
				case "up":
					Pointer(Find(words[1]), Ups, false);
					break;
				case "slide":
					Slides[Find(words[1])](Number(2));
					break;
				case "show":
					Show();
					break;
				case "objects":
					foreach (var o in Engine.Live.Where(o => o.name == words[1] && o.activeInHierarchy))
					{
						var sprite = o.GetComponent<SpriteRenderer>()?.sprite?.name ?? "-";
						var collider = o.GetComponent<Collider2D>();
						Engine.Print($"{o.name} {o.transform.position} sprite {sprite} collider {(collider == null ? "-" : collider.enabled ? "on" : "off")}");
					}
					break;
				case "coin":
				case "key":
				case "stomp":
				case "goal":
					GameEvent(words[0]);
					break;
				case "window":
					Window(words[1], words[2], Number(3), Number(4), Number(5), Number(6));
					break;
				case "quit":
					Application.Quit();
					break;
				default:
					Engine.Print("unknown command: " + line);
					break;
			}
		}

		static GameObject Find(string name)
			=> Engine.Live.FirstOrDefault(o => o.name == name && o.activeInHierarchy) ?? throw new ArgumentException("no active object " + name);

		static void Click(GameObject target)
		{
			Pointer(target, Downs, true);
			Engine.Frame();
			var toggle = target.GetComponent<Toggle>();
			if (toggle != null)
			{
				// A toggle of a group turns on; a lone checkbox flips.
				toggle.isOn = toggle.group != null || !toggle.isOn;
			}
			Pointer(target, Clicks, false);
			Engine.Frame();
		}

		static void Pointer(GameObject target, Dictionary<GameObject, Action> handlers, bool down)
		{
			if (target.transform is RectTransform rect)
			{
				Input.mousePosition = rect.rect.center;
			}
			Input.SetMouse(0, down);
			if (handlers.TryGetValue(target, out var handler))
			{
				handler();
			}
		}

		/// <summary>Each active UI element: text, toggle on/off, image sprite and alpha.</summary>
		static void Show()
		{
			Engine.Print("scene " + SceneManager.GetActiveScene().name);
			foreach (var o in Engine.Live.Where(o => o.activeInHierarchy))
			{
				foreach (var c in o.GetComponents<Component>())
				{
					switch (c)
					{
						case Text text when text.enabled:
							Engine.Print($"text {o.name}: {text.text.Replace("\n", "\\n")}");
							break;
						case TMPro.TextMeshProUGUI text when text.enabled:
							Engine.Print($"text {o.name}: {text.text}");
							break;
						case Toggle toggle:
							Engine.Print($"toggle {o.name} {(toggle.isOn ? "on" : "off")}");
							break;
						case Image image when image.enabled && o.GetComponent<Toggle>() == null:
							Engine.Print(FormattableString.Invariant($"image {o.name} {image.sprite?.name ?? "-"} {image.color.a:0.##}"));
							break;
					}
				}
			}
		}

		/// <summary>The platformer engine's events in the Game scene.</summary>
		static void GameEvent(string name)
		{
			var goal = GameObject.Find("LevelGoal").GetComponent<LevelGoal>();
			var player = GameObject.Find("Player").GetComponent<Character>();
			switch (name)
			{
				case "coin":
					// The player touches a coin: it goes, and the engine adds a point.
					var coin = Engine.Live.FirstOrDefault(o => o.name == "Coins(Clone)" && o.activeInHierarchy);
					if (coin)
					{
						coin.SetActive(false);
						GameObject.Find("GameManager").GetComponent<GameManager>().AddPoints(1);
					}
					Engine.Frame();
					break;
				case "key":
					goal.KeyItem.SetActive(false);
					Engine.Frame();
					break;
				case "stomp":
					// The player falls onto the switch from above in a jump.
					var button = GameObject.Find("Switch");
					player.transform.position = button.transform.position + Vector3.up * 2;
					Engine.Frame();
					player.MovementState.ChangeState(CharacterStates.MovementStates.Jumping);
					player.transform.position = button.transform.position + Vector3.up * 0.5f;
					Engine.TriggerEnter(button, player.GetComponent<Collider2D>());
					Engine.Frame();
					player.MovementState.ChangeState(CharacterStates.MovementStates.Idle);
					break;
				case "goal":
					// The open door takes the player out of the level, through the loading screen.
					if (goal.Collider.enabled)
					{
						player.transform.position = goal.transform.position;
						GameObject.Find("GameController").GetComponent<GameController>().ExitScene();
						SceneManager.LoadScene("LoadingScreen");
						Engine.Frame();
					}
					break;
			}
		}

		/// <summary>Adds a desktop window, or moves the one of that class and title.</summary>
		static void Window(string className, string title, float left, float top, float width, float height)
		{
			var window = WindowRects.WindowRects.Desktop.FirstOrDefault(w => w.ClassName == className && w.Name == title);
			if (window == null)
			{
				window = new WindowRects.WindowRects.Window { ClassName = className, Name = title };
				WindowRects.WindowRects.Desktop.Add(window);
			}
			window.Left = left;
			window.Top = top;
			window.Width = width;
			window.Height = height;
		}
	}
}
