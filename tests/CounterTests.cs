/*
 * Tests of the id sources and counters. AssertDistinctAndIncreasing runs four parallel workers
 * that take 2000 ids each. It checks that ids rise within each thread and that all 8000 are
 * unique. The other tests trace CCycleCounter wrapping, its turnover into a tied counter and
 * copying, and CRepeatCounter limits.
 */
using System.Collections.Concurrent;
using Telviro.Common.Base.CoreUtils;
using Telviro.Common.Base.Utils;
using Xunit;

namespace Telviro.Common.Base.Utils.Tests
{
	public class CounterTests
	{
		private static void AssertDistinctAndIncreasing(Func<long> i_oGetId)
		{
			ConcurrentBag<long> oIds = new ConcurrentBag<long>();
			Parallel.For(0, 4, new ParallelOptions { MaxDegreeOfParallelism = 4 }, nThread =>
			{
				long lLast = long.MinValue;
				for (int nI = 0; nI < 2000; nI++)
				{
					long lId = i_oGetId();
					Assert.True(lId > lLast);
					lLast = lId;
					oIds.Add(lId);
				}
			});
			Assert.Equal(8000, oIds.Distinct().Count());
		}

		[Fact]
		public void IdSources_GiveDistinctIncreasingIdsAcrossThreads()
		{
			CIdentSource oInt = new CIdentSource(10);
			// Starting at 10, the last id before any GetId is 9; after 8000 ids it is 10 + 8000 -
			// 1 = 8009.
			Assert.Equal(9, oInt.GetLastId());
			AssertDistinctAndIncreasing(() => oInt.GetId());
			Assert.Equal(8009, oInt.GetLastId());

			// Starting 9000 below long.MaxValue, 8000 ids end at long.MaxValue - 9000 + 7999 =
			// long.MaxValue - 1001, without reaching the maximum.
			CIdentSource_Long oLong = new CIdentSource_Long(long.MaxValue - 9000);
			AssertDistinctAndIncreasing(() => oLong.GetId());
			Assert.Equal(long.MaxValue - 1001, oLong.GetLastId());

			CIdentSource_TimeStamp oStamp = new CIdentSource_TimeStamp();
			Assert.Equal(0, oStamp.GetLastId());
			AssertDistinctAndIncreasing(() => oStamp.GetId());
			Assert.True(CIdentSource_TimeStamp.GetIdLifeTime(oStamp.GetLastId()) > -8000);
		}

		[Fact]
		public void CycleCounter_WrapsAndTurnsTheTiedCounterOver()
		{
			CCycleCounter oHigh = new CCycleCounter(0, 9);
			// oLow runs 5 to 7 and starts at 6. Next gives 7, then wraps to 5 and reports the
			// turn, which moves the tied oHigh from 0 to 1. Two more Next calls reach 7, and the
			// third wraps again, raising oHigh to 2.
			CCycleCounter oLow = new CCycleCounter(5, 7, 6);
			oLow.Tie(oHigh);
			Assert.Equal(7ul, oLow.Next(out bool bTurned));
			Assert.False(bTurned);
			Assert.Equal(5ul, oLow.Next(out bTurned));
			Assert.True(bTurned);
			Assert.Equal(1ul, oHigh.p_ulGet);
			oLow.Next();
			oLow.Next();
			Assert.Equal(5ul, oLow.Next());
			Assert.Equal(2ul, oHigh.p_ulGet);

			CCycleCounter oCopy = new CCycleCounter(oLow);
			// Set on the copy does not move oLow, so the copy keeps its own value; 8 lies outside
			// 5..7 and a range from 3 down to 2 is refused.
			Assert.Equal(5ul, oCopy.Set(1));
			Assert.Equal(5ul, oLow.p_ulGet);
			Assert.Throws<CExceptionBase>(() => oLow.Set(8));
			Assert.Throws<CExceptionBase>(() => new CCycleCounter(3, 2));
		}

		[Fact]
		public void RepeatCounter_StopsAtTheLimitUnlessInfinite()
		{
			CRepeatCounter oCounter = new CRepeatCounter(3);
			// A limit of 3 gives three true results, then false until Reset.
			Assert.Equal(new[] { true, true, true, false, false }, Enumerable.Range(0, 5).Select(_ => oCounter.Next()));
			Assert.True(oCounter.IsEnd());
			oCounter.Reset();
			Assert.True(oCounter.Next());

			// A limit of 0 is treated as infinite, so Next never runs out and IsEnd stays false.
			CRepeatCounter oEndless = new CRepeatCounter(0);
			Assert.True(oEndless.IsInfinite());
			Assert.True(Enumerable.Range(0, 100).All(_ => oEndless.Next()));
			Assert.False(oEndless.IsEnd());
			Assert.True(new CRepeatCounter(-1, -1).Next());
			Assert.False(new CRepeatCounter(0, -1).Next());
		}
	}
}
