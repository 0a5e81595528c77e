/*
 * Tracks which of four directions can be walked from one map tile and which door sits on each;
 * indexes 0 to 3 are up, right, down and left. _walkable holds the fixed layout and
 * _walkableComposite adds gates on top of it: setGate blocks a direction, lowerGate restores its
 * base value, and isWalkable reads the composite.
 */
using UnityEngine;

public class Tile
{
	private bool[] _walkable = new bool[4];
	
	private bool[] _walkableComposite = new bool[4];
	
	private Door[] _doors = new Door[4];
	
	public Tile()
	{
		for (int i = 0; i < 4; i++) {
			_walkableComposite[i] = _walkable[i] = true;
			_doors[i] = null;
		}
	}
	
	/// <summary>
	/// Only clears directions; a true argument leaves that direction as it was.
	/// </summary>
	public void setNonWalkableUp(bool up, bool right, bool down, bool left) {
		if (!up) {
			_walkableComposite[0] = _walkable[0] = false;
		}
		if (!right) {
			_walkableComposite[1] = _walkable[1] = false;
		}
		if (!down) {
			_walkableComposite[2] = _walkable[2] = false;
		}
		if (!left) {
			_walkableComposite[3] = _walkable[3] = false;
		}
	}
	
	public Door getDoor(int index) {
		if (index >= 0 && index <= 3) {
			return _doors[index];
		}
		return null;
	}
	
	public void setDoor(Door door, int index) {
		_doors[index] = door;
	}
	
	public void setGate(int index) {
		_walkableComposite[index] = false;
	}
	
	public void lowerGate(int index) {
		_walkableComposite[index] = _walkable[index];
	}
	
	public bool isWalkable(int direction) {
		if (direction >= 0 && direction <= 3) {
			return _walkableComposite[direction];
		}
		return false;
	}
}
