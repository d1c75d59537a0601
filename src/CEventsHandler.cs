using System;
using System.Threading;
using Telviro.Common.Base.CoreUtils;
namespace Telviro.Common.Base.Utils {
	/// <summary>
	///   Obiekt klasy <c>CEventsHandler</c> umożliwia zarządzanie grupami zdarzeń.<para/>
	///     Tabela zdarzeń implementowana jest poprzez obiekt klasy <see cref="System.Threading.EventWaitHandle"/><para/>
	///   Każdy obiekt klasy <c>CEventsHandler</c> zawiera tabelę zdarzeń, które mobą być <br/>
	///   grupowane w sekwencje, w zwiazku z możliowścą obsługi wielu zdarzeń przez wątek, <br/>
	///   zdarzenia jednej sekwencji zawsze tworzą oddzielną grupę.<br/>
	///<br/>
	///   Domyślnie, wszystkie zdarzenia trzymane są w jednej grupie.<br/>
	///   Wszystkie operacje przyjmują jako parametry indeks grupy zdarzeń (<c>EventGroup</c>) oraz indeks zdarzenia wewnątrz grupy (<c>EventWithinGroup</c>),<para/>
	///   Obowiązują następujące reguły:<br/>
	///   1) Grupy posiadają indeksy 0, 1, ... (<c>GroupCount</c> - 1)<br/>
	///   2) Zdarzenia wewnątrz grupy posadają indeksy 0, 1, ... (<c>EventWithinGroupCount</c> - 1).<br/>
	///   3) Nowe zdarzenia są wstawiane na koniec tablicy, i dodawane do ostatniej (ostatnio utworzonej) grupy zdarzeń z zastrzeżeniem ppkt 4).<br/>
	///   4) Ostatnia grupa zdarzeń może być przezroczysta dla metod <c>Push</c> i <c>PushGroup</c> (domyślnie jest przezroczysta).<br/>
	///      Zamknięcie przezroczystej grupy zdarzeń może nastąpić poprzez wywołanie metody <c>CloseGroup</c> lub poprzez utworzenie nowej grupy przez metodę <c>Push</c> lub <c>PushGroup</c> ze wskaźnikiem grupy, ustawionym na "opaque".<br/>
	///   5) Poprzez usawienie wskaźnika grupy (parametr <c>i_bCloseGroup</c>) w metodach <c>Push</c> i <c>PushGroup</c> ustawiany jest czas życia przyszych grup (czy będą "opaque","transparents").<para/>
	/// </summary>
	/// <remarks>
	///   <note type="Warnning">
	///     Ponownie użyty obiekt klasy <c>EventWaitHandle</c>:<br/>
	///     Jeżeli objekt klasy <c>EventWaitHandle</c> został zwolniony (wywołano metodę <c>Close</c> tego objektu) i został
	///     dodany do any instancji klasy <c>CEventsHandler</c>, to fakt zwolnienia tego zdarzenia (<c>EventWaitHandle.Close</c>) nie jest dalej sprawdzany przez CEventsHandler.
	///     Tak więc use after dispose jest możliwy <u>bez</u> zasygnalizowania tego faktu w żaden sposób!
	///   </note>
	/// </remarks>
	public class CEventsHandler {
		#region Types
		/// <summary>
		///   Wyjątek sygnalizowanego zdarzenia.
		///   Pozwala na identyfikację grupy oraz numeru sygnalizowanych zdarzeń, oraz rozróżnienia instancji tej samej klasy <c>CEventsHandler</c>.
		/// </summary>
		public class CEventSignal : CSignalBase {
			/// <summary>
			/// Thrown as an exception to report a signalled event. The id separates signals coming
			/// from different CEventsHandler instances.
			/// </summary>
			private readonly ulong m_ulEventsTabId;
			private readonly int m_nEventsGroup;
			private readonly int m_nEvent;

