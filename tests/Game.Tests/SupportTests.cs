/*
 * Unit checks on three helpers that need no scene: the timer against frame time and pause, the
 * pool's reuse rule, and the prefs round trip for arrays and for numbers stored as text. Each test
 * resets the engine loop first.
 */
using CALRALIO.Core;
using CALRALIO.Core.PoolManager;
using CALRALIO.Settings;
using UnityEngine;
using Xunit;

public class SupportTests
{
	// --- CALRALIO_Timer: runs on the game's time, holds while paused ---

	[Fact]
	public void PausedTimerDoesNotRunDownAndGoesOnAfterResume()
	{
		EngineLoop.Reset();
		// Waits one second; 25 frames are 0.5 s, so a frame is 20 ms.
		CALRALIO_Timer timer = new CALRALIO_Timer().Wait(1);
		EngineLoop.Frames(25); // 0.5 s
		timer.Pause();
		EngineLoop.Frames(100); // 2 s paused
		Assert.False(timer.IfReady());
		// About 500 ms remain after the pause; the range allows for a frame of drift either way.
		Assert.InRange(timer.GetLeftTimeInMs(), 450, 550);

		timer.Resume();
		// 20 frames are 400 ms, which is not enough; 10 more make 600 ms, which covers the
		// remaining 500.
		EngineLoop.Frames(20);
		Assert.False(timer.IfReady());
		EngineLoop.Frames(10);
		Assert.True(timer.IfReady());
	}

	// --- PoolContainer: an idle object is handed back before a new one is made ---

	private class PooledThing : IPoolObject
	{
		/// <summary>
		/// The pool reads this flag through PoolIfObjectActive; false marks the object as free for
		/// reuse.
		/// </summary>
		public bool active = true;
		public bool PoolIfObjectActive() { return active; }
	}

	[Fact]
	public void PoolReusesAnInactiveObjectBeforeCreatingOne()
	{
		EngineLoop.Reset();
		int created = 0;
		PoolContainer<PooledThing> pool = new PoolContainer<PooledThing>().SetCreateObjectFunction(() => { created++; return new PooledThing(); });

		PooledThing first = pool.GetObject();
		PooledThing second = pool.GetObject();
		Assert.NotSame(first, second);
		first.active = false;

		// The freed object is handed back, no third object is created, and the pool still holds
		// two.
		Assert.Same(first, pool.GetObject());
		Assert.Equal(2, created);
		Assert.Equal(2, pool.GetAllPoolObjects().Count);
	}

	// --- PrefsObject: arrays, numbers kept as text ---

	[Fact]
	public void PrefsArraysAndNumbersStoredAsTextReadBack()
	{
		EngineLoop.Reset();
		PrefsObject prefs = PrefsObject.GetInstance();
		prefs.SetArray("AVATARS.avatarSetIds", new[] { 4, -1, 12 });
		// An empty array also round-trips and reads back as empty.
		prefs.SetArray("AVATARS.avatarCardStatistics0", new int[0]);
		Assert.Equal(new[] { 4, -1, 12 }, prefs.GetArray<int>("AVATARS.avatarSetIds"));
		Assert.Empty(prefs.GetArray<int>("AVATARS.avatarCardStatistics0"));

		prefs.SetPref("AVATARS.numberOfPlayers", "5"); // written as the tournament setting's text
		// A number saved as the text "5" reads back as the int 5 rather than the default 3.
		Assert.Equal(5, prefs.GetPref<int>("AVATARS.numberOfPlayers", 3));

		double time = 1712345678.123456789;
		prefs.SetPref("MAIN_MENU_COMMON.SecondLeftForPresent", time);
		// The double keeps its fraction, and reading it as int gives the whole seconds.
		Assert.Equal(time, prefs.GetPref<double>("MAIN_MENU_COMMON.SecondLeftForPresent", 0));
		Assert.Equal(1712345678, prefs.GetPref<int>("MAIN_MENU_COMMON.SecondLeftForPresent", 0));
	}
}
