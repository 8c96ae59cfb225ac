/*
 * Stores the save slot passed to Initialize, then invokes the finish callback; a non-string
 * parameter leaves the slot null.
 */
using System;

namespace ZP1Engine
{
	public class SaveManager : ClassHandle<SaveManager>
	{
		private string _saveSlot;
		
		public override void Initialize(Action finish = null, object parameter = null)
		{
			_saveSlot = parameter as string;
			finish?.Invoke();
		}
	}
}