			/// <summary>
			///   Kostuktor komunikatu o zdarzeniu.
			/// </summary>
			/// <param name="i_ulEventsTabId">unikalny identyfikator obiketu klasy <c>CEventsHandler</c>, z którego przyszło zdarzenie.</param>
			/// <param name="i_nEventsGroup">identyfikator grupy zdarzeń w obiekcie <c>CEventsHandler</c></param>
			/// <param name="i_nEvent">wewnątrz grupy zdarzeń, zdarzwnie, które ojest przyczyną zdarzenia</param>
			public CEventSignal(ulong i_ulEventsTabId, int i_nEventsGroup, int i_nEvent) {
				m_ulEventsTabId = i_ulEventsTabId;
				m_nEventsGroup = i_nEventsGroup;
				m_nEvent = i_nEvent;
			}

			/// <summary>
			///   Konstruktor kopiujący
			/// </summary>
			public CEventSignal(CEventSignal i_oObj) {
				m_ulEventsTabId = i_oObj.m_ulEventsTabId;
				m_nEventsGroup = i_oObj.m_nEventsGroup;
				m_nEvent = i_oObj.m_nEvent;
			}

			/// <summary>
			///   Właściwość zwraca identyfikator obiektu klasy <c>CEventsHandler</c>, z którego przyszło zdarzenie
			/// </summary>
			public ulong p_ulEventsTabId
			{
				get
				{
					return m_ulEventsTabId;
				}
			}

			/// <summary>
			///   Właściwość zwraca numer grupy zdarzeń.
			///   Numerowanie grup zaczyna się od zera i kontynuowane jest w kolejnosci wzrastającej.
			/// </summary>
			public int p_nEventsGroup
			{
				get
				{
					return m_nEventsGroup;
				}
			}

			/// <summary>
			///   Właściwość zwraca numer wewnętrzny zdarzenia w grupie zdarzeń.
			///   Numerowanie zdarzeń zaczyna się od zera i kontynuowane jest dla każdej grupy osobno.
			/// </summary>
			public int p_nEvent
			{
				get
				{
					return m_nEvent;
				}
			}

			/// <summary>
			///   Właściwość zwraca tekstową informację na temat nastąpionego zdarzenia.
			///   Tekst ten jest łączony z komunikatem wyjątku.
			/// </summary>
			public override string Message
			{
				get
				{
					string l_sBaseMessage = base.Message;
					// Example: "text - EventsTabId(3), Group(1), Event(0)".
					return String.Format("{0} - EventsTabId({1}), Group({2}), Event({3})", l_sBaseMessage, m_ulEventsTabId, m_nEventsGroup, m_nEvent);
				}
			}
		}

		private class CEventsTabCounter {
			/// <summary>
			///   Unikalny licznik utworzonych objektów, używany do określenia wyjątków należących do danego instancji
			/// </summary>
			public ulong p_ulEventTabId
			{
				get
				{
					ulong l_ulRes;

					// The lock makes read-and-increment atomic, so concurrently created handlers
					// never share an id. Each read of the getter consumes one id, starting at 0.
					lock(m_oLockObject) {
						l_ulRes = m_ulEventsTabCounter;
						m_ulEventsTabCounter++;

						return l_ulRes;
					}
				}
			}

			private ulong m_ulEventsTabCounter;
			private readonly object m_oLockObject = new object();
		}
		#endregion


		#region Declarations
		/// <summary>
		///   Default (first) <c> EventGroup </c> value.
		/// </summary>
		public const int def_nGroupBase = 0;

		/// <summary>
		///   Default (first) <c> EventIndex </c> value.
		/// </summary>
		public const int def_nEventBase = 0;

		/// <summary>
		///   Maksymalna dopuszczalna liczba zdarzeń w tablicy <c>CEventsHandler</c>
		/// </summary>
		public const int def_nMaxEventsCount = 64;

		/// <summary>
		///   Statyczny generator unikalnych liczników objektów klasy <c>CEventsHandler</c>
		/// </summary>
		private static readonly CEventsTabCounter sm_oEventsTabCounter = new CEventsTabCounter();


		/// <summary>
		///   Aktualna liczba zdarzeń w tablicy zdarzeń
		/// </summary>
		private int m_nEventsCount;

		/// <summary>
		///   Aktualna liczba grup zdarzeń w tablicy zdarzeń
		/// </summary>
		private int m_nEventsGroupCount;

