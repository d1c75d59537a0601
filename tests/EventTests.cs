/*
 * Tests of CEventTimer and CEventsHandler. The timer tests check one-shot and periodic firing,
 * auto versus manual reset, and a zero due time under heavy thread contention. They also check
 * that Dispose may be called twice and that later starts no longer signal. The handler tests push
 * wait handles into numbered groups and wait on them. An event from a group outside the awaited
 * range must surface as a CEventSignal carrying the table id, group and event index.
 */
using Telviro.Common.Base.Utils;
using Xunit;
using CEventSignal = Telviro.Common.Base.Utils.CEventsHandler.CEventSignal;

namespace Telviro.Common.Base.Utils.Tests
{
	public class EventTests
	{
		[Fact]
		public void EventTimer_OneShotAutoResetFiresOnce()
		{
			using CEventTimer oTimer = new CEventTimer(true);
			oTimer.StartTimer(30);
			Assert.True(oTimer.p_oEvent.WaitOne(5000));
			// Auto reset consumes the signal on the first wait, and a one-shot timer does not fire
			// again.
			Assert.False(oTimer.p_oEvent.WaitOne(300));
		}

		[Fact]
		public void EventTimer_ZeroDueTimeAlwaysSignals()
		{
			// Many threads on few cores, so that one is often stopped right after it starts its timer.
			int nMissed = 0;
			// 64 threads each run up to 2000 timers with due time 0. A miss is a 10-second wait
			// with no signal, and once any thread misses, all loops stop early.
			Thread[] oarrThreads = Enumerable.Range(0, 64).Select(_ => new Thread(() =>
			{
				for (int nI = 0; nI < 2000 && Volatile.Read(ref nMissed) == 0; nI++)
				{
					using CEventTimer oTimer = new CEventTimer(true);
					oTimer.StartTimer(0);
					if (!oTimer.p_oEvent.WaitOne(10000))
						Interlocked.Increment(ref nMissed);
				}
			})).ToArray();
			Array.ForEach(oarrThreads, oThread => oThread.Start());
			Array.ForEach(oarrThreads, oThread => oThread.Join());
			Assert.Equal(0, nMissed);
		}

		[Fact]
		public void EventTimer_PeriodicManualResetStaysSetUntilStopped()
		{
			CEventTimer oTimer = new CEventTimer(false);
			oTimer.StartTimer(TimeSpan.FromMilliseconds(20));
			Assert.True(oTimer.p_oEvent.WaitOne(5000));
			// Manual reset keeps the event set after a successful wait; restarting with
			// StartTimer(20, 20) clears it, as the immediate WaitOne(0) then fails.
			Assert.True(oTimer.p_oEvent.WaitOne(0));
			oTimer.StartTimer(20, 20);
			Assert.False(oTimer.p_oEvent.WaitOne(0));
			Assert.True(oTimer.p_oEvent.WaitOne(5000));
			// After Reset the periodic timer sets the event again; after StopTimer it stays clear,
			// though Set still works by hand.
			oTimer.Reset();
			Assert.True(oTimer.p_oEvent.WaitOne(5000));
			oTimer.StopTimer();
			Assert.False(oTimer.p_oEvent.WaitOne(300));
			oTimer.Set();
			Assert.True(oTimer.p_oEvent.WaitOne(0));

			// The second Dispose must not throw; afterwards Reset and StartTimer do not throw
			// either, but the event is never signaled.
			oTimer.Dispose();
			oTimer.Dispose();
			oTimer.Reset();
			oTimer.StartTimer(10);
			Assert.False(oTimer.p_oEvent.WaitOne(300));
		}

