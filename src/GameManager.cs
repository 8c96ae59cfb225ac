/*
 * Exposes the Settings, User and SaveManager singletons statically, and Initialize sets them up in
 * that order, passing the save slot to SaveManager.
 */
using Godot;

namespace ZP1Engine
{
	public class GameManager : Godot.Node
	{
		public static Settings Settings => ClassHandle<Settings>.Instance;
		public static User User => ClassHandle<User>.Instance;
		public static SaveManager Save => ClassHandle<SaveManager>.Instance;
		
		public void Initialize(string saveSlot)
		{
			Settings.Initialize();
			User.Initialize();
			Save.Initialize(parameter: saveSlot);
		}
	}
}