		/// <summary>
		///   Wskaźnik stanu ostatniej grupy zdarzeń,
		///   false - ostatnia grupa zdarzeń jest przezroczysta i nowo wstawione zdarzenia zostaną dodane do ostatniej grupy zdarzeń.
		///   true -  ostatnia grupa zdarzeń nie jest przezroczysta i nowo wstawione zdarzenie utworzą nową grupę lub nie będą dosawione, jesli umieszczone zostaną w trybie przezroczystym.
		/// </summary>
		private bool m_bGroupClosed = true;

		/// <summary>
		///   Tablica referencji grup zdarzeń.
		/// </summary>
		private readonly int[] m_narrGroupPosTab;

		/// <summary>
		///   Tablica referencji do zdarzeń.<para/>
		///   <see cref="System.Threading.EventWaitHandle">EventWaitHandle</see>
		/// </summary>
		private WaitHandle[] m_oarrEventsTab;

		/// <summary>
		///   Unikalność obiektu klasy CEventsHandle w ramach procesu.
		///   Żadne dwa obiekty klasy CEventsHandle nigdy nie będą mieli takiego samego identyfikatora.<para/>
		/// </summary>
		private readonly ulong m_ulEventsTabId;
		#endregion


		#region Constructors
		/// <summary>
		///   Konstruktor tworzy pustą oweczkę zdarzeń.
		///   Konstruktor zwraca obiekt, którego grupa zdarzeń nie jest przezroczysta.
		/// </summary>
		public CEventsHandler() {
			// An id is taken only here. The copy constructor reuses the source's id instead.
			m_ulEventsTabId = sm_oEventsTabCounter.p_ulEventTabId;
			// 64 is the most handles WaitHandle.WaitAny accepts. Both events and groups are capped
			// at def_nMaxEventsCount.
			m_narrGroupPosTab = new int[def_nMaxEventsCount];

			// Unused group slots hold def_nMaxEventsCount. The Push rollback writes this value
			// back when it removes a group.
			for(int i = 0; i < def_nMaxEventsCount; i++)
				m_narrGroupPosTab[i] = def_nMaxEventsCount;
		}


		/// <summary>
		///   Konstruktor kopiujący.
		/// </summary>
		/// <param name="i_oObj">zrodłowy obiekt klasy CEventsHanfler, który ma być skopiowany.</param>
		public CEventsHandler(CEventsHandler i_oObj) {
			CUfxAssert.IsNotNull(i_oObj);

			m_nEventsCount = i_oObj.m_nEventsCount;
			m_nEventsGroupCount = i_oObj.m_nEventsGroupCount;
			m_bGroupClosed = i_oObj.m_bGroupClosed;
			m_ulEventsTabId = i_oObj.m_ulEventsTabId;
			// Clone is shallow. The copy gets its own arrays but shares the WaitHandle objects and
			// the id, so signals from both instances look the same.
			m_narrGroupPosTab = (int[])i_oObj.m_narrGroupPosTab.Clone();

			if(i_oObj.m_oarrEventsTab != null)
				m_oarrEventsTab = (WaitHandle[])i_oObj.m_oarrEventsTab.Clone();
			else
				m_oarrEventsTab = null;
		}
		#endregion


		#region Public operations
		/// <summary>
		///   Zamknięcie (globalne) grpy zdarzeń.
		///   Metoda nie powoduje żadnego efektu, jeśli grupa została już zamknięta, np. autmatycznie przez metodę <c>Push(WaitHandle,...)</c> lub  <c>PushGroup(...)</c> obecnością w nich parametrów <c>i_bCloseGroup</c> ustawionych na true.<para/>
		///   Metoda zwraca numer grupy w tablicy zdarzeń.
		///   <seealso cref="p_nGroupCount"/>
		/// <returns>Założozny numer grupy zdarzeń w tablicy zdarzeń obiektu klasy <c>CEventsHandler</c></returns>
		/// </summary>
		public int CloseGroup() {
			// If the last group is already closed, this opens and closes a new empty group, so
			// repeated calls keep adding groups. An empty group has the same start position as the
			// next one.
			if(m_bGroupClosed)
				OpenGroup();

			m_bGroupClosed = true;

			return m_nEventsGroupCount - 1;
		}


