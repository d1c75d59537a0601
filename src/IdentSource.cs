using Telviro.Interfaces.Common.Base.Utils;

namespace Telviro.Common.Base.Utils
{
	/**
	 * Třída generuje JEDINEČNÁ id u instance běžící aplikace.
	 * Class generates UNIQUE ids in running application instance.
	 * */
	public class CIdentSource : IIdentSource
	{
		/**
		 * Číslo charakterizující jedinečnost id.
		 * Value charactering unique id.
		 * */
		private int		m_nIdCore;
		/**
		 * Objekt používaný na zamykání metody GetId.
		 * Object used for locking method GetId.
		 * */
		private readonly object		m_oLockObject = new object();
		
		/**
		 * Konstruktor třídy.
		 * Class constructor.
		 * */
		public CIdentSource()
		{
		}
		/**
		 * Konstruktor třídy.
		 * Class constructor.
		 * @param i_nIdCore semínko pro číselnou řadu. Core of number row. 
		 * */
		public CIdentSource(int i_nIdCore)
		{
			this.m_nIdCore = i_nIdCore;
		}

		/**
		 * Vrací nové id. Returns new id.
		 * @return Id, které je jedinečné. Id, which is unique.
		 * */
		public int GetId()
		{
			lock (this.m_oLockObject)
			{
				// The value before the increment is returned, so the first id equals the seed (0
				// by default).
				int nId = this.m_nIdCore;
				// Read and increment both stay under the lock, so two threads never get the same
				// id. Past int.MaxValue the value overflows; ids repeat or an exception is thrown,
				// depending on overflow checking.
				this.m_nIdCore++;
				return nId;
			}
		}
		/**
		 * Vrací naposledy vygenerované id. Returns last generated id.
		 * @return Id, které je jedinečné. Id, which is unique.
		 * */
		public int GetLastId()
		{
			lock (this.m_oLockObject)
			{
				// Derived from the next value, so before any GetId this is seed - 1 (-1 by
				// default).
				return this.m_nIdCore - 1;
			}
		}
	}


	/**
	 * Třída generuje JEDINEČNÁ id u instance běžící aplikace.
	 * Class generates UNIQUE ids in running application instance.
	 * */
	public class CIdentSource_Long
	{
		/**
		 * Číslo charakterizující jedinečnost id.
		 * Value charactering unique id.
		 * */
		private long	m_nIdCore;
		/**
		 * Objekt používaný na zamykání metody GetId.
		 * Object used for locking method GetId.
		 * */
		private readonly object		m_oLockObject = new object();
		
		/**
		 * Konstruktor třídy.
		 * Class constructor.
		 * */
		public CIdentSource_Long()
		{
		}
		/**
		 * Konstruktor třídy.
		 * Class constructor.
		 * @param i_nIdCore semínko pro číselnou řadu. Core of number row. 
		 * */
		public CIdentSource_Long(long i_nIdCore)
		{
			this.m_nIdCore = i_nIdCore;
		}

		/**
		 * Vrací nové id. Returns new id.
		 * @return Id, které je jedinečné. Id, which is unique.
		 * */
		public long GetId()
		{
			lock (this.m_oLockObject)
			{
				// Same rule as the int version: the first id equals the seed.
				long nId = this.m_nIdCore;
				this.m_nIdCore++;
				return nId;
			}
		}
		/**
		 * Vrací naposledy vygenerované id. Returns last generated id.
		 * @return Id, které je jedinečné. Id, which is unique.
		 * */
		public long GetLastId()
		{
			lock (this.m_oLockObject)
			{
				return this.m_nIdCore - 1;
			}
		}
	}


	/**
	 * Enable getting uniquely identifiers based on DateTime.
	 * */
	public class CIdentSource_TimeStamp
	{
		/**
		 * Last generated id.
		 * */
		private long m_lLastGeneratedId;

		/**
		 * Performs state increment and return/construct new id.
		 * */
		public long GetId()
		{
			// The read, compare and store happen under one lock so concurrent callers always get
			// distinct, increasing ids.
			lock(this.m_oLockObject)
			{
				// Ticks are 100 ns units; rapid calls or a clock set back can return a value not
				// above the last id.
				long lLastGeneratedId = GetTicks();
				if (lLastGeneratedId > this.m_lLastGeneratedId)
				{
					this.m_lLastGeneratedId = lLastGeneratedId;
				}
				else
				{
					// Example: last id 1000 and clock 1000 or 990 gives 1001, so ids may run ahead
					// of the clock.
					this.m_lLastGeneratedId++;
				}
				return this.m_lLastGeneratedId;
			}
			// lock
		}

		/**
		 * Returns id lifetime in ticks (100 ns units).
		 * */
		public static long GetIdLifeTime(long i_lId)
		{
			long nCurrent = GetTicks();
			// Ids bumped ahead of the clock can make this slightly negative.
			return (nCurrent - i_lId);
		}

		/**
		 * Return last generated id. If no id was generaded yet, the return value is 0.
		 * */
		public long GetLastId()
		{
			lock(this.m_oLockObject)
			{
				return this.m_lLastGeneratedId;
			}
			// lock
		}

		/**
		 * Returns current UTC time in ticks.
		 * */
		private static long GetTicks()
		{
			return System.DateTime.UtcNow.Ticks;
		}

		/**
		 * Object used for locking method GetId.
		 * Object používaný na zamykání metody GetId.
		 * */
		private readonly object		m_oLockObject = new object();
	} // CIdentSource_TimeStamp
}
