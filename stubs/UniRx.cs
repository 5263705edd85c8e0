// Stand-in for UniRx: the operators the game calls, on System.IObservable, written plainly.
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace UniRx
{
	public class WWWErrorException : Exception
	{
		/// <summary>
		/// Takes only a message, where UniRx builds this exception from the failed WWW request and
		/// exposes its status code, response headers and text.
		/// </summary>
		public WWWErrorException(string message = "WWW error") : base(message)
		{
		}
	}

	public static class MainThreadDispatcher
	{
		public static void Post(Action<object> action, object state)
		{
			EngineHost.Post(() => action(state));
		}
	}

	public static class Observable
	{
		public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError)
		{
			var gate = new Gate();
			gate.Set(source.Subscribe(new Observer<T>(x =>
			{
				if (!gate.Disposed)
				{
					onNext(x);
				}
			}, e =>
			{
				if (!gate.Disposed)
				{
					onError(e);
				}
			}, () => { })));
			return gate;
		}

		public static IObservable<T> ObserveOnMainThread<T>(this IObservable<T> source)
		{
			return new Source<T>(o =>
			{
				var gate = new Gate();
				void Deliver(Action action) => EngineHost.Post(() =>
				{
					if (!gate.Disposed)
					{
						action();
					}
				});
				gate.Set(source.Subscribe(new Observer<T>(x => Deliver(() => o.OnNext(x)), e => Deliver(() => o.OnError(e)), () => Deliver(o.OnCompleted))));
				return gate;
			});
		}

		public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector)
		{
			return new Source<TR>(o => source.Subscribe(new Observer<T>(x =>
			{
				TR result;
				try
				{
					result = selector(x);
				}
				catch (Exception e)
				{
					o.OnError(e);
					return;
				}
				o.OnNext(result);
			}, o.OnError, o.OnCompleted)));
		}

		// On a TEx error: onError, then a new subscription after delay, at most retryCount times.
		public static IObservable<T> OnErrorRetry<T, TEx>(this IObservable<T> source, Action<TEx> onError, int retryCount, TimeSpan delay) where TEx : Exception
		{
			return new Source<T>(o =>
			{
				var gate = new Gate();
				int retries = 0;
				void Run()
				{
					if (gate.Disposed)
					{
						return;
					}
					gate.Set(source.Subscribe(new Observer<T>(o.OnNext, e =>
					{
						if (e is TEx ex)
						{
							try
							{
								onError(ex);
							}
							catch (Exception thrown)
							{
								o.OnError(thrown);
								return;
							}
							if (retries++ < retryCount)
							{
								// The retry subscribes again from a thread-pool continuation of
								// Task.Delay, where UniRx schedules it on its default time-based
								// scheduler, which is the main thread in Unity.
								Task.Delay(delay).ContinueWith(_ => Run());
								return;
							}
						}
						o.OnError(e);
					}, o.OnCompleted)));
				}
				Run();
				return gate;
			});
		}

		sealed class Source<T> : IObservable<T>
		{
			readonly Func<IObserver<T>, IDisposable> subscribe;

			public Source(Func<IObserver<T>, IDisposable> subscribe)
			{
				this.subscribe = subscribe;
			}

			public IDisposable Subscribe(IObserver<T> observer) => subscribe(observer);
		}

		sealed class Observer<T> : IObserver<T>
		{
			readonly Action<T> next;
			readonly Action<Exception> error;
			readonly Action completed;

			public Observer(Action<T> next, Action<Exception> error, Action completed)
			{
				this.next = next;
				this.error = error;
				this.completed = completed;
			}

			public void OnNext(T value) => next(value);
			public void OnError(Exception e) => error(e);
			public void OnCompleted() => completed();
		}

		// Holds the current inner subscription; once disposed, nothing more is delivered.
		sealed class Gate : IDisposable
		{
			IDisposable inner;
			public volatile bool Disposed;

			public void Set(IDisposable subscription)
			{
				lock (this)
				{
					inner = subscription;
				}
				if (Disposed)
				{
					Dispose();
				}
			}

			public void Dispose()
			{
				Disposed = true;
				IDisposable current;
				lock (this)
				{
					current = inner;
					inner = null;
				}
				current?.Dispose();
			}
		}
	}
}
