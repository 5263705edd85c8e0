using System.Collections.Generic;

namespace org.ElvoMex.Core.Path
{
	/// <summary>
	/// A queue of waits and actions run by DoUpdate; steps appended while it runs follow the current ones.
	/// </summary>
	public class CPath
	{
		private readonly Queue<(float wait, System.Action action)> _steps = new Queue<(float, System.Action)>();
		private float _time;

		public bool IsPlaying => _steps.Count > 0;

		public static CPath Create() => new CPath();

		public CPath Wait(float seconds)
		{
			_steps.Enqueue((seconds, null));
			return this;
		}

		public CPath Action(System.Action action)
		{
			_steps.Enqueue((0, action));
			return this;
		}

		public void DoUpdate(float deltaTime)
		{
			_time += deltaTime;
			while (_steps.Count > 0)
			{
				var (wait, action) = _steps.Peek();
				if (action == null && _time < wait)
					return;

				_steps.Dequeue();
				if (action == null)
					_time -= wait;
				else
					action();
			}

			// An idle path starts counting again from the next step appended.
			_time = 0;
		}
	}
}
