/*
 * Eases a float or Vector3 from a start value to an end value along ASHelper.Sigmoid. Set restarts
 * the clock, and each GetValue call advances it by elapsed before sampling.
 */
using UnityEngine;
using System;

public class SigmoidFunction<ValueType> {

	ValueType startValue, endValue;
	float animationTime, currentTime;

	public void Set(ValueType start, ValueType end, float time) {
		startValue = start;
		endValue = end;
		animationTime = time;
		currentTime = 0;
	}

	static ValueType MulFloat(ValueType x, float y) {
		if (x is Vector3) {
			return (ValueType)(object)((Vector3)(object)x * y);
		} else {
			// Any ValueType other than Vector3 is unboxed as a float.
			return (ValueType)(object)(((float)(object)x * y));
		}
	}

	static ValueType Add(ValueType x, ValueType y) {
		if (x is Vector3) {
			return (ValueType)(object)((Vector3)(object)x + (Vector3)(object)y);
		} else {
			return (ValueType)(object)(((float)(object)x + (float)(object)y));
		}
	}

	public ValueType GetValue(float elapsed) {
		currentTime += elapsed;
		if (animationTime <= 0)
			return endValue;
		float f = ASHelper.Sigmoid(currentTime / animationTime);
		// Blends start*(1-f) + end*f: halfway through the time f is 0.5, giving the midpoint, and
		// past the end Sigmoid's clamp holds the result at endValue.
		return Add(MulFloat(startValue,1-f),MulFloat(endValue,f));
	}

	public ValueType GetEndValue() {
		return endValue;
	}
}
