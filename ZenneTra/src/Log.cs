/*
 * Static helpers that write to Unity's console. Timed messages print the real time since startup,
 * the time since the timer started, and the time since the previous timed message. The first timed
 * message starts the timer, and TLogFinish clears the flag so the next one restarts it.
 */
using UnityEngine;
using System.Diagnostics;

internal class Log
{
	protected static float timeStart;
	protected static float timeLast;
	protected static bool isTSPresent;

	public static void LogT(string text)
	{
		UnityEngine.Debug.Log(text + "\n");
	}

	public static void LogE(string text)
	{
		UnityEngine.Debug.LogError(text + "\n");
	}

	public static void LogW(string text)
	{
		UnityEngine.Debug.LogWarning(text + "\n");
	}


	public static void TLogStart()
	{
		timeStart = Time.realtimeSinceStartup;
		timeLast = timeStart;
		isTSPresent = true;
	}

	public static void TLogFinish(string text)
	{
		isTSPresent = false;
	}

	public static void TLogMsg(string text)
	{
		if (!isTSPresent)
		{
			TLogStart();
		}

		float tCurr = Time.realtimeSinceStartup;
		float tTotal = tCurr - timeStart;
		float tDelta = tCurr - timeLast;

		// e.g. with the timer started at 10.0, the last message at 12.5 and now at 13.0, this logs
		// S:13 L:3 DT:0.5.
		UnityEngine.Debug.LogFormat("[S:{0} L:{1}][DT:{2}] {3}\n", tCurr, tTotal, tDelta, text);

		timeLast = tCurr;
	}

	public static void TLogMsgW(string text)
	{
		if (!isTSPresent)
		{
			TLogStart();
		}

		float tCurr = Time.realtimeSinceStartup;
		float tTotal = tCurr - timeStart;
		float tDelta = tCurr - timeLast;

		UnityEngine.Debug.LogWarningFormat("[S:{0} L:{1}][DT:{2}] {3}\n", tCurr, tTotal, tDelta, text);

		timeLast = tCurr;
	}
}
