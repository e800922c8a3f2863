/*
 * Four movement directions: left, right, up and down.
 */
using UnityEngine;

public enum MovementDest
{
	left,
	right,
	up,
	down
}
