using UnityEngine;

/// <summary>
/// normal (ButtonAnimation), total (ImageAnimation) and both (ImageCloseAnimation) all mean a
/// uniform scale, so they share 0 and each script's default is that.
/// </summary>
public enum SizeChangeType
{
	normal = 0,
	total = 0,
	both = 0,
	onlyX = 1,
	onlyY = 2
}
