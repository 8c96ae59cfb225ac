/*
 * Drives a ButtonBarBehaviour from Program.CreateButton through a SceneTree stepped in 0.1 s
 * frames, counting its TimeTick and Finish signals and the players' Play calls. xUnit makes a
 * fresh instance, tree and button for each test. GameManager.Settings is static, so the
 * constructor resets it, and the assembly attribute runs the tests one at a time.
 */
using System;
using Godot;
using Xunit;
using ZP1Engine.Example;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZP1Engine.Tests
{
	public class ButtonBarBehaviourTests : Godot.Object
	{
		private readonly SceneTree _tree = new SceneTree();
		private readonly ButtonBarBehaviour _button = Program.CreateButton();
		private int _ticks;
		private int _finishes;

		public ButtonBarBehaviourTests()
		{
			// Undoes any sound setting left behind by a previous test.
			GameManager.Settings.Initialize();
			_button.Connect("TimeTick", this, nameof(OnTimeTick));
			_button.Connect("Finish", this, nameof(OnFinish));
		}

		private void OnTimeTick() => _ticks++;

		private void OnFinish() => _finishes++;

		private void Wait(double seconds)
		{
			for (var frame = 0; frame < Math.Round(seconds * 10); frame++)
			{
				_tree.Idle(0.1f);
			}
		}

		private bool Shows(string path) => _button.GetNode<CanvasItem>(path).Visible;

		private int Plays(string player) => _button.GetNode<AudioStreamPlayer2D>(player).PlayCount;

		[Fact]
		public void RunTicksEverySecondAndFinishesOnTheTickAfterMaxTime()
		{
			_tree.Root.AddChild(_button);
			_button.ButtonPressed();
			Assert.False(Shows("ButtonGreen"));
			Assert.True(Shows("FlaskBar"));

			Wait(2);
			var bar = _button.GetNode<Sprite>("FlaskBar/Bar");
			// After 2 s of a 3 s run there are two ticks, each with a UseSound play, and no finish
			// yet.
			Assert.Equal((2, 2, 0), (_ticks, Plays("UseSound"), _finishes));
			// Scale is elapsed time over MaxTime, 2/3, and x is -30 + 60 × 2/3 / 2 = -10 for the
			// 60-wide texture.
			Assert.Equal(2f / 3, bar.Scale.x, 3);
			Assert.Equal(-30 + 60 * 2f / 3 / 2, bar.Position.x, 3);

			Wait(2);
			// Finish arrives on the fourth tick, one past MaxTime, with three UseSound plays and
			// one FinishSound play in all.
			Assert.Equal((4, 3, 1, 1), (_ticks, Plays("UseSound"), Plays("FinishSound"), _finishes));
			Assert.True(Shows("ButtonGreen"));
			Assert.False(Shows("FlaskBar"));
		}

		[Fact]
		public void PressDuringRunAdvancesItAndPressRightAfterFinishIsIgnored()
		{
			_tree.Root.AddChild(_button);
			// Four presses before any frame give no finish yet; one second later there is exactly
			// one.
			for (var press = 0; press < 4; press++)
			{
				_button.ButtonPressed();
			}

			Assert.Equal(0, _finishes);

			Wait(1);
			Assert.Equal(1, _finishes);
			// A press in the frame where the run finished leaves the bar hidden; one frame later a
			// press starts a new run.
			_button.ButtonPressed();
			Assert.False(Shows("FlaskBar"));

			Wait(0.1);
			_button.ButtonPressed();
			Assert.True(Shows("FlaskBar"));
		}

		[Fact]
		public void WithNoDurationPressFinishesAtOnce()
		{
			// Set before the tree is entered; one press then gives a tick, a finish and a
			// FinishSound play without any frame stepped.
			_button.MaxTime = 0;
			_tree.Root.AddChild(_button);
			_button.ButtonPressed();
			Assert.Equal((1, 1, 1), (_ticks, _finishes, Plays("FinishSound")));
			Assert.True(Shows("ButtonGreen"));
			Assert.False(Shows("FlaskBar"));
		}

		[Fact]
		public void DisablingStopsRunAndIgnoresPresses()
		{
			_tree.Root.AddChild(_button);
			_button.ButtonPressed();
			Wait(1);
			_button.Enable = false;
			Assert.True(Shows("ButtonRed"));
			Assert.False(Shows("FlaskBar"));
			Assert.Equal(0, _button.GetNode<Sprite>("FlaskBar/Bar").Scale.x);

			_button.ButtonPressed();
			Assert.False(Shows("FlaskBar"));

			_button.Enable = true;
			// Re-enabling does not resume the stopped run: four seconds pass with no Finish.
			Wait(4);
			Assert.True(Shows("ButtonGreen"));
			Assert.Equal(0, _finishes);
		}

		[Fact]
		public void EnableSetBeforeReadyIsAppliedAtReady()
		{
			// Set while outside the tree; the assertions show it applied once the button enters.
			_button.Enable = false;
			_tree.Root.AddChild(_button);
			Assert.True(Shows("ButtonRed"));
			Assert.False(Shows("ButtonGreen"));
		}

		[Fact]
		public void TextAndSoundsReachLabelsAndPlayersBeforeAndAfterReady()
		{
			_tree.Root.AddChild(_button);
			Assert.Equal("Brew", _button.GetNode<Label>("ButtonRed/Label").Text);
			Assert.Same(_button.UseSound, _button.GetNode<AudioStreamPlayer2D>("UseSound").Stream);

			var sound = new AudioStream();
			// Set after the button entered the tree, these values reach both labels and the player
			// at once.
			_button.Text = "Mix";
			_button.FinishSound = sound;
			Assert.Equal("Mix", _button.GetNode<Label>("ButtonGreen/Label").Text);
			Assert.Equal("Mix", _button.GetNode<Label>("ButtonRed/Label").Text);
			Assert.Same(sound, _button.GetNode<AudioStreamPlayer2D>("FinishSound").Stream);
		}

		[Fact]
		public void WithSoundOffRunPlaysNoSound()
		{
			GameManager.Settings.SoundEnable = false;
			_tree.Root.AddChild(_button);
			_button.ButtonPressed();
			Wait(4);
			Assert.Equal((1, 0, 0), (_finishes, Plays("UseSound"), Plays("FinishSound")));
		}
	}
}