		[Fact]
		public void EventsHandler_GroupsEventsAndSignalsOtherGroups()
		{
			AutoResetEvent[] oarrEvents = Enumerable.Range(0, 5).Select(_ => new AutoResetEvent(false)).ToArray();
			CEventsHandler oHandler = new CEventsHandler();
			// Push returns the group index. The results show that a true flag ends the current
			// group, so the next push lands in a new one. This gives group 0 = events 0 and 1,
			// group 1 = events 2 and 3, and group 2 = events 4 and 0.
			Assert.Equal(0, oHandler.Push(oarrEvents[0], false));
			Assert.Equal(0, oHandler.Push(oarrEvents[1], true));
			Assert.Equal(1, oHandler.Push(new WaitHandle[] { oarrEvents[2], oarrEvents[3] }, true));
			Assert.Equal(2, oHandler.Push(1, new WaitHandle[] { oarrEvents[4], oarrEvents[0] }, false));
			Assert.Equal(3, oHandler.p_nGroupCount);

			Assert.False(oHandler.WaitForEvents(50, out int nGroup, out int nEvent));
			// CheckEvents with nothing set returns quietly.
			oHandler.CheckEvents();
			oarrEvents[3].Set();
			Assert.True(oHandler.WaitForEvents(1000, out nGroup, out nEvent));
			// Event 3 is the second handle of group 1, hence (1, 1).
			Assert.Equal((1, 1), (nGroup, nEvent));

			oarrEvents[2].Set();
			Assert.True(oHandler.WaitForGroupEQ(1000, 1, out nEvent));
			Assert.Equal(0, nEvent);
			oarrEvents[1].Set();
			// Waiting on group 1 while an event of group 0 is set throws a CEventSignal instead of
			// returning. FilterEventException returns the event index when the given group matches
			// the signal's, and rethrows the same signal otherwise.
			CEventSignal oSignal = Assert.Throws<CEventSignal>(() => oHandler.WaitForGroupEQ(1000, 1, out int _));
			Assert.Equal((oHandler.p_ulEventsTabId, 0, 1), (oSignal.p_ulEventsTabId, oSignal.p_nEventsGroup, oSignal.p_nEvent));
			Assert.Equal(1, oHandler.FilterEventException(0, oSignal));
			Assert.Same(oSignal, Assert.Throws<CEventSignal>(() => oHandler.FilterEventException(1, oSignal)));

			oarrEvents[4].Set();
			Assert.True(oHandler.WaitForGroupGTEQ(1000, 1, out nGroup, out nEvent));
			Assert.Equal((2, 0), (nGroup, nEvent));
			oarrEvents[0].Set();
			// oarrEvents[0] was pushed into both group 0 and group 2; the signal reports group 0,
			// event 0, which lies below the awaited minimum of 1.
			oSignal = Assert.Throws<CEventSignal>(() => oHandler.WaitForGroupGTEQ(1000, 1, out int _, out int _));
			oHandler.FilterEventException(0, 1, oSignal, out nGroup, out nEvent);
			Assert.Equal((0, 0), (nGroup, nEvent));

			oarrEvents[3].Set();
			// WaitForGroupAny reports a set event by throwing, here group 1, event 1, and
			// CheckEvents likewise throws once an event is set.
			oSignal = Assert.Throws<CEventSignal>(() => oHandler.WaitForGroupAny(1000));
			Assert.Equal((1, 1), (oSignal.p_nEventsGroup, oSignal.p_nEvent));
			oarrEvents[2].Set();
			Assert.Throws<CEventSignal>(() => oHandler.CheckEvents());
		}

		[Fact]
		public void EventsHandler_AddsANewGroupAfterAnEmptyClosedOne()
		{
			CEventsHandler oHandler = new CEventsHandler();
			AutoResetEvent oEvent = new AutoResetEvent(true);
			// Closing the still-empty group 0 makes the next push open group 1. The event, set
			// from construction, is found there at index 0, and each handler gets its own table
			// id.
			Assert.Equal(0, oHandler.CloseGroup());
			Assert.Equal(1, oHandler.Push(oEvent, false));
			Assert.Equal(1, oHandler.CloseGroup());
			Assert.True(oHandler.WaitForEvents(1000, out int nGroup, out int nEvent));
			Assert.Equal((1, 0), (nGroup, nEvent));
			Assert.NotEqual(oHandler.p_ulEventsTabId, new CEventsHandler().p_ulEventsTabId);
		}
	}
}
