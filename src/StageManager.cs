/*
 * On ready, it hides every child of one exported container, then shows every child of another. If
 * both paths name the same container, its children end up shown.
 */
using Godot;

namespace ZP1Engine
{
	public class StageManager : Godot.Node
	{
		[Export] private string _id;
		[Export] private bool _repeat;
		[Export] private NodePath _showChildsOnStart;
		[Export] private NodePath _hideChildsOnStart;

		private int _currentStage;
		private StageModel _stageHandle;
		
		public override void _Ready()
		{
			ShowOrHidePartsOnStart();
		}

		private void ShowOrHidePartsOnStart()
		{
			SetChildrenVisible(_hideChildsOnStart, false);
			SetChildrenVisible(_showChildsOnStart, true);
		}

		private void SetChildrenVisible(NodePath containerPath, bool visible)
		{
			// A null path skips that container. Each child is cast to Node2D by the foreach, so a
			// child of any other type throws InvalidCastException.
			if (containerPath == null)
			{
				return;
			}
			
			foreach (Node2D stageProblem in GetNode(containerPath).GetChildren())
			{
				stageProblem.Visible = visible;
			}
		}
	}
	
	public class StageModel
	{
		public string Id;
		public int CurrentStage;
	}
}
