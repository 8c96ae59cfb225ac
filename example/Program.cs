/*
 * Builds in code the node tree that ZP1Engine's managers and button expect, adds it to a SceneTree
 * so each node's _Ready runs, then reads commands from standard input. The press, wait, enable and
 * sound commands drive one ButtonBarBehaviour. Only wait advances the _frames clock behind every
 * time stamp, by stepping the tree in 0.1 s frames. Signal handlers and Print report the button
 * after each valid command.
 */
using System;
using System.Globalization;
using System.Linq;
using Godot;

namespace ZP1Engine.Example
{
	/// <summary>
	/// Plays the engine's part on the stand-in in stubs/Godot: builds in code the nodes that a scene
	/// would hold, then reads the player's commands from standard input.
	/// </summary>
	public class Program : Godot.Object
	{
		private readonly SceneTree _tree = new SceneTree();
		private int _frames;

		/// <summary>
		/// Each frame is 0.1 s, so 25 frames reads "2.5 s". The invariant culture keeps the decimal
		/// point a dot.
		/// </summary>
		private string Time => (_frames / 10.0).ToString("0.0", CultureInfo.InvariantCulture) + " s";

		public static void Main(string[] args)
		{
			new Program().Run(args.Length > 0 ? args[0] : "slot1");
		}

		/// <summary>
		/// The nodes that ButtonBarBehaviour looks up, with a blank 60x10 texture for the bar.
		/// </summary>
		public static ButtonBarBehaviour CreateButton()
		{
			// The children go in while the button is outside the tree, so no _Ready runs until the
			// button joins the root. Then the children's _Ready runs before the button's.
			var button = new ButtonBarBehaviour
			{
				Name = "ButtonBar", Text = "Brew", MaxTime = 3,
				UseSound = new AudioStream(), FinishSound = new AudioStream()
			};
			foreach (var name in new[] { "ButtonGreen", "ButtonRed" })
			{
				var sprite = new Sprite { Name = name };
				sprite.AddChild(new Label { Name = "Label" });
				button.AddChild(sprite);
			}

			button.AddChild(new AudioStreamPlayer2D { Name = "UseSound" });
			button.AddChild(new AudioStreamPlayer2D { Name = "FinishSound" });

			var texture = new ImageTexture();
			texture.Create(60, 10);
			var flaskBar = new Sprite { Name = "FlaskBar", Visible = false };
			flaskBar.AddChild(new Sprite { Name = "Bar", Texture = texture });
			button.AddChild(flaskBar);
			return button;
		}

		private void Run(string saveSlot)
		{
			var gameManager = new GameManager { Name = "GameManager" };
			// GameManager joins the tree before Initialize, so its _Ready has already run when the
			// save slot is passed in.
			_tree.Root.AddChild(gameManager);
			gameManager.Initialize(saveSlot);
			Console.WriteLine($"save slot: {saveSlot}");

			var stageManager = new StageManager { Name = "StageManager" };
			var parts = new Node2D { Name = "Parts" };
			parts.AddChild(new Node2D { Name = "Problem1" });
			parts.AddChild(new Node2D { Name = "Problem2" });
			stageManager.AddChild(parts);
			// The private field is set by reflection before the manager enters the tree, because
			// its _Ready runs inside the AddChild below. The printed visibility reflects that
			// moment.
			stageManager.Set("_hideChildsOnStart", new NodePath("Parts"));
			_tree.Root.AddChild(stageManager);
			var visible = parts.GetChildren().Select(part => $"{part.Name} {((Node2D)part).Visible}");
			Console.WriteLine("stage parts visible: " + string.Join(", ", visible));

			var button = CreateButton();
			// Signals call their handlers by name through reflection, which also finds these
			// private methods.
			button.Connect("TimeTick", this, nameof(OnTimeTick));
			button.Connect("Finish", this, nameof(OnFinish));
			_tree.Root.AddChild(button);
			EventsManager.OnSoundSetEnable += enable => Console.WriteLine($"sound set to {enable}");
			Print(button);

			string line;
			while ((line = Console.ReadLine()) != null)
			{
				var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
				// A blank line gives no words, so command is empty and falls through to the
				// unknown-command branch.
				var command = words.Length > 0 ? words[0] : "";
				if (words.Length == 1 && command == "press")
				{
					button.ButtonPressed();
				}
				else if (words.Length == 2 && command == "wait" &&
				         double.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds))
				{
					// Seconds become whole 0.1 s frames through Math.Round: "wait 2.5" gives 25
					// frames, while 0.04 or a negative value gives none.
					for (var frame = 0; frame < Math.Round(seconds * 10); frame++)
					{
						// The clock moves before Idle, so signals raised in this frame print the
						// frame's end time.
						_frames++;
						_tree.Idle(0.1f);
					}
				}
				else if (words.Length == 2 && command == "enable" && bool.TryParse(words[1], out var enable))
				{
					button.Enable = enable;
				}
				else if (words.Length == 2 && command == "sound" && bool.TryParse(words[1], out var sound))
				{
					GameManager.Settings.SoundEnable = sound;
				}
				else
				{
					Console.WriteLine($"unknown or malformed command: {line}");
					// Skips Print, so a bad command adds no state line.
					continue;
				}

				Print(button);
			}
		}

		private void OnTimeTick()
		{
			Console.WriteLine($"{Time}: TimeTick");
		}

		private void OnFinish()
		{
			Console.WriteLine($"{Time}: Finish");
		}

		private void Print(ButtonBarBehaviour button)
		{
			var shows = button.GetNode<Sprite>("ButtonGreen").Visible ? "green"
				: button.GetNode<Sprite>("ButtonRed").Visible ? "red" : "none";
			var flaskBar = button.GetNode<Sprite>("FlaskBar");
			var bar = button.GetNode<Sprite>("FlaskBar/Bar");
			Console.WriteLine(string.Format(CultureInfo.InvariantCulture,
				"{0}: button {1}, bar {2}, scale {3:0.00}, x {4:0.0}",
				Time, shows, flaskBar.Visible ? "shown" : "hidden", bar.Scale.x, bar.Position.x));
		}
	}
}