		/// <summary>
		///   Identyczny w działaniu jak <see cref="CloseGroup">CloseGroup</see>, ale używany do jawnej sygnalizacji, że grupa była zamykana jako przezroczysta.<para/>
		/// </summary>
		/// <returns>Założozny numer grupy zdarzeń w tablicy zdarzeń obiektu klasy <c>CEventsHandler</c></returns>
		public int AssureCloseGroup() {
			// Only marks the last group closed. Unlike CloseGroup it never adds a group, and it
			// returns -1 when no group exists yet.
			m_bGroupClosed = true;

			return m_nEventsGroupCount - 1;
		}


		/// <summary>
		///   Unikalny identyfikator obiektu klasy <c>CEventsHandler</c>
		/// </summary>
		public ulong p_ulEventsTabId
		{
			get
			{
				return m_ulEventsTabId;
			}
		}


		/// <summary>
		///   Liczba grup w tablicy zdarzeń.<para/>
		///   <seealso cref="CloseGroup"/>
		/// </summary>
		public int p_nGroupCount
		{
			get
			{
				return m_nEventsGroupCount;
			}
		}



		/// <summary>
		///   --> <see cref="Push(int, WaitHandle[], bool)">Push</see>
		/// </summary>
		/// <param name="i_oEventsTab">tablica zdarzeń</param>
		/// <param name="i_bCloseGroup">true  - grupa zostanie zamknięta, nowo wstawiane <see cref="WaitHandle">zdarzenia</see> utworzą nową grupę.<br/>
		///                             false - grupa zostanie otwarta dla nowo wstawianych <see cref="WaitHandle">zdarzeń</see>.
		/// </param>
		/// <returns>Zwracany numer grupy zdarzeń</returns>
		public int Push(WaitHandle[] i_oEventsTab, bool i_bCloseGroup) {
			CUfxAssert.IsNotNull(i_oEventsTab);

			return Push(i_oEventsTab.Length, i_oEventsTab, i_bCloseGroup);
		}


		/// <summary>
		///   Grupowe umieszczenie referencji do nowych zdarzeń
		/// </summary>
		/// <param name="i_oEventsTab">Tablica <see cref="System.Threading.WaitHandle">zdarzeń</see></param>
		/// <param name="i_nEventsCount">Liczba zdarzeń w tablicy referencji <c>i_oEventsTab</c></param>
		/// <param name="i_bCloseGroup">true  - grupa zostanie zamknięta, nowo wstawiane <see cref="System.Threading.WaitHandle">zdarzenia</see> utworzą nową grupę.<br/>
		///                             false - grupa zostanie otwarta dla nowo wstawianych <see cref="System.Threading.WaitHandle">zdarzeń</see>.
		/// </param>
		/// <returns>Numer grupy zdarzeń, w której umieszczono zdarzenia.</returns>
		public int Push(int i_nEventsCount, WaitHandle[] i_oEventsTab, bool i_bCloseGroup) {
			// Only the first i_nEventsCount entries of i_oEventsTab are added. A count larger than
			// the array fails inside the try and is rolled back.
			CUfxAssert.Assert(i_nEventsCount + m_nEventsCount <= def_nMaxEventsCount, "Przekroczony limit zdarzeń");
			CUfxAssert.IsNotNull(i_oEventsTab);

			for(int i = 0; i < i_nEventsCount; i++)
				CUfxAssert.IsNotNull(i_oEventsTab[i]);

			// dla obsługi atomowigo dodawania zdarzeń
			// mechanizm transakcji (rollback) w wypadku anormalnego zakończenia
			bool l_bNewGroup = false;
			int l_nEventsCount = m_nEventsCount;

			WaitHandle[] l_oEventTab = null;

			try {
				// ResizeEventsTab returns the previous array, or null if there was none, and the
				// catch block puts it back.
				l_oEventTab = ResizeEventsTab(i_nEventsCount);

				// A closed last group means these events start a new group, even when
				// i_nEventsCount is 0. l_bNewGroup lets the rollback remove that group.
				if(m_bGroupClosed) {
					OpenGroup();
					l_bNewGroup = true;
				}

				for(int i = 0; i < i_nEventsCount; i++)
					m_oarrEventsTab[m_nEventsCount++] = i_oEventsTab[i];

				// With true the next push starts a new group; with false it joins this one.
				m_bGroupClosed = i_bCloseGroup;
				return m_nEventsGroupCount - 1;
			}
			catch {
				// restore state
				m_oarrEventsTab = l_oEventTab;
				m_nEventsCount = l_nEventsCount;

				// Undoes OpenGroup: the slot gets the unused marker again and the group is closed,
				// as it was before.
				if(l_bNewGroup) {
					m_nEventsGroupCount--;
					m_narrGroupPosTab[m_nEventsGroupCount] = def_nMaxEventsCount;
					m_bGroupClosed = true;
				}

				throw;
			}
		}


