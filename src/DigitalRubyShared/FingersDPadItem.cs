/*
 * Names five pad positions, four directions and Center, valued 0 to 4.
 */
using UnityEngine;
using DigitalRubyShared;

namespace DigitalRubyShared
{
	public enum FingersDPadItem
	{
		Up,
		Right,
		Down,
		Left,
		Center
	}
}
