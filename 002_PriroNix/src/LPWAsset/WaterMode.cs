/*
 * Lists three water modes, numbered 0, 1 and 2 in declaration order.
 */
using UnityEngine;

namespace LPWAsset {
	[System.Flags]
	public enum WaterMode {
		Simple,
		Reflective,
		Refractive
	}
}
