using Godot;

namespace ZP1Engine
{
	public class GameManager : Godot.Node
	{
		public static Settings Settings => ClassHandle<Settings>.Instance;
		public static User User => ClassHandle<User>.Instance;
		public static SaveManager Save => ClassHandle<SaveManager>.Instance;
		
		/// <summary>
		/// saveSlot is not passed on; only Settings is initialized here.
		/// </summary>
		public void Initialize(string saveSlot)
		{
			Settings.Initialize();
		}
	}
}
