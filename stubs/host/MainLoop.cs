// Stand-in for Android's main (UI) thread and its looper: one thread that runs posted work, with a SynchronizationContext that awaits come back to.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace StandIn.Host
{
	public class MainLoop : SynchronizationContext, IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
	{
		readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
		readonly Thread thread;
		long lastWork = Environment.TickCount64;
		int busy, httpInFlight;
		IDisposable listenerSubscription;

		public List<string> Errors { get; } = new List<string>();

		/// <summary>Runs on the main thread after each piece of work (the host's view of what is shown).</summary>
		public Action AfterWork { get; set; }

		public MainLoop()
		{
			listenerSubscription = DiagnosticListener.AllListeners.Subscribe(this);
			thread = new Thread(Loop) { IsBackground = true, Name = "main" };
			thread.Start();
		}

		public bool IsMainThread => Thread.CurrentThread == thread;

		void Loop()
		{
			SetSynchronizationContext(this);
			foreach (var work in queue.GetConsumingEnumerable())
			{
				try { work(); AfterWork?.Invoke(); }
				catch (Exception e)
				{
					lock (Errors) Errors.Add(e.ToString());
					Console.Error.WriteLine("error: " + e);
				}
				finally
				{
					Volatile.Write(ref lastWork, Environment.TickCount64);
					Interlocked.Decrement(ref busy);
				}
			}
		}

		public void Enqueue(Action work)
		{
			Interlocked.Increment(ref busy);
			if (!queue.IsAddingCompleted) queue.Add(work);
		}

		public override void Post(SendOrPostCallback d, object state) => Enqueue(() => d(state));

		public override void Send(SendOrPostCallback d, object state)
		{
			if (IsMainThread) d(state); else Invoke(() => d(state));
		}

		public override SynchronizationContext CreateCopy() => this;

		/// <summary>Runs the work on the main thread and waits for it; its exception is rethrown here.</summary>
		public T Invoke<T>(Func<T> work)
		{
			if (IsMainThread) return work();
			T result = default;
			Exception error = null;
			using (var done = new ManualResetEventSlim())
			{
				Enqueue(() => { try { result = work(); } catch (Exception e) { error = e; } finally { done.Set(); } });
				done.Wait();
			}
			if (error != null) throw error;
			return result;
		}

		public void Invoke(Action work) => Invoke<object>(() => { work(); return null; });

		/// <summary>Posts the work after the delay (a timer of the main loop).</summary>
		public void PostDelayed(TimeSpan delay, Action work)
		{
			Timer timer = null;
			timer = new Timer(_ => { timer.Dispose(); Enqueue(work); }, null, delay, Timeout.InfiniteTimeSpan);
		}

		/// <summary>Waits until no work is queued or running and no HTTP call is open for the quiet time, at most maxWait.</summary>
		public bool WaitIdle(int quietMs = 300, int maxWaitMs = 15000)
		{
			var total = Stopwatch.StartNew();
			while (total.ElapsedMilliseconds < maxWaitMs)
			{
				if (Volatile.Read(ref busy) == 0 && Volatile.Read(ref httpInFlight) == 0 && Environment.TickCount64 - Volatile.Read(ref lastWork) >= quietMs)
					return true;
				Thread.Sleep(20);
			}
			return false;
		}

		public void Stop()
		{
			queue.CompleteAdding();
			listenerSubscription?.Dispose();
		}

		#region HTTP calls in flight (System.Net.Http's diagnostic events)
		void IObserver<DiagnosticListener>.OnNext(DiagnosticListener listener)
		{
			if (listener.Name == "HttpHandlerDiagnosticListener")
				listener.Subscribe(this, name => true);
		}

		void IObserver<KeyValuePair<string, object>>.OnNext(KeyValuePair<string, object> e)
		{
			if (e.Key == "System.Net.Http.HttpRequestOut.Start") Interlocked.Increment(ref httpInFlight);
			else if (e.Key == "System.Net.Http.HttpRequestOut.Stop") { Interlocked.Decrement(ref httpInFlight); Volatile.Write(ref lastWork, Environment.TickCount64); }
		}

		void IObserver<DiagnosticListener>.OnCompleted() { }
		void IObserver<DiagnosticListener>.OnError(Exception error) { }
		void IObserver<KeyValuePair<string, object>>.OnCompleted() { }
		void IObserver<KeyValuePair<string, object>>.OnError(Exception error) { }
		#endregion
	}
}
