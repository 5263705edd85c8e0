using System;
using System.Collections.Generic;

namespace org.ElvoMex.Core.Internal
{
	/// <summary>
	/// One-shots and loops that count from Restart. Those added while running belong to that run and
	/// count from the moment they are added; those added after a run has ended are dropped.
	/// </summary>
	internal class TimerList
	{
		private class Timer
		{
			public Action Action;
			public float Delay;
			public float Interval;
			public bool Once;
			public bool OfRun;
			public float Next;
			public bool Done;
		}

		private readonly List<Timer> _timers = new List<Timer>();
		private float _time;
		private int _run;
		private bool _running;

		public void Add(Action action, float delay, float interval, bool once)
		{
			if (_run > 0 && !_running)
				return;
			_timers.Add(new Timer { Action = action, Delay = delay, Interval = interval, Once = once, OfRun = _running, Next = _time + delay });
		}

		public void Restart()
		{
			Stop();
			_running = true;
			_run++;
			_time = 0;
			foreach (var timer in _timers)
			{
				timer.Next = timer.Delay;
				timer.Done = false;
			}
		}

		public void Stop()
		{
			_running = false;
			_timers.RemoveAll(t => t.OfRun);
		}

		public void Update(float deltaTime)
		{
			if (!_running)
				return;

			_time += deltaTime;
			int run = _run;
			foreach (var timer in _timers.ToArray())
			{
				// A state change inside a callback ends this run.
				if (!_running || run != _run)
					return;
				if (timer.Done || timer.Next > _time)
					continue;

				if (timer.Once)
					timer.Done = true;
				else
					timer.Next = Math.Max(timer.Next + timer.Interval, _time);
				timer.Action();
			}
		}
	}
}
