// A plain stand-in for the Godot 3 C# API (no registry serves it): only the members that ZP1Engine,
// its example and its tests call. It draws nothing and plays no audio; it keeps the node tree, runs
// _Ready when a node enters the tree, steps timers in SceneTree.Idle and calls signals' methods.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Godot
{
	public class SignalAttribute : Attribute { }

	public class ExportAttribute : Attribute { }

	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}
	}

	public class NodePath
	{
		private readonly string _path;

		public NodePath(string path) => _path = path;

		public static implicit operator NodePath(string path) => new NodePath(path);

		public override string ToString() => _path;
	}

	public class Object
	{
		private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		private readonly List<(string Signal, Object Target, string Method)> _connections =
			new List<(string, Object, string)>();

		public void Connect(string signal, Object target, string method)
		{
			_connections.Add((signal, target, method));
		}

		public void EmitSignal(string signal, params object[] args)
		{
			foreach (var c in _connections.Where(c => c.Signal == signal).ToList())
			{
				c.Target.GetType().GetMethod(c.Method, Members).Invoke(c.Target, args);
			}
		}

		// Sets an exported field or property by its name, as a scene load does.
		public void Set(string property, object value)
		{
			var field = GetType().GetField(property, Members);
			if (field != null)
			{
				field.SetValue(this, value);
			}
			else
			{
				GetType().GetProperty(property, Members).SetValue(this, value);
			}
		}

		// No translation catalogue is loaded, so a message stands for itself.
		public string Tr(string message) => message;
	}

	public class AudioStream : Object { }

	public class Texture : Object
	{
		protected int Width;
		protected int Height;

		public int GetWidth() => Width;

		public int GetHeight() => Height;
	}

	// A blank texture of a given size stands for missing art.
	public class ImageTexture : Texture
	{
		public void Create(int width, int height)
		{
			Width = width;
			Height = height;
		}
	}

	public class Node : Object
	{
		private readonly List<Node> _children = new List<Node>();
		private bool _inTree;

		public string Name { get; set; }

		public virtual void _Ready() { }

		public void AddChild(Node node)
		{
			_children.Add(node);
			if (_inTree)
			{
				node.EnterTree();
			}
		}

		public List<Node> GetChildren() => new List<Node>(_children);

		public Node GetNode(NodePath path)
		{
			var node = this;
			foreach (var name in path.ToString().Split('/'))
			{
				node = node?._children.FirstOrDefault(child => child.Name == name);
			}

			return node;
		}

		public T GetNode<T>(NodePath path) where T : class => (T)(object)GetNode(path);

		// The children's _Ready runs before their parent's.
		internal void EnterTree()
		{
			_inTree = true;
			foreach (var child in GetChildren())
			{
				child.EnterTree();
			}

			_Ready();
		}

		internal IEnumerable<Node> Subtree() => _children.SelectMany(child => child.Subtree()).Prepend(this);
	}

	public class SceneTree
	{
		public Node Root { get; } = new Node { Name = "root" };

		public SceneTree() => Root.EnterTree();

		// One frame of the main loop: the timers that run at its start count down by delta.
		public void Idle(float delta)
		{
			foreach (var timer in Root.Subtree().OfType<Timer>().Where(t => !t.IsStopped()).ToList())
			{
				timer.Step(delta);
			}
		}
	}

	public class Timer : Node
	{
		private double _timeLeft;

		public float WaitTime { get; set; } = 1;

		public bool OneShot { get; set; }

		public bool Paused { get; set; }

		public void Start() => _timeLeft = WaitTime;

		public void Stop() => _timeLeft = 0;

		public bool IsStopped() => _timeLeft <= 0;

		internal void Step(float delta)
		{
			if (Paused || IsStopped())
			{
				return;
			}

			// Within a microsecond of zero counts as run out, so 0.1 s frames add up to whole seconds.
			_timeLeft -= delta;
			if (_timeLeft > 1e-6)
			{
				return;
			}

			_timeLeft = OneShot ? 0 : _timeLeft + WaitTime;
			EmitSignal("timeout");
		}
	}

	public class CanvasItem : Node
	{
		public bool Visible { get; set; } = true;
	}

	public class Node2D : CanvasItem
	{
		public Vector2 Position { get; set; }

		public Vector2 Scale { get; set; } = new Vector2(1, 1);
	}

	public class Sprite : Node2D
	{
		public Texture Texture { get; set; }
	}

	public class Control : CanvasItem { }

	public class Label : Control
	{
		public string Text { get; set; }
	}

	public class AudioStreamPlayer2D : Node2D
	{
		public AudioStream Stream { get; set; }

		// Drives no audio device; only counts the calls, so that a run can see them.
		public int PlayCount { get; private set; }

		public void Play() => PlayCount++;
	}
}