		/// <summary>
		///   Umieszczenie nowego zdarzenia w tablicy zdarzeń
		/// </summary>
		/// <param name="i_oEvent">Obiekt klasy <c>WaitHandle</c>, umieszczany w tablicy zdarzeń.<br/>
		///   Zdarzenie to jest umieszczone na końcu tablicy zdarzeń.</param>
		/// <param name="i_bCloseGroup">true  - grupa zostanie zamknięta, nowo wstawiane zdarzenia utworzą nową grupę.<br/>
		///                             false - grupa zostanie otwarta dla nowo wstawianych zdarzeń.</param>
		/// <returns>Numer grupy zdarzeń, w której umieszczono zdarzenie.</returns>
		public int Push(WaitHandle i_oEvent, bool i_bCloseGroup) {
			CUfxAssert.Assert(m_nEventsCount + 1 <= def_nMaxEventsCount, "Przekroczony limit zdarzeń");
			CUfxAssert.IsNotNull(i_oEvent);

			// dla obsługi atomowigo dodawania zdarzeń
			// mechanizm transakcji (rollback) w wypadku anormalnego zakończenia
			bool l_bNewGroup = false;
			int l_nEventsCount = m_nEventsCount;

			WaitHandle[] l_oEventTab = null;

			try {
				// Same rollback scheme as the array overload, for a single handle.
				l_oEventTab = ResizeEventsTab(1);

				if(m_bGroupClosed) {
					OpenGroup();
					l_bNewGroup = true;
				}

				m_oarrEventsTab[m_nEventsCount++] = i_oEvent;
				m_bGroupClosed = i_bCloseGroup;

				return m_nEventsGroupCount - 1;
			}
			catch {
				// restore state
				m_oarrEventsTab = l_oEventTab;
				m_nEventsCount = l_nEventsCount;

				if(l_bNewGroup) {
					m_nEventsGroupCount--;
					m_narrGroupPosTab[m_nEventsGroupCount] = def_nMaxEventsCount;
					m_bGroupClosed = true;
				}

				throw;
			}
		}


		/// <summary>
		///   Oczekiwanie na zasygnalizowanie jakiegokolwiek zdarzenia ze jego pozycja zostanie zwrócona w parametrach o wartościach ref.<br/>
		///   Wszystkie pozostałe zdarzenia zostaną zignorowane.<para/>
		///   <seealso cref="WaitForGroupAny"/>
		/// </summary>
		/// <param name="i_nTimeout">liczba millsekund przez jaką algorytm czekania ma czekać na zasygnalizowanie jakiegokolwiek zdarzenia<br/>
		///   System.Threading.Timeout.Infinite - brak okresu oczekiwania.
		/// </param>
		public bool WaitForEvents(int i_nTimeout, out int o_nEventGroup, out int o_nEvent) {
			// The outputs stay 0 when nothing was signalled. Callers that need -1 set it
			// themselves.
			o_nEventGroup = o_nEvent = 0;

			// WaitAny cannot take an empty or null array. With no handles the call sleeps for the
			// whole timeout and reports nothing, so Timeout.Infinite here does not return.
			if(m_nEventsCount == 0) {
				Thread.Sleep(i_nTimeout);
				return false;
			}

			// The array holds exactly m_nEventsCount handles. When several are signalled, WaitAny
			// returns the lowest index, so the lowest group wins.
			int l_nEventPos = WaitHandle.WaitAny(m_oarrEventsTab, i_nTimeout, false);

			if(l_nEventPos == WaitHandle.WaitTimeout) {
				// A timeout can only occur with a finite timeout.
				CUfxAssert.Assert(i_nTimeout != Timeout.Infinite, "i_nTimeout != Timeout.Infinite");
				return false;
			}

			GetEventLocalPos(l_nEventPos, out o_nEventGroup, out o_nEvent);
			return true;
		}


