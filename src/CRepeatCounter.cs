namespace Telviro.Common.Base.Utils
{
	/**
	 * Třída vyřešit pravděpodobně nejčastěji se vyskytující smyčku, kdy je prováděna číselná iterace s O(n=1).
	 * Class solves most often loop, when number iteration is executed with O(n=1).
	 * */
	public class CRepeatCounter
	{
		/**
		 * Hodnota, která je použita, pokud není nekonečná smyčka zadána v konstruktoru.
		 * */
		private const int def_nInfiniteRepeatsDefault = 0;
		/**
		 * Aktuální, již odpracovaná iterace.
		 * Actual, already done iteration.
		 * */
		private int m_nCurrent = 0;
		/**
		 * Hodnota limitu, která označuje nekonečnou smyčku.
		 * Když je m_nLimit roven m_nInfinite, funkce Next() vrací vždy true.
		 * Limit value marking an infinite loop.
		 * When m_nLimit equals m_nInfinite, function Next always returns true.
		 * */
		private readonly int m_nInfinite = def_nInfiniteRepeatsDefault;
		/**
		 * Maximální počet iterací.
		 * Maximal count of iterations.
		 * */
		private readonly int m_nLimit = 1;

		/**
		 * Konstruktor třídy.
		 * Class constructor.
		 * @param i_nLimit číslo omezující počet iterací. Number limiting number of iterations.
		 * */
		public CRepeatCounter(int i_nLimit)
		{
			// m_nInfinite stays 0 here, so a limit of 0 makes an endless counter rather than one
			// that runs zero times.
			this.m_nLimit = i_nLimit;
		}
		/**
		 * Konstruktor třídy.
		 * Class constructor.
		 * @param i_nLimit číslo omezující počet iterací. Number limiting number of iterations.
		 * @param i_nInfinite číslo, které ukazuje, že funkce pro získávání další iterace má vracet true furevr.
		 * Number showing, that function for getting next iteration value has to return true furevr.
		 * */
		public CRepeatCounter(int i_nLimit, int i_nInfinite)
		{
			this.m_nLimit = i_nLimit;
			this.m_nInfinite = i_nInfinite;
		}
		/**
		 * Jestli je tato iterace nekonečná.
		 * Is other iteration infinite.
		 * */
		public bool IsInfinite()
		{
			// Any limit equal to m_nInfinite means endless, so with two arguments the limit 0 is
			// an ordinary zero-run counter unless m_nInfinite is also 0.
			return this.m_nLimit == this.m_nInfinite;
		}
		/**
		 * Jestli je doiterovaná o iterace nejvíce.
		 * Is iterated at most.
		 * @return true when number of iterations reached the limit.
		 * @return true když počet vykonaných iterací dosáhl limit.
		 * */
		public bool IsEnd()
		{
			if (this.IsInfinite())
				return false;
			// The equality test holds only because Next stops incrementing once m_nCurrent reaches
			// the limit.
			return this.m_nCurrent == this.m_nLimit;
		}
		/**
		 * Restartuje aktuální počet iterací na 0.
		 * Restarts actual count of iterations to 0.
		 * */
		public void Reset()
		{
			this.m_nCurrent = 0;
		}
		/**
		 * Funkce doiterovává aktuální hodnotu, pokud je ještě co doiterovávat.
		 * Tato funkce se používá pro while (){} a for (;;){}.
		 * Function iterates by next iteration, when is left some iterations.
		 * This function is used for while (){} a for (;;){}.
		 * @return Vrací true, pokud existuje další iterace. Returns true, if is other iteration.
		 * */
		public bool Next()
		{
			// An endless counter returns true without advancing m_nCurrent, so it stays 0.
			if (this.IsInfinite())
			{
				return true;
			}
			else if (this.IsEnd())
			{
				return false;
			}
			else
			{
				// Example: limit 3 gives true, true, true, then false on every later call until
				// Reset.
				this.m_nCurrent++;
				return true;
			}
		}
	}
}
