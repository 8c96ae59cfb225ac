/*
 * Singleton holding the sound toggle. Initialize turns sound on without notifying anyone, while
 * any assignment to SoundEnable also raises EventsManager.OnSoundSetEnable.
 */
using System;

namespace ZP1Engine
{
	public class Settings : ClassHandle<Settings>
	{
		private bool _soundEnable;
		public bool SoundEnable
		{
			get => _soundEnable;
			set => SetSoundEnable(value);
		}

		public override void Initialize(Action finish = null, object parameter = null)
		{
			_soundEnable = true;
			
			finish?.Invoke();
		}

		private void SetSoundEnable(bool enable)
		{
			_soundEnable = enable;
			EventsManager.OnSoundSetEnable?.Invoke(enable);
		}
	}
}