		/// <summary>
		///   Wykonanie operacji oczekiwania na jakiekolwiek zasygnalizowane zdarzenie.
		///   Możliwe, zdarzenia, na które oczekujemy moga także mieścić się w grupach o numerach wielkszych, ale te zostaną pominięte podczas algorytmu oczekiwania.<br/>
		///   <br/>
		///   Poprawna synchronizacja wątku oczekującego i wątku wysyłającego wymaga, żeby wątek wysyłający następne zdarzenie dopiero wtedy wysłał je do <c>CEventsHandler</c>,
		///   kiedy wątek oczekujący powrócił z operacji <c>WaitForEvents</c> i obsłużył to zdarzenie.
		/// </summary>
		/// <param name="i_nTimeout">liczba millsekund przez jaką algorytm czekania ma czekać na zasygnalizowanie jakiegokolwiek zdarzenia<br/>
		///   System.Threading.Timeout.Infinite - brak okresu oczekiwania.
		/// </param>
		public void WaitForGroupAny(int i_nTimeout) {
			int l_nEventGroup, l_nEvent;
			bool l_bWaitRes = WaitForEvents(i_nTimeout, out l_nEventGroup, out l_nEvent);

			// A signalled event is reported only by throwing CEventSignal. A timeout returns
			// normally.
			if(l_bWaitRes)
				ThrowSignal(m_ulEventsTabId, l_nEventGroup, l_nEvent);
		}


		/// <summary>
		///   Wykonanie operacji oczekiwania na to jedną ze zdarzeń w grupie <c>i_nEventGroup</c>, wszystkie inne zdarzenia są ignorowane.
		///   Poprawna synchronizacja wątku oczekującego i wątku wysyłającego wymaga, żeby wątek wysyłający zdarzenie nie wysłał następnego zdarzenia do CEventsHandler
		///   dopóki wtek oczekujący nie powróci z operacji <c>WaitForGroupEQ</c> i nie obsłuży zdarzenia odebranego w tej procedurze.
		/// </summary>
		/// <param name="i_nTimeout">liczba millsekund przez jaką algorytm czekania ma czekać na zasygnalizowanie jakiegokolwiek zdarzenia grupy zdarzeń (<c>i_nEventGroup</c>).<br/>
		///   System.Threading.Timeout.Infinite - brak okresu oczekiwania.
		/// </param>
		/// <param name="i_nEventGroup">grupa, którą chcemy obsłużyć.</param>
		/// <param name="o_nEvent">wewnętrzny numer zdarzenia w grupie zdarzeń.</param>
		/// <returns>true - zasygnalizowano zdarzenie, <c>o_nEvent</c> zwraca identyfikator
		///           false - minoł czas <c>i_nTimeout</c> i nie zasygnalizowano żadnego zdarzenia.
		/// </returns>
		public bool WaitForGroupEQ(int i_nTimeout, int i_nEventGroup, out int o_nEvent) {
			CUfxAssert.Assert(i_nEventGroup >= 0, "i_nEventGroup >= 0");
			CUfxAssert.Assert(i_nEventGroup < m_nEventsGroupCount, "i_nEventGroup < m_nEventsGroupCount");

			o_nEvent = -1;

			int l_nEventGroup, l_nEvent;
			bool l_bRes = WaitForEvents(i_nTimeout, out l_nEventGroup, out l_nEvent);

			if(l_bRes == false)
				return false;

			// An event from any other group, lower or higher, is thrown as CEventSignal instead of
			// being returned.
			if(l_nEventGroup != i_nEventGroup)
				ThrowSignal(m_ulEventsTabId, l_nEventGroup, l_nEvent);

			o_nEvent = l_nEvent;

			return true;
		}


