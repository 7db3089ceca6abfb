/*
 * Runs an async delegate to completion from synchronous code. Each entry point captures the
 * caller's culture and UI culture and hands them with the delegate to a nested context object. It
 * then starts that object's method on the thread pool through one shared TaskFactory, unwraps the
 * resulting nested task and blocks until it finishes. Starting on the pool keeps the delegate's
 * continuations off the blocked calling thread's synchronization context. GetAwaiter().GetResult()
 * rethrows the delegate's exception as is, not wrapped in an AggregateException.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace App.Sync
{
	internal abstract class SyncRunner
	{
		/// <summary>
		/// Built once in the type initializer and shared by both entry points.
		/// </summary>
		private static readonly object Factory;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static T RunSync<T>(Func<Task<T>> callback)
		{
			RunSyncContext<T> context = new RunSyncContext<T>
			{
				Culture = CultureInfo.CurrentCulture,
				UiCulture = CultureInfo.CurrentUICulture,
				Callback = callback
			};
			// StartNew yields a Task<Task<T>>, and Unwrap turns it into a task that finishes with
			// the inner one. If the callback returns null instead of a task, the unwrapped task is
			// cancelled and GetResult throws a TaskCanceledException.
			return TaskExtensions.Unwrap(((TaskFactory)Factory).StartNew(new Func<Task<T>>(context.RunWithCulture))).GetAwaiter().GetResult();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void RunSyncTask(Func<Task> callback)
		{
			RunSyncVoidContext context = new RunSyncVoidContext
			{
				Culture = CultureInfo.CurrentCulture,
				UiCulture = CultureInfo.CurrentUICulture,
				Callback = callback
			};
			TaskExtensions.Unwrap(((TaskFactory)Factory).StartNew(new Func<Task>(context.ExecuteCallback))).GetAwaiter().GetResult();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static SyncRunner()
		{
			InitializeDependencies();
			Bootstrap3.Bootstrapper.cyp();
			// TaskScheduler.Default targets the thread pool regardless of the caller's current
			// scheduler. CancellationToken.None means the factory never cancels the work itself.
			Factory = new TaskFactory(CancellationToken.None, TaskCreationOptions.None, TaskContinuationOptions.None, (TaskScheduler)GetDefaultScheduler());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void InitializeDependencies()
		{
			Bootstrap4.RuntimeBootstrap.kLjw4iIsCLsZtxc4lksN0j();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetDefaultScheduler()
		{
			return TaskScheduler.Default;
		}

		private sealed class RunSyncContext<T>
		{
			public CultureInfo Culture;

			public CultureInfo UiCulture;

			public Func<Task<T>> Callback;

			[MethodImpl(MethodImplOptions.NoInlining)]
			public RunSyncContext()
			{
				Bootstrap3.Bootstrapper.cyp();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal Task<T> RunWithCulture()
			{
				// A pool thread carries its own culture, so both cultures are applied before the
				// callback runs. This way formatting and resource lookups inside it match the
				// caller's.
				Thread.CurrentThread.CurrentCulture = Culture;
				Thread.CurrentThread.CurrentUICulture = UiCulture;
				return Callback();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			static RunSyncContext()
			{
				Bootstrap4.RuntimeBootstrap.kLjw4iIsCLsZtxc4lksN0j();
			}
		}

		private sealed class RunSyncVoidContext
		{
			public CultureInfo Culture;

			public CultureInfo UiCulture;

			public Func<Task> Callback;

			[MethodImpl(MethodImplOptions.NoInlining)]
			public RunSyncVoidContext()
			{
				Bootstrap3.Bootstrapper.cyp();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal Task ExecuteCallback()
			{
				// Same culture hand-off as RunWithCulture, for delegates that return a plain Task.
				SetCurrentCulture(Thread.CurrentThread, Culture);
				Thread.CurrentThread.CurrentUICulture = UiCulture;
				return Callback();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			static RunSyncVoidContext()
			{
				Bootstrap4.RuntimeBootstrap.kLjw4iIsCLsZtxc4lksN0j();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void SetCurrentCulture(object thread, object culture)
			{
				((Thread)thread).CurrentCulture = (CultureInfo)culture;
			}
		}
	}
}
