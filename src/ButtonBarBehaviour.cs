/*
 * Turns presses into a timed progress run. A press while idle shows the flask bar and starts a
 * repeating one-second timer; each tick advances _currentTime and plays the use sound. Once the
 * count passes MaxTime, the run stops, plays the finish sound, hides the bar and emits Finish.
 * Presses during a run advance it at once. The exported setters only store their values until
 * _Ready sets _isReady, and after that they also push them to the child nodes.
 */
using Godot;

namespace ZP1Engine
{
	public class ButtonBarBehaviour : Godot.Node
	{
		[Signal]
		public delegate void Finish();

		[Signal]
		public delegate void TimeTick();

		private bool _enable = true;

		[Export]
		public bool Enable
		{
			get => _enable;
			set => SetEnable(value);
		}

		[Export]
		public string Text
		{
			get => _text;
			set => SetText(value);
		}

		[Export]
		public int MaxTime = 3;

		[Export]
		public AudioStream UseSound
		{
			get => _useSound;
			set => SetUseSound(value);
		}

		[Export]
		public AudioStream FinishSound
		{
			get => _finishSound;
			set => SetFinishSound(value);
		}

		private string _text;
		private AudioStream _useSound;
		private AudioStream _finishSound;
		private Timer _timer;
		private int _currentTime;

		private int _autoklik_prev_count;
		private int _autoklik_onoff_prev;

		private Timer _blockTimer;
		/// <summary>
		/// True for 0.1 s after a finish. ButtonPressed ignores presses in that window, so a press
		/// landing right at completion doesn't start a new run.
		/// </summary>
		private bool _blockTimeOnFinish;

		private bool _isReady;
		/// <summary>
		/// Lets SetEnable call ForceStop only on a change from enabled to disabled, not on repeated
		/// false assignments.
		/// </summary>
		private bool _prevEnable;

		public override void _Ready()
		{
			_isReady = true;
			_prevEnable = _enable;
			GetNode<Label>("ButtonGreen/Label").Text = Tr(_text);
			GetNode<Label>("ButtonRed/Label").Text = Tr(_text);

			GetNode<AudioStreamPlayer2D>("UseSound").Stream = _useSound;
			GetNode<AudioStreamPlayer2D>("FinishSound").Stream = _finishSound;

			// Created in code and added as a child so it runs in the tree; its timeout drives
			// TimerFunc once per second.
			_timer = new Timer();
			AddChild(_timer);
			_timer.Connect("timeout", this, "TimerFunc");
			_timer.WaitTime = 1;
			_timer.OneShot = false;

			_blockTimer = new Timer();
			AddChild(_blockTimer);
			_blockTimer.Connect("timeout", this, "BlockTick");
			_blockTimer.WaitTime = 0.1f;
			_blockTimer.OneShot = true;

			// Must follow the timer setup, because UpdateView reads _timer.IsStopped().
			UpdateView();
			UpdateAutoklik();
			UpdateOnOffAutoklik();
		}

		private void BlockTick()
		{
			_blockTimeOnFinish = false;
		}

		private void SetEnable(bool value)
		{
			_enable = value;

			if (!_isReady)
			{
				return;
			}

			if (_prevEnable != _enable)
			{
				_prevEnable = _enable;
				if (!_enable)
				{
					ForceStop();
				}
			}

			UpdateView();
		}

		private void SetText(string value)
		{
			_text = value;

			if (!_isReady)
			{
				return;
			}

			GetNode<Label>("ButtonGreen/Label").Text = Tr(value);
			GetNode<Label>("ButtonRed/Label").Text = Tr(value);
		}

		private void SetUseSound(AudioStream value)
		{
			_useSound = value;

			if (!_isReady)
			{
				return;
			}

			GetNode<AudioStreamPlayer2D>("UseSound").Stream = value;
		}

		private void SetFinishSound(AudioStream value)
		{
			_finishSound = value;

			if (!_isReady)
			{
				return;
			}

			GetNode<AudioStreamPlayer2D>("FinishSound").Stream = value;
		}