		/// <summary>
		///   Wykonanie operacji oczekiwania na to jedną ze zdarzeń w grupie <c>i_nEventGroup</c>, lub w grupach o wyższych numerach.
		///   Wszystkie inne zdarzenia są ignorowane.
		///   Poprawna synchronizacja wątku oczekującego i wątku wysyłającego wymaga, żeby wątek wysyłający zdarzenie nie wysłał następnego zdarzenia do CEventsHandler
		///   dopóki wtek oczekujący nie powróci z operacji <c>WaitForGroupGTEQ</c> i nie obsłuży zdarzenia odebranego w tej procedurze.
		/// </summary>
		/// <param name="i_nTimeout">liczba millsekund przez jaką algorytm czekania ma czekać na zasygnalizowanie jakiegokolwiek zdarzenia grupy zdarzeń (<c>i_nFirstEventGroup</c>).<br/>
		///   System.Threading.Timeout.Infinite - brak okresu oczekiwania.
		/// </param>
		/// <param name="i_nFirstEventGroup">najmniejsza, bieżąca grupa zdarzeń, na zdarzenia z której czekamy.</param>
		/// <param name="o_nEventsGroup">numer grupy zasygnalizowanych zdarzeń (najmniejszy numer z dostępnych zdarzeń).</param>
		/// <param name="o_nEvent">  wewnętrzny numer zdarzenia w grupie zdarzeń.</param>
		/// <returns>true - zasygnalizowano zdarzenie, <c>o_nEvent</c> zwraca identyfikator
		///           false - minoł czas <c>i_nTimeout</c> i nie zasygnalizowano żadnego zdarzenia.
		/// </returns>
		public bool WaitForGroupGTEQ(int i_nTimeout, int i_nFirstEventGroup, out int o_nEventsGroup, out int o_nEvent) {
			CUfxAssert.Assert(i_nFirstEventGroup >= 0, "i_nEventGroup >= 0");
			CUfxAssert.Assert(i_nFirstEventGroup < m_nEventsGroupCount, "i_nEventGroup < m_nEventsGroupCount");

			o_nEventsGroup = -1;
			o_nEvent = -1;

			int l_nEventGroup, l_nEvent;
			bool l_bRes = WaitForEvents(i_nTimeout, out l_nEventGroup, out l_nEvent);

			if(l_bRes == false)
				return false;

			// Only groups below i_nFirstEventGroup are thrown. That group and higher ones are
			// returned through the out parameters.
			if(l_nEventGroup < i_nFirstEventGroup)
				ThrowSignal(m_ulEventsTabId, l_nEventGroup, l_nEvent);

			o_nEvent = l_nEvent;
			o_nEventsGroup = l_nEventGroup;

			return true;
		}


		/// <summary>
		///   Filtrowanie zdarzeń z grupy zdarzeń.
		///   Metoda sprawdza czy wyjątek odwołuje się do zdarzenia grupy, jeśli tak zwraca wewnętrzny numer zdarzenia,
		///   jeśli nie nastepuje propagacja wyjątku.
		/// </summary>
		public int FilterEventException(int i_nEventsGroup, CEventSignal i_oSignal) {
			CUfxAssert.Assert(i_nEventsGroup >= 0, "i_nEventsGroup >=0");
			CUfxAssert.IsNotNull(i_oSignal);

			// A lower group is rethrown to an outer handler and a higher group hits
			// CUfxAssert.Impossible. Only an equal group returns its event index.
			if(i_oSignal.p_nEventsGroup < i_nEventsGroup)
				throw i_oSignal;
			if(i_oSignal.p_nEventsGroup > i_nEventsGroup)
				CUfxAssert.Impossible("Niemożliwy event");

			return i_oSignal.p_nEvent;
		}


