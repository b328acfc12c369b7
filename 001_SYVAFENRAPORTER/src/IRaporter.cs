/*
 * Declares a COM-visible interface with a report entry point and a test method, and opens a
 * partial class implementing it that holds per-instance encoding, lookup and timeout settings plus
 * two enums.
 */
#region Użycia ...
using System;
using System.Collections.Generic;
using System.Text;
using System.Security;
using System.Runtime.InteropServices;

using OfficeOpenXml;

#endregion Użycia ...

namespace SYVAFEN.RAPORTER
{
	#region interface IRaporter
	/// <summary>
	/// COM clients bind to this fixed GUID, so changing it breaks already registered callers.
	/// </summary>
	[Guid("1FF98333-A9E9-451B-AD38-560729F249CD")]
	[ComVisible(true)]
	public interface IRaporter
	{
		string RAPORT(string NazwaPliku, string TypRaportu, Int32 ID_PL_ZUS, Int32 ID,Int32 ID_1,string ConnectionString);
		bool RAPORTTEST();
	}
	#endregion interface IRaporter



	[Guid("E577BEC0-608A-4069-9216-0BD3153192B3")]
	[ComDefaultInterface(typeof(IRaporter))]
	[ComVisible(true)]
	public partial class Raporter : IRaporter
	{

		#region deklaracje ...
		System.Text.Encoding Kodwoanie = Encoding.UTF8;

		/// <summary>
		/// Starts empty for each instance; being public, outside code can fill or change it.
		/// </summary>
		public Dictionary< Int32 , string > m_Oddzial = new Dictionary< Int32 , string >();





		#region typenum ...

		private enum enTypBazy : short
		{
			BAZA_SQLSERVER=1,
			MSACCESS = 2,
		}

		public enum enTypDokumentuA1 : short
		{
			AKP = 1,
			AKU = 2,
			BLPL = 3,
			DRA = 4,
			RCA = 5,
			RGA = 6,
			RNA = 7,
			RSA = 8,
			RZA = 9,
			ZAA = 10,
			ZBA = 11,
			ZCNA = 12,
			ZCZA = 13,
			ZFA = 14,
			ZIPA = 15,
			ZIUA = 16,
			ZPA = 17,
			ZUA = 18,
			ZWPA = 19,
			ZWUA = 20,
			ZZA = 21,
			DOKPL = 22,
			IWA = 23,
			ZSWA = 25,
			OSW = 26,
			RPA = 27,
			RIA = 28,
			DRA2 = 29,
			RCA2 = 30,

			/// <summary>
			/// Values are explicit, so reordering members keeps them; none uses 24.
			/// </summary>
			AKU_SDWI =208
		}

		#endregion typenum ...
		private Int32 RAPORT_CommandTimeOut = 1200; //20 minut

		#endregion deklaracje ...
	}
}
