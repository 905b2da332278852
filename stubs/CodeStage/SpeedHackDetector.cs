// Stands in for the Anti-Cheat Toolkit speed-hack detector: compares a Stopwatch with the wall clock at each interval.
using System;
using System.Diagnostics;
using UnityEngine;

namespace CodeStage.AntiCheat.Detectors
{
	public class SpeedHackDetector : MonoBehaviour
	{
		const long Threshold = TimeSpan.TicksPerSecond / 2;

		Action callback;
		long interval, startTicks, nextCheck;
		int maxFalsePositives, coolDown, falsePositives, coolDownShots;
		readonly Stopwatch watch = new Stopwatch();

		public static void StartDetection(Action callback, float checkInterval, byte maxFalsePositives, int coolDown)
		{
			GameObject go = new GameObject("Anti-Cheat Toolkit Detectors");
			DontDestroyOnLoad(go);
			SpeedHackDetector d = go.AddComponent<SpeedHackDetector>();
			d.callback = callback;
			d.interval = (long)(checkInterval * TimeSpan.TicksPerSecond);
			d.maxFalsePositives = maxFalsePositives;
			d.coolDown = coolDown;
			d.Restart();
		}

		void Restart()
		{
			startTicks = DateTime.UtcNow.Ticks;
			nextCheck = interval;
			watch.Restart();
		}

		void Update()
		{
			long real = DateTime.UtcNow.Ticks - startTicks;
			if (callback == null || real < nextCheck) return;
			nextCheck = real + interval;
			if (Math.Abs(watch.Elapsed.Ticks - real) <= Threshold)
			{
				if (falsePositives > 0 && coolDown > 0 && ++coolDownShots >= coolDown) falsePositives = 0;
				return;
			}
			coolDownShots = 0;
			if (++falsePositives <= maxFalsePositives) { Restart(); return; }
			callback();
			Destroy(gameObject);
		}
	}
}
