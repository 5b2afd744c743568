/*
 * Orientations are numbered 1 to 8, so the default value 0 matches no member.
 */
using System;

namespace WELLEVIK {
[Serializable]
public enum Rotate {

	None = 1,
	FlipH = 2,
	FlipHV = 3,
	FlipV = 4,
	RightFlipH = 5,
	Right = 6,
	LeftFlipH = 7,
	Left = 8,
	RotateRight = Right,
	RotateLeft = Left,
	FlipHorizontal = FlipH,
	FlipVertical = FlipV

}

}
