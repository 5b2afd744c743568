/*
 * Picks one of two images; First is zero and so the default.
 */
using System;

namespace WELLEVIK {
[Serializable]
public enum SelectedImage {

	First,
	Second

}

}
