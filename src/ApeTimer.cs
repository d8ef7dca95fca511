/*
 * Nestable wall-clock timing: StartClock pushes the real time, and StopClock pops the latest one
 * and prints the message with the elapsed seconds.
 */
using UnityEngine;
using System.Collections;

public class ApeTimer : MonoBehaviour {

	static System.Collections.Generic.Stack<float> startTimes = new System.Collections.Generic.Stack<float>();

	public static void StartClock() {
		startTimes.Push(Time.realtimeSinceStartup);
	}
	
	public static void StopClock(object msg) {
		float t = startTimes.Pop();
		print(string.Empty + msg + ":" + (Time.realtimeSinceStartup - t));
	}
}