		/// <summary>
		///   Filtrowanie zdarzeń z grupy zdarzeń.
		///   Metoda sprawdza czy wyjątek odwołuje się do zdarzenia grupy, jeśli tak zwraca wewnętrzny numer zdarzenia,
		///   jeśli nie nastepuje propagacja wyjątku.
		/// </summary>
		public void FilterEventException(int i_nFirstEventsGroup, int i_nGroupCount, CEventSignal i_oSignal, out int o_nEventsGroup, out int o_nEvent) {
			CUfxAssert.Assert(i_nFirstEventsGroup >= 0, "i_nEventsGroup >=0");
			CUfxAssert.IsNotNull(i_oSignal);

			o_nEventsGroup = o_nEvent = -1;

			CUfxAssert.Assert(i_nFirstEventsGroup >= 0, "i_nFirstEventsGroup >=0");

			if(i_oSignal.p_nEventsGroup < i_nFirstEventsGroup)
				throw i_oSignal;
			// The accepted range is [i_nFirstEventsGroup, i_nFirstEventsGroup + i_nGroupCount):
			// first 2 and count 3 accept groups 2, 3 and 4.
			if(i_oSignal.p_nEventsGroup >= i_nFirstEventsGroup + i_nGroupCount)
				CUfxAssert.Impossible("Niemożliwy event");

			o_nEventsGroup = i_oSignal.p_nEventsGroup;
			o_nEvent = i_oSignal.p_nEvent;
		}


		/// <summary>
		///   Wygenerapnie wyjątku o numerze zdarzenia <c>i_nEventGroup</c> z zakresu <c>i_nEvent</c>.
		/// </summary>
		public void ThrowSignal(ulong i_ulEventsTabId, int i_nEventGroup, int i_nEvent) {
			// Never returns normally.
			throw new CEventSignal(i_ulEventsTabId, i_nEventGroup, i_nEvent);
		}


		public void CheckEvents() {
			// A zero timeout polls. It returns at once if nothing is signalled, otherwise it
			// throws CEventSignal for the lowest signalled handle.
			WaitForGroupAny(0);
		}
		#endregion


		#region Internals
		/// <summary>
		///   Obliczenie wewnętrznego numeru zdarzenia w grupie zdarzeń
		/// </summary>
		private void GetEventLocalPos(int i_nEventPos, out int o_nEventGroup, out int o_nEvent) {
			CUfxAssert.Assert(i_nEventPos < m_nEventsCount, "Event spoza zakresu");

			int i = 0;
			// Group starts are ascending and the first is always 0, so i ends at 1 or more.
			// Example: starts {0,3,5}, index 4 stops at i=2, giving group 1 and event 4-3=1. Empty
			// groups share a start with the next group, so the event goes to the last group with
			// that start.
			for(; i < m_nEventsGroupCount && m_narrGroupPosTab[i] <= i_nEventPos;)
				i++;

			o_nEventGroup = i - 1;
			o_nEvent = i_nEventPos - m_narrGroupPosTab[o_nEventGroup];
		}


		/// <summary>
		///   Metoda otwiera nową grupę zdarzeń.
		///   Żadne zdarzenia nie są dodawane do grupy zdarzeń.
		/// </summary>
		private void OpenGroup() {
			// Groups are capped because m_narrGroupPosTab has def_nMaxEventsCount slots.
			CUfxAssert.Assert(m_nEventsGroupCount < def_nMaxEventsCount, "m_nEventsGroupCount < def_nMaxEventsCount");

			// The new group begins at the current event count, which is the index its first pushed
			// handle will take.
			m_narrGroupPosTab[m_nEventsGroupCount++] = m_nEventsCount;
			m_bGroupClosed = false;
		}


		/// <summary>
		///   Zwiększenie rozmiar tablicy referencji zdarzeń
		///   o rozmiar <c>i_nAdditionalSize</c>.
		/// </summary>
		/// <returns>Stara tablica referencji zdarzeń.</returns>
		private WaitHandle[] ResizeEventsTab(int i_nAdditionalSize) {
			// A non-positive size leaves the array as it is and returns it, so the rollback
			// restores the same array.
			if(i_nAdditionalSize <= 0)
				return m_oarrEventsTab;

			if(m_oarrEventsTab == null) {
				m_oarrEventsTab = new WaitHandle[i_nAdditionalSize];
				// Returning null tells the rollback there was no array before.
				return null;
			}

			WaitHandle[] l_oTmpTab = m_oarrEventsTab;
			// Grows to the exact new size, so after a successful push the length equals
			// m_nEventsCount and WaitAny sees no empty slots.
			m_oarrEventsTab = new WaitHandle[l_oTmpTab.Length + i_nAdditionalSize];

			for(int i = 0; i < l_oTmpTab.Length; i++)
				m_oarrEventsTab[i] = l_oTmpTab[i];

			return l_oTmpTab;
		}
		#endregion
	}

}
