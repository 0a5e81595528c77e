// Working replacement for the Futile 2D framework's scene graph (not Futile's own code): nodes with
// position, scale, rotation, alpha, visibility and z order, and containers that keep their children.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FNode
{
	public float x { get; set; }
	public float y { get; set; }
	public float scaleX { get; set; }
	public float scaleY { get; set; }
	/// <summary>Degrees, clockwise.</summary>
	public float rotation { get; set; }
	public float alpha { get; set; }
	public bool isVisible { get; set; }
	public float sortZ { get; set; }
	public object data;
	public FContainer container { get; internal set; }
	internal bool isSingleTouchEnabled;
	Action _updateHandler;

	public FNode()
	{
		scaleX = scaleY = 1f;
		alpha = 1f;
		isVisible = true;
	}

	public float scale
	{
		get { return scaleX; }
		set { scaleX = scaleY = value; }
	}

	/// <summary>The stage this node is on, or null.</summary>
	public FStage stage
	{
		get
		{
			FNode node = this;
			while (node.container != null)
				node = node.container;
			return node == Futile.stage ? Futile.stage : null;
		}
	}

	public void SetPosition(Vector2 position)
	{
		x = position.x;
		y = position.y;
	}

	public virtual void HandleRemovedFromStage()
	{
	}

	public void ListenForUpdate(Action handler)
	{
		_updateHandler = handler;
	}

	public void ListenForResize(Action<bool> handler)
	{
	}

	public void EnableSingleTouch()
	{
		isSingleTouchEnabled = true;
	}

	/// <summary>Runs once a frame while the node is on the stage.</summary>
	internal virtual void Tick()
	{
		if (_updateHandler != null)
			_updateHandler();
	}

	Vector2 ToParent(Vector2 point)
	{
		float px = point.x * scaleX;
		float py = point.y * scaleY;
		double angle = rotation * Math.PI / 180.0;
		float cos = (float)Math.Cos(angle);
		float sin = (float)Math.Sin(angle);
		return new Vector2(x + px * cos + py * sin, y - px * sin + py * cos);
	}

	Vector2 FromParent(Vector2 point)
	{
		float dx = point.x - x;
		float dy = point.y - y;
		double angle = rotation * Math.PI / 180.0;
		float cos = (float)Math.Cos(angle);
		float sin = (float)Math.Sin(angle);
		return new Vector2((dx * cos - dy * sin) / scaleX, (dx * sin + dy * cos) / scaleY);
	}

	public Vector2 LocalToGlobal(Vector2 point)
	{
		for (FNode node = this; node != null; node = node.container)
			point = node.ToParent(point);
		return point;
	}

	/// <summary>Goes through every container's position, scale and rotation, from the stage down.</summary>
	public Vector2 GlobalToLocal(Vector2 point)
	{
		List<FNode> chain = new List<FNode>();
		for (FNode node = this; node != null; node = node.container)
			chain.Insert(0, node);
		foreach (FNode node in chain)
			point = node.FromParent(point);
		return point;
	}

	/// <summary>True when this node and all its containers are visible.</summary>
	public bool isShown
	{
		get
		{
			for (FNode node = this; node != null; node = node.container)
			{
				if (!node.isVisible)
					return false;
			}
			return true;
		}
	}
}

public class FContainer : FNode
{
	List<FNode> _childNodes = new List<FNode>();
	public bool shouldSortByZ;

	public void AddChild(FNode node)
	{
		if (node.container != null)
			node.container.RemoveChild(node);
		_childNodes.Add(node);
		node.container = this;
	}

	/// <summary>Tells a node taken off the stage that it has left it.</summary>
	public void RemoveChild(FNode node)
	{
		bool wasOnStage = stage != null;
		if (node != null && _childNodes.Remove(node))
		{
			node.container = null;
			if (wasOnStage)
				node.HandleRemovedFromStage();
		}
	}

	public FNode GetChildAt(int index)
	{
		return _childNodes[index];
	}

	/// <summary>The children in draw order: as added, or by sortZ (stable) when shouldSortByZ.</summary>
	public List<FNode> DrawOrder()
	{
		return shouldSortByZ ? _childNodes.OrderBy(node => node.sortZ).ToList() : new List<FNode>(_childNodes);
	}

	/// <summary>This node and everything below it in draw order; only the visible ones if asked.</summary>
	internal void CollectNodes(List<FNode> nodes, bool visibleOnly)
	{
		if (visibleOnly && !isVisible)
			return;
		nodes.Add(this);
		foreach (FNode child in DrawOrder())
		{
			if (child is FContainer)
				((FContainer)child).CollectNodes(nodes, visibleOnly);
			else if (!visibleOnly || child.isVisible)
				nodes.Add(child);
		}
	}
}

public class FStage : FContainer
{
}
