/*
 * Holds a static hook that Settings invokes whenever SoundEnable is assigned.
 */
using System;

namespace ZP1Engine
{
	public class EventsManager
	{
		public static Action<bool> OnSoundSetEnable;
	}
}
