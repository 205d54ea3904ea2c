// The Android host's main thread: one queue of work that the host runs between commands.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using Xamarin.Forms;

namespace WelreNix.Example
{
	public class MainLoop : SynchronizationContext
	{
		readonly BlockingCollection<Tuple<SendOrPostCallback, object>> _queue = new BlockingCollection<Tuple<SendOrPostCallback, object>>();
		readonly Thread _thread = Thread.CurrentThread;
		int _operations;

		public Action<Exception> Crashed;

		public override void Post(SendOrPostCallback d, object state)
		{
			_queue.Add(Tuple.Create(d, state));
		}

		public override void Send(SendOrPostCallback d, object state)
		{
			if (Thread.CurrentThread == _thread)
			{
				d(state);
				return;
			}
			using (var done = new ManualResetEventSlim())
			{
				Post(s => { try { d(s); } finally { done.Set(); } }, state);
				done.Wait();
			}
		}

		public override void OperationStarted() { Interlocked.Increment(ref _operations); }

		public override void OperationCompleted() { Interlocked.Decrement(ref _operations); }

		// Runs the queued work until the app waits for nothing but the user (or the time is up).
		public void RunUntilIdle(int maxMs = 20000)
		{
			var clock = Stopwatch.StartNew();
			while (clock.ElapsedMilliseconds < maxMs)
			{
				bool waitsForUser = _operations <= 0 || StubHost.Dialogs.Count > 0;
				int wait = waitsForUser ? 100 : (int)Math.Max(1, maxMs - clock.ElapsedMilliseconds);
				if (!RunOne(wait) && waitsForUser)
					return;
			}
		}

		// Runs the queued work for the given time, as the phone goes on while the user waits.
		public void RunFor(int ms)
		{
			var clock = Stopwatch.StartNew();
			while (clock.ElapsedMilliseconds < ms)
				RunOne((int)Math.Max(1, ms - clock.ElapsedMilliseconds));
			RunUntilIdle();
		}

		bool RunOne(int waitMs)
		{
			Tuple<SendOrPostCallback, object> work;
			if (!_queue.TryTake(out work, waitMs))
				return false;
			try
			{
				work.Item1(work.Item2);
			}
			catch (Exception ex)
			{
				Crashed?.Invoke(ex);
			}
			return true;
		}
	}
}
