/*
 * Caps the frame rate at 30 except while any idle lock is held. Locks share one count: the first
 * lifts the cap to -1, the platform default, and releasing the last restores 30. A lock that is
 * never disposed is released by its finalizer on the main thread.
 */
using System;
using TelneMex.Utils;
using UnityEngine;

namespace TelneMex
{
	public static class PerformanceManager
	{
		private class IdleLock :IDisposable
		{
			public IdleLock() => AddLock();

			private void ReleaseUnmanagedResources()
			{
				RemoveLock();
			}

			public void Dispose()
			{
				ReleaseUnmanagedResources();
				// Suppressing the finalizer keeps a disposed lock from being counted down twice.
				GC.SuppressFinalize(this);
			}

			~IdleLock()
			{
				// The finalizer thread hands the release to the main thread, where the locks are counted.
				TaskUtil.RunInMainThread(ReleaseUnmanagedResources);
			}
		}
		
		public static IDisposable CreateIdleLock()
		{
			return new IdleLock();
		}

		public static void Initialize()
		{
			Application.targetFrameRate = _FRAME_LIMIT;
		}
		
		private const int _FRAME_LIMIT = 30;
		private const int _UNLOCKED_FRAME_LIMIT_VALUE = -1;

		private static int _lockCount;

		private static void AddLock()
		{
			if (_lockCount == 0)
			{
				Application.targetFrameRate = _UNLOCKED_FRAME_LIMIT_VALUE;
			}
			
			_lockCount += 1;
		}
		
		private static void RemoveLock()
		{
			_lockCount -= 1;
			if (_lockCount == 0)
			{
				Application.targetFrameRate = _FRAME_LIMIT;
			}
		}
	}
}
