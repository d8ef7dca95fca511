// Stand-in for the outside math helper Mathfx: only Approximately, which ColliderButton calls.
using System;

public static class Mathfx {
	/// <summary>
	/// Equal within a millionth of the larger magnitude, or within a few float epsilons near
	/// zero.
	/// </summary>
	public static bool Approximately(float a, float b) {
		return Math.Abs(b - a) < Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), float.Epsilon * 8);
	}
}
