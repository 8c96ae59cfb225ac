/*
 * A Godot node type with an empty ready handler.
 */
using Godot;

namespace ZP1Engine
{
	public class Stage : Node
	{
		public override void _Ready()
		{
			
		}
	}
}