		private void UpdateAutoklik()
		{
			_timer.Paused = false;
			_timer.WaitTime = 1;
		}

		private void UpdateOnOffAutoklik()
		{
			
		}

		private void UpdateView()
		{
			// Green shows only while enabled and idle, red whenever disabled; ButtonPressed treats
			// a visible red sprite as a refusal.
			GetNode<Sprite>("ButtonGreen").Visible = Enable && _timer.IsStopped();
			GetNode<Sprite>("ButtonRed").Visible = !Enable;
			
			// Skipping the bar here avoids dividing by a zero MaxTime in BarScale.
			if (MaxTime == 0)
			{
				return;
			}

			BarScale(GetNode<Sprite>("FlaskBar/Bar"), _currentTime, MaxTime);
		}

		/// <summary>
		/// Hides the bar and refreshes the view before emitting Finish, so listeners see the final
		/// state. The caller has already stopped the timer, so green shows again.
		/// </summary>
		private void FinishProgress()
		{
			if (GameManager.Settings.SoundEnable)
			{
				GetNode<AudioStreamPlayer2D>("FinishSound").Play();
			}

			GetNode<Node2D>("FlaskBar").Visible = false;
			UpdateView();
			EmitSignal("Finish");
		}

		private void ForceStop()
		{
			_currentTime = 0;
			_timer.Stop();
			GetNode<Sprite>("FlaskBar").Visible = false;
			UpdateView();
		}

		/// <summary>
		/// With MaxTime 3, ticks raise the count to 1, 2 and 3 with a use sound each, and the
		/// fourth tick reaches 4 &gt; 3 and finishes. TimeTick fires on every call, even when
		/// disabled.
		/// </summary>
		private void TimerFunc()
		{
			EmitSignal("TimeTick");
			
			if (!Enable)
			{
				ForceStop();
				return;
			}

			_currentTime++;
			if (_currentTime > MaxTime)
			{
				_blockTimeOnFinish = true;
				_blockTimer.Start();

				_currentTime = 0;
				_timer.Stop();
				FinishProgress();
			}
			else
			{
				if (GameManager.Settings.SoundEnable)
				{
					GetNode<AudioStreamPlayer2D>("UseSound").Play();
				}
			}

			UpdateView();
		}

		/// <summary>
		/// Clamps the ratio to 0..1 and scales x while keeping the left edge of a centered sprite
		/// fixed: width 100 and ratio 0.5 give scale 0.5 and x = -50 + 25 = -25, so the bar spans
		/// -50..0.
		/// </summary>
		private void BarScale(Sprite item_to_scale, float durability, float max_durability)
		{
			float scaling_ratio = durability / max_durability;
			scaling_ratio = (scaling_ratio < 0) ? 0 : (scaling_ratio > 1) ? 1 : scaling_ratio;

			Vector2 size = new Vector2(item_to_scale.Texture.GetWidth(), item_to_scale.Texture.GetHeight());
			item_to_scale.Scale = new Vector2(scaling_ratio, item_to_scale.Scale.y);
			item_to_scale.Position = new Vector2(-size.x / 2 + size.x * scaling_ratio / 2, 0);
		}

		/// <summary>
		/// When idle with MaxTime at or below zero, TimerFunc raises the count from 0 to 1, which
		/// already exceeds MaxTime, so it finishes immediately. When a run is active, each press
		/// calls TimerFunc as an extra step.
		/// </summary>
		public void ButtonPressed()
		{
			if (GetNode<Sprite>("ButtonRed").Visible ||
			    _blockTimeOnFinish)
			{
				return;
			}
			
			UpdateAutoklik();

			if (_timer.IsStopped())
			{
				if (MaxTime <= 0)
				{
					_currentTime = 0;
					TimerFunc();

					if (GameManager.Settings.SoundEnable)
					{
						GetNode<AudioStreamPlayer2D>("UseSound").Play();
					}

					return;
				}

				GetNode<Node2D>("FlaskBar").Visible = true;
				_timer.Start();
				_currentTime = 0;
				UpdateView();
			}
			else
			{
				TimerFunc();
			}
		}
	}
}
