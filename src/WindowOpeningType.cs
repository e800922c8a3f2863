/*
 * Five ways a window can open, by axis or order of axes.
 */
using UnityEngine;

public enum WindowOpeningType
{
	onlyX,
	onlyY,
	XthenY,
	YthenX,
	XYtogether
}
