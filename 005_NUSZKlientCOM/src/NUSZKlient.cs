namespace NUSZKlient_COM
{
	using SYVAFEN.UZAL;
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.IO;
	using System.Net;
	using System.Net.Security;
	using System.Resources;
	using System.Runtime.InteropServices;
	using System.Security.Cryptography.X509Certificates;
	using System.Threading;
	using System.Xml;
	using System.ServiceModel;
	using System.ServiceModel.Channels;

	/// <summary>
	/// Registered for COM under a fixed GUID and ProgId with no generated class interface, so COM
	/// callers reach the object only through INUSZKlient; changing the GUID or ProgId means COM
	/// callers must be registered again.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None), Guid("37E0C370-5E2B-4002-81FB-143B87C32C21"), ProgId("NUSZKlient_COM.NUSZKlient")]
	public class NUSZKlient : INUSZKlient
	{

		/// <summary>
		/// Node list with the optional "PUBWEB;" head cut off, in the host;weight;host;weight form
		/// that LosujAdres parses; it is kept so that failover can draw from it again.
		/// </summary>
		private string m_Adresy;
		/// <summary>
		/// Full service URL of the node in use. Failover replaces it, the new node stays for later
		/// calls, and GenerujKlientaWEB reads it for every new client.
		/// </summary>
		private string m_AdresUslugi;
		/// <summary>
		/// Milliseconds: UstawParametryPolaczenia multiplies the seconds it receives by 1000, and
		/// GenerujKlientaWEB applies the value to the open, close, send and receive timeouts alike.
		/// </summary>
		private int m_Timeout;
		/// <summary>
		/// Proxy settings read again by GenerujKlientaWEB on every client build; the password is
		/// only passed to NetworkCredential and is never logged.
		/// </summary>
		private bool m_bUseProxy;
		private string m_SerwerProxyHttp;
		private ushort m_sHttpProxyPort;
		private string m_SerwerProxyHttpUzytkownik;
		private string m_SerwerProxyHttpHaslo;
		private string m_LokalizacjaKonfiguracjaXML;
		/// <summary>
		/// Last error text. Most methods set it instead of throwing, and OstatniKomunikatBladu
		/// returns it and empties it.
		/// </summary>
		private string m_KomunikatBladu;
		/// <summary>
		/// Download state shared by the caller's thread and the worker: m_bPobieranie is true while
		/// the worker runs, m_bAbort asks it to stop before the next package, and m_bComplete,
		/// m_bThError and m_ThError record the end, a failure and the failure text.
		/// </summary>
		private bool m_bPobieranie;
		private bool m_bAbort;
		private bool m_bComplete;
		private bool m_bThError;
		private string m_ThError;
		/// <summary>
		/// Added to the worker's error text when not empty; the shown code only ever sets it to an
		/// empty string.
		/// </summary>
		private string m_OstURL;

		/// <summary>
		/// Session id sent with most service calls. It is a random GUID after
		/// UstawParametryPolaczenia, and SprawdzAktualnoscDanych replaces it with the digest from
		/// GenerujIDSesji.
		/// </summary>
		private string m_IdentyfikatorSesji;

		/// <summary>
		/// Folder where the worker creates the joined archive and extracts its files.
		/// </summary>
		private string m_LokalizacjaPaczekDanych;
		/// <summary>
		/// Filled by the Init and Set methods and copied into service types on each call; null when
		/// the matching Init received a size of 0 or less.
		/// </summary>
		private Ubezpieczeni[] m_WektorUbezpieczonych;
		private Komplety[] m_WektorKompletow;
		private KolPESEL[] m_KolekcjaPesel;
		/// <summary>
		/// Document ids for DajStatusDokumentow; slots start as empty strings.
		/// </summary>
		private string[] m_Identyfikatory;

		/// <summary>
		/// Working document. It holds the verified access form, is later replaced by the return
		/// form or by bytes given to PodpiszFormularz, and is always the document that gets signed.
		/// </summary>
		private XmlDocument m_Formularz;
		/// <summary>
		/// Second, untouched parse of the same access form, so that GenerujFormularzZwrotny can
		/// embed the original even after m_Formularz has been replaced.
		/// </summary>
		private XmlDocument m_FormularzOrg;
		/// <summary>
		/// Last metadata document, loaded by DajMetrykeDanych or RozpocznijPobieranie; the worker's
		/// package list and archive name come from it.
		/// </summary>
		private XmlDocument m_MetrykaDanych;

		/// <summary>
		/// Runs m_Downer_DoWork; each RozpocznijPobieranie creates a new one.
		/// </summary>
		private BackgroundWorker m_Downer;
		/// <summary>
		/// Path appended to the chosen host by LosujAdres to form the full service URL.
		/// </summary>
		private const string AdresUslugi = "PUBWEB/PUBWEB/PUBWEB.svc";
		/// <summary>
		/// Both scheme prefixes are removed from the node list before parsing, and https is put
		/// back on the chosen host, so every node is reached over https whatever prefix the list
		/// used.
		/// </summary>
		private const string HttpPrefixs = "https://";
		private const string HttpPrefix = "http://";

		/// <summary>
		/// Document id and digest read from the Metryka element; the id names the archive file the
		/// worker creates.
		/// </summary>
		private string m_IdentyfikatorDokumentu;
		private string m_SkrotDokumentu;
		/// <summary>
		/// Path of the last file the worker extracted, returned by CzyDanePobrane.
		/// </summary>
		private string m_LokalizacjaPliku;
		/// <summary>
		/// Id of the package being fetched, read by DajPostep while the worker runs.
		/// </summary>
		private string m_IdPaczki;

		/// <summary>
		/// Caller identity that RozpocznijPobieranie saves for the worker's package requests.
		/// </summary>
		private string m_NazwaProducenta;
		private string m_NazwaOprogramowania;
		private string m_WersjaOprogramowania;

		/// <summary>
		/// Overall percent from 0 to 100, written by the worker and read by DajPostep without
		/// locking.
		/// </summary>
		private int m_Postep;
		/// <summary>
		/// Last code returned by the package service; int.MaxValue after UstawParametryPolaczenia,
		/// before any package has been requested.
		/// </summary>
		private int m_RetPaczka;

		/// <summary>
		/// Signed declaration bytes. The signing methods and DajMetrykeDanych set them, and every
		/// package request sends them.
		/// </summary>
		private byte[] m_Oswiadczenie;

		/// <summary>
		/// Packages to fetch in document order, built by GenerujListePaczek.
		/// </summary>
		private List<ElementMetrykaDanych> m_ListaMetrykaDanych;

		/// <summary>
		/// Created from the configuration file by UstawParametryPolaczenia; each method that signs,
		/// verifies or hashes checks it for null before doing so.
		/// </summary>
		private UZAL m_Uzal;
		/// <summary>
		/// Holds only the configured entries for USZCZELKA; every signing and verification setting
		/// is read from the first entry.
		/// </summary>
		private List<AlgorytmProgramu> m_Algorytmy;
		/// <summary>
		/// Digest algorithm for session ids and package checks; UstawParametryPolaczenia sets it to
		/// SHA256.
		/// </summary>
		private AlgorytmSkrotu m_Skrot;

		/// <summary>
		/// Default proxy as it was before GenerujKlientaWEB first installed its own, so turning the
		/// proxy off can restore it; m_bOldSet stops a later build from saving this class's own
		/// proxy over it.
		/// </summary>
		private System.Net.IWebProxy m_Old;
		private bool m_bOldSet;
		/// <summary>
		/// Static, so shared by all instances: m_CertSub is the subject the certificate callback
		/// last saw and Ping logs it, while m_Host holds the host of the node picked in
		/// UstawParametryPolaczenia.
		/// </summary>
		private static string m_CertSub = "";
		private static string m_Host = "";
		private static Random m_Los; //losowanie węzła w LosujAdres; null - nowy Random z zegara (podstawiany w testach)

		/// <summary>
		/// UstawParametryPolaczenia installs this process-wide, so it decides for every
		/// ServicePointManager-based HTTPS connection in the process. It records the subject,
		/// builds a message and, for any policy error, asks the user in a Yes/No box: No rejects
		/// the certificate, while Yes or no error at all accepts it. The branches compare the whole
		/// flag value, so a mix such as a name mismatch plus chain errors falls into the generic
		/// branch and lists no chain details.
		/// </summary>
		public static bool TrustAllCertificateCallback(object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors errors)
		{
			string msg = "Wystąpił problem z certyfikatem zabezpieczeń.";

			m_CertSub = cert.Subject;
			// Subject and issuer are shown only when a certificate was actually presented.
			if (errors != SslPolicyErrors.RemoteCertificateNotAvailable)
			{
				msg += "\n";
				msg += ("\nPodmiot certyfikatu:\n\t" + cert.Subject);
				msg += ("\nWystawca:\n\t" + cert.Issuer);
			}
			msg += "\n\nStatus weryfikacji:";
			bool bPokaz = false;
			if (errors == SslPolicyErrors.RemoteCertificateNotAvailable)
			{
				msg += "\n - Brak certyfikatu SSL.";
				bPokaz = true;
			}
			else if (errors == SslPolicyErrors.RemoteCertificateChainErrors)
			{
				// Only chain statuses that have text are listed; without any, the message ends at
				// the status heading.
				foreach (X509ChainStatus status in chain.ChainStatus)
				{
					if (status.StatusInformation.Length > 0)
					{
						msg += "\n - ";
						msg += status.StatusInformation;
					}
				}
				bPokaz = true;
			}
			else if (errors != SslPolicyErrors.None)
			{
				bPokaz = true;
			}
			if (bPokaz)
			{
				// The dialog blocks this callback, and with it the pending connection, until the
				// user answers.
				if (System.Windows.Forms.MessageBox.Show((msg + "\n\nCzy chcesz mimo to kontynuować ?"), "Płatnik", System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.No)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Call before SetUbezpieczeni with the final count; a new call discards earlier entries. A
		/// size of 0 or less leaves the array null, so SetUbezpieczeni does nothing and the service
		/// calls send no insured list.
		/// </summary>
		public void InitUbezpieczeni(int Rozmiar)
		{
			eLog.kLog.WriteStart(eLog.kLog.kTyp.DEBUG, "InitUbezpieczeni");

			if (Rozmiar > 0)
			{
				this.m_WektorUbezpieczonych = new Ubezpieczeni[Rozmiar];
				for (int pos = 0; pos < Rozmiar; pos++)
				{
					// A new struct value has every string field null until SetUbezpieczeni fills
					// it.
					this.m_WektorUbezpieczonych[pos] = new Ubezpieczeni();
				}
			}
			else
			{
				this.m_WektorUbezpieczonych = null;
			}
			eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.DEBUG, "InitUbezpieczeni", "Rozmiar listy", Convert.ToString(Rozmiar));

			eLog.kLog.WriteStop(eLog.kLog.kTyp.DEBUG, "InitUbezpieczeni");
		}

		/// <summary>
		/// Same pattern as InitUbezpieczeni, but slots start as empty strings rather than null, so
		/// DajStatusDokumentow sends "" for slots never set.
		/// </summary>
		public void InitIdentyfikatory(int Rozmiar)
		{
			eLog.kLog.WriteStart(eLog.kLog.kTyp.DEBUG, "InitIdentyfikatory");

			if (Rozmiar > 0)
			{
				this.m_Identyfikatory = new string[Rozmiar];
				for (int pos = 0; pos < Rozmiar; pos++)
				{
					this.m_Identyfikatory[pos] = "";
				}
			}
			else
			{
				this.m_Identyfikatory = null;
			}
			eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.DEBUG, "InitIdentyfikatory", "Rozmiar listy", Convert.ToString(Rozmiar));

			eLog.kLog.WriteStop(eLog.kLog.kTyp.DEBUG, "InitIdentyfikatory");
		}

		/// <summary>
		/// Sizes the collection that WeryfikacjaKolekcjiPESEL sends; that method needs this to have
		/// run with a positive size.
		/// </summary>
		public void InitPESEL(int Rozmiar)
		{
			eLog.kLog.WriteStart(eLog.kLog.kTyp.DEBUG, "InitPESEL");

			if (Rozmiar > 0)
			{
				this.m_KolekcjaPesel = new KolPESEL[Rozmiar];
				for (int pos = 0; pos < Rozmiar; pos++)
				{
					this.m_KolekcjaPesel[pos] = new KolPESEL();
				}
			}
			else
			{
				this.m_KolekcjaPesel = null;
			}
			eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.DEBUG, "InitPESEL", "Rozmiar listy", Convert.ToString(Rozmiar));

			eLog.kLog.WriteStop(eLog.kLog.kTyp.DEBUG, "InitPESEL");
		}

		/// <summary>
		/// Index must lie within the size given to InitIdentyfikatory; an index out of range throws
		/// to the caller, as there is no catch here. With no array the call does nothing.
		/// </summary>
		public void SetIdentyfikatory(int Index, string Ident)
		{
			eLog.kLog.WriteStart(eLog.kLog.kTyp.DEBUG, "SetIdentyfikatory");

			if (this.m_Identyfikatory != null)
			{
				this.m_Identyfikatory[Index] = Ident;
				eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.DEBUG, "SetIdentyfikatory", ("m_Identyfikatory[" + Convert.ToString(Index) + "]"), Ident);
			}

			eLog.kLog.WriteStop(eLog.kLog.kTyp.DEBUG, "SetIdentyfikatory");
		}

		/// <summary>
		/// Writes directly into the array slot. RODZDOK and DATAURODZ are stored but are neither
		/// sent nor hashed by the calls below. An index out of range throws to the caller.
		/// </summary>
		public void SetUbezpieczeni(int Index, string Identyfikator, string ZnacznikCzasu, string PESEL, string NIP, string RODZDOK, string SERIANRDOK, string NAZWISKO, string IMIEPIERWSZE, string DATAURODZ)
		{
			eLog.kLog.WriteStart(eLog.kLog.kTyp.DEBUG, "SetUbezpieczeni");

			if (this.m_WektorUbezpieczonych != null)
			{
				this.m_WektorUbezpieczonych[Index].Identyfikator = Identyfikator;
				this.m_WektorUbezpieczonych[Index].ZnacznikCzasu = ZnacznikCzasu;
				this.m_WektorUbezpieczonych[Index].PESEL = PESEL;
				this.m_WektorUbezpieczonych[Index].NIP = NIP;
				this.m_WektorUbezpieczonych[Index].RODZDOK = RODZDOK;
				this.m_WektorUbezpieczonych[Index].SERIANRDOK = SERIANRDOK;
				this.m_WektorUbezpieczonych[Index].NAZWISKO = NAZWISKO;
				this.m_WektorUbezpieczonych[Index].IMIEPIERWSZE = IMIEPIERWSZE;
				this.m_WektorUbezpieczonych[Index].DATAURODZ = DATAURODZ;
			}
			eLog.kLog.WriteStop(eLog.kLog.kTyp.DEBUG, "SetUbezpieczeni");
		}

		/// <summary>
		/// Fills one entry of the collection for WeryfikacjaKolekcjiPESEL; does nothing when
		/// InitPESEL created no array.
		/// </summary>
		public void SetPESEL(int Index, string PESEL, string Nazwisko, string Imie)
		{
			eLog.kLog.WriteStart(eLog.kLog.kTyp.DEBUG, "SetPESEL");

			if (this.m_KolekcjaPesel != null)
			{
				this.m_KolekcjaPesel[Index].PESEL = PESEL;
				this.m_KolekcjaPesel[Index].Nazwisko = Nazwisko;
				this.m_KolekcjaPesel[Index].Imie = Imie;
			}
			eLog.kLog.WriteStop(eLog.kLog.kTyp.DEBUG, "SetPESEL");
		}

		/// <summary>
		/// Sizes the Komplety array; a size of 0 or less sets it to null, so the service calls send
		/// no Komplety list.
		/// </summary>
		public void InitKomplety(int Rozmiar)
		{
			eLog.kLog.WriteStart(eLog.kLog.kTyp.DEBUG, "InitKomplety");

			if (Rozmiar > 0)
			{
				this.m_WektorKompletow = new Komplety[Rozmiar];
				for (int pos = 0; pos < Rozmiar; pos++)
				{
					this.m_WektorKompletow[pos] = new Komplety();
				}
			}
			else
			{
				this.m_WektorKompletow = null;
			}
			eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.DEBUG, "InitKomplety", "Rozmiar listy", Convert.ToString(Rozmiar));

			eLog.kLog.WriteStop(eLog.kLog.kTyp.DEBUG, "InitKomplety");
		}

		/// <summary>
		/// The values are logged even when the array is null and nothing was stored.
		/// </summary>
		public void SetKomplety(int Index, string PrzedzialId, string Okres, string ZnacznikCzasu)
		{
			eLog.kLog.WriteStart(eLog.kLog.kTyp.DEBUG, "SetKomplety");

			if (this.m_WektorKompletow != null)
			{
				this.m_WektorKompletow[Index].PrzedzialId = PrzedzialId;
				this.m_WektorKompletow[Index].Okres = Okres;
				this.m_WektorKompletow[Index].ZnacznikCzasu = ZnacznikCzasu;
			}

			eLog.kLog.WriteInfoParN(eLog.kLog.kTyp.DEBUG, "SetKomplety", "PrzedzialId", PrzedzialId);
			eLog.kLog.WriteInfoParN(eLog.kLog.kTyp.DEBUG, "SetKomplety", "Okres", Okres);
			eLog.kLog.WriteInfoParN(eLog.kLog.kTyp.DEBUG, "SetKomplety", "ZnacznikCzasu", ZnacznikCzasu);

			eLog.kLog.WriteStop(eLog.kLog.kTyp.DEBUG, "SetKomplety");
		}

		/// <summary>
		/// Must precede every other call. It sets the certificate callback and TLS versions
		/// process-wide, picks the first node, resets the session and download state, and loads
		/// m_Uzal with its algorithm list. It returns false with m_KomunikatBladu set when the node
		/// list yields no usable address. It returns false with an empty message when the
		/// configuration cannot be loaded; the node and session fields are already set then, but
		/// m_Uzal can stay null, and the methods that sign or verify refuse to run.
		/// </summary>
		public bool UstawParametryPolaczenia(string Adresy, int Timeout, bool UseProxy, string SerwerProxyHttp, ushort sHttpProxyPort, string SerwerProxyHttpUzytkownik, string SerwerProxyHttpHaslo, string LokalizacjaKonfiguracjaXML)
		{
			eLog.kLog.WriteStart(eLog.kLog.kTyp.DEBUG, "UstawParametryPolaczenia");

			eLog.kLog.WritePar(eLog.kLog.kTyp.DEBUG, "UstawParametryPolaczenia", "Adresy", Adresy);
			eLog.kLog.WritePar(eLog.kLog.kTyp.DEBUG, "UstawParametryPolaczenia", "m_Timeout", Convert.ToString(Timeout));
			eLog.kLog.WritePar(eLog.kLog.kTyp.DEBUG, "UstawParametryPolaczenia", "m_bUseProxy", Convert.ToString(UseProxy));
			eLog.kLog.WritePar(eLog.kLog.kTyp.DEBUG, "UstawParametryPolaczenia", "m_SerwerProxyHttp", SerwerProxyHttp);
			eLog.kLog.WritePar(eLog.kLog.kTyp.DEBUG, "UstawParametryPolaczenia", "m_sHttpProxyPort", Convert.ToString(sHttpProxyPort));
			eLog.kLog.WritePar(eLog.kLog.kTyp.DEBUG, "UstawParametryPolaczenia", "m_SerwerProxyHttpUzytkownik", SerwerProxyHttpUzytkownik);

			try
			{
				// Process-wide effects: all such HTTPS requests now go through the callback and
				// may use TLS 1.0 to 1.2, and request bodies are sent without first waiting for a
				// 100 reply.
				System.Net.ServicePointManager.ServerCertificateValidationCallback = TrustAllCertificateCallback;
				System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
				System.Net.ServicePointManager.Expect100Continue = false;

				// Drops everything up to and including "PUBWEB;" (7 characters). Example:
				// "PUBWEB;hostA;60;hostB;40" becomes "hostA;60;hostB;40". A list without the
				// marker is kept as given.
				int ipos = Adresy.IndexOf("PUBWEB;");
				if (ipos >= 0)
				{
					int n = Adresy.Length;
					this.m_Adresy = Adresy.Substring(ipos + 7, (n - ipos) - 7);
				}
				else
				{
					this.m_Adresy = Adresy;
				}
				// A null Pomin excludes no node on this first draw.
				this.m_AdresUslugi = this.LosujAdres(this.m_Adresy, null);
				// Seconds to milliseconds: 30 becomes 30000.
				this.m_Timeout = Timeout * 0x3e8;
				this.m_bUseProxy = UseProxy;
				this.m_SerwerProxyHttp = SerwerProxyHttp;
				this.m_sHttpProxyPort = sHttpProxyPort;
				this.m_SerwerProxyHttpUzytkownik = SerwerProxyHttpUzytkownik;
				this.m_SerwerProxyHttpHaslo = SerwerProxyHttpHaslo;
				this.m_LokalizacjaKonfiguracjaXML = LokalizacjaKonfiguracjaXML;
				this.m_KomunikatBladu = "";

				this.m_LokalizacjaPaczekDanych = "";

				this.m_bPobieranie = false;
				this.m_bComplete = false;
				this.m_bAbort = false;
				this.m_OstURL = "";
				this.m_IdentyfikatorDokumentu = "";
				this.m_SkrotDokumentu = "";
				this.m_IdPaczki = "";

				this.m_Oswiadczenie = null;
				this.m_Postep = 0;
				this.m_RetPaczka = 0x7fffffff;
				this.m_Skrot = AlgorytmSkrotu.SHA256;

				// Random id until SprawdzAktualnoscDanych replaces it with a digest; the "N"
				// format gives 32 hex digits with no dashes.
				Guid sessId = Guid.NewGuid();
				this.m_IdentyfikatorSesji = sessId.ToString("N");

				// Throws when LosujAdres returned null or text that is not an absolute URI; the
				// outer catch then returns false.
				Uri url = new Uri(this.m_AdresUslugi);
				m_Host = url.Host;
				eLog.kLog.WriteInfoParN(eLog.kLog.kTyp.DEBUG, "UstawParametryPolaczenia", "m_AdresUslugi", this.m_AdresUslugi);

				eLog.kLog.WriteStop(eLog.kLog.kTyp.DEBUG, "UstawParametryPolaczenia");
				try
				{
					// Configuration errors are handled in this inner catch and return false
					// without touching m_KomunikatBladu.
					m_Uzal = new UZAL(this.m_LokalizacjaKonfiguracjaXML);
					if (m_Uzal != null)
					{
						m_Algorytmy = new List<AlgorytmProgramu>();
						// Keeps the USZCZELKA entries, matched without regard to case, in
						// configuration order; later code reads only m_Algorytmy[0].
						if (m_Uzal.ListaParametrowLokalnych != null && m_Uzal.ListaParametrowLokalnych.ListaAlgorytmowProgramu != null)
						{
							foreach (AlgorytmProgramu algo in m_Uzal.ListaParametrowLokalnych.ListaAlgorytmowProgramu)
							{
								if (algo.NazwaSystemu.ToUpper() == "USZCZELKA")
								{
									m_Algorytmy.Add(algo);
								}
							}
						}
						// If no such entry exists, a default is added: XadES_Enveloped with RSA
						// and SHA256 for signing, XadES_Enveloping with RSA and SHA256 for
						// verification, neither external.
						if (m_Algorytmy.Count == 0)
						{
							//ustawienia domyślne:									
							AlgorytmProgramu domyslne = new AlgorytmProgramu();
							domyslne.NazwaSystemu = "USZCZELKA";
							domyslne.FormatPodpis = FormatPodpisu.XadES_Enveloped;
							domyslne.ZewnetrzyPodpis = false;
							domyslne.AlgorytmKryptograficznyPodpis = AlgorytmKryptograficzny.RSA;
							domyslne.AlgorytmSkrotuPodpis = AlgorytmSkrotu.SHA256;
							domyslne.FormatWeryfikacja = FormatPodpisu.XadES_Enveloping;
							domyslne.ZewnetrzyWeryfikacja = false;
							domyslne.AlgorytmKryptograficznyWeryfikacja = AlgorytmKryptograficzny.RSA;
							domyslne.AlgorytmSkrotuWeryfikacja = AlgorytmSkrotu.SHA256;
							m_Algorytmy.Add(domyslne);
						}
					}
				}
				catch (System.Exception e)
				{
					eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "UstawParametryPolaczenia", ("Nie można wczytać pliku konfiguracji. Wyjątek: " + e.Message));
					eLog.kLog.WriteStop(eLog.kLog.kTyp.DEBUG, "UstawParametryPolaczenia");
					return false;
				}

				return true;
			}
			catch (System.Exception ex)
			{
				this.m_KomunikatBladu = "Nie udało się wykonać operacji inicjacji parametrów połączenia. Wyjątek: " + ex.Message;
				eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "UstawParametryPolaczenia", "Wyjątek: " + this.m_KomunikatBladu);
				return false;
			}
		}

		/// <summary>
		/// Picks one node at random, with a chance proportional to its weight, from a
		/// host;weight;host;weight list, and returns https, the host, a slash and AdresUslugi.
		/// Pomin is the address to avoid: any host found inside it, ignoring case, gets weight 0. A
		/// list without ';' is returned unchanged, or null if it equals Pomin. The result is null
		/// when no host has a positive weight. Parts are read in pairs, so an odd count throws;
		/// every exception is rethrown as a new Exception that carries the input text.
		/// </summary>
		public string LosujAdres(string Adresy, string Pomin)
		{
			try
			{
				eLog.kLog.WriteStart(eLog.kLog.kTyp.DEBUG, "LosujAdres");
				// Only a list with separators is weighted and prefixed; a single plain address is
				// passed through as it is.
				if (Adresy.Length > 0 && Adresy.Contains(";"))
				{
					eLog.kLog.WriteInfo(eLog.kLog.kTyp.DEBUG, "LosujAdres", "Rozpoczęcie losowania");
					String listaAdresow = Adresy;
					eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.DEBUG, "LosujAdres", "Adresy", Adresy);
					// Removing the schemes lets the bare host be compared with Pomin and given
					// https below.
					if (listaAdresow.Contains(HttpPrefix))
					{
						listaAdresow = listaAdresow.Replace(HttpPrefix, "");
					}
					if (listaAdresow.Contains(HttpPrefixs))
					{
						listaAdresow = listaAdresow.Replace(HttpPrefixs, "");
					}
					Dictionary<String, int> urlDictionary = new Dictionary<string, int>();
					String result = null;
					String url = null;

					// Parts alternate host and weight. Example: "hostA;60;hostB;40" splits into
					// four parts, read as hostA with 60 and hostB with 40.
					String[] tabSkŁadowe = listaAdresow.Split(';');

					int n = tabSkŁadowe.GetLength(0);
					if (n > 0)
					{
						eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.DEBUG, "LosujAdres", "Liczba adresów wyodrębniona", Convert.ToString(n / 2));
						//rozdzielenie adresów na kolekcję: adres:waga						
						for (int i = 0; i < n; i += 2)
						{
							eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.DEBUG, "LosujAdres", "Element 1", (tabSkŁadowe[i]));
							eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.DEBUG, "LosujAdres", "Element 2", (tabSkŁadowe[(i + 1)]));

							int intTemp = 0;
							try
							{
								// A weight that is not a number throws here and only this pair is
								// skipped. A host listed twice makes Dictionary.Add throw, so the
								// later copy is skipped the same way and the first weight stays.
								intTemp = Convert.ToInt32(tabSkŁadowe[i + 1]);

								// Pomin is usually the full previous URL, so a containment test is
								// enough to recognise its host.
								if (Pomin != null && Pomin.ToLower().Contains(tabSkŁadowe[i].ToLower()))
								{
									intTemp = 0;
								}

								// Weights of 0 or below, other than -1, leave the host out.
								if (intTemp > 0)
								{
									urlDictionary.Add(tabSkŁadowe[i], intTemp);
								}
								else if (intTemp == -1)
								{
									//przypisanie całej wagi jednemu z adresów
									urlDictionary.Clear();
									// Example: "hostA;60;hostB;-1;hostC;40" always yields hostB,
									// because hostA is cleared and hostC is never read. If Pomin
									// contains hostB, its weight is zeroed first and the draw goes
									// on without it.
									urlDictionary.Add(tabSkŁadowe[i], 100);
									break;
								}
							}
							catch
							{
								eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "LosujAdres", ("Błąd konwersji liczby całkowitej dla Elementu 2."));
							}
						}
						int iSuma = 0;
						foreach (int iv in urlDictionary.Values)
						{
							iSuma += iv;
						}
						eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.DEBUG, "LosujAdres", ("Suma wag"), (Convert.ToString(iSuma)));
						Random rnd = m_Los ?? new Random((int)DateTime.Now.Ticks);
						// Next(iSuma) returns 0 to iSuma−1. With iSuma 0 it returns 0, the loop
						// below finds nothing and the result is null.
						int randNumber = rnd.Next(iSuma);

						int iTemp = 0;
						eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.DEBUG, "LosujAdres", ("Wartość losowa"), (Convert.ToString(randNumber)));
						//losowanie adresu na podstawie wagi adresu
						foreach (String val in urlDictionary.Keys)
						{
							// Running total. With hostA 60, hostB 40 and a draw of 75: after hostA
							// the total is 60 and 75−60 is not below 0; after hostB it is 100 and
							// 75−100 is, so hostB is chosen. Draws from 0 to 59 pick hostA.
							iTemp += urlDictionary[val];
							if ((randNumber - iTemp) < 0)
							{
								url = val;
								break;
							}
						}
					}
					if (url != null)
					{
						// Every chosen host gets https, then a trailing slash if missing, then the
						// service path.
						if (!url.StartsWith(HttpPrefixs))
						{
							url = HttpPrefixs + url;
						}
						if (!url.EndsWith("/"))
						{
							url = url + "/";
						}
						result = url + AdresUslugi;
					}
					eLog.kLog.WriteInfo(eLog.kLog.kTyp.DEBUG, "LosujAdres", "Wylosowany adres: " + result);
					eLog.kLog.WriteStop(eLog.kLog.kTyp.DEBUG, "LosujAdres");
					return result;
				}
				eLog.kLog.WriteStop(eLog.kLog.kTyp.DEBUG, "LosujAdres");
				// A plain address equal to Pomin yields null, which callers take as no node left
				// to switch to.
				if (Adresy != Pomin)
				{
					return Adresy;
				}

				return null;
			}
			catch (System.Exception ex)
			{
				// The wrapped message holds the whole address list, which helps find a malformed
				// entry.
				throw new Exception("Błąd losowania adresów. Przekazany parametr adresu: " + Adresy + " jest niepoprawny. Wyjątek: " + ex.Message);
			}
		}

		/// <summary>
		/// Calls the service's SprawdzAktualnoscDanych with the caller's data and the Init/Set
		/// arrays, and returns the server's code unchanged, or -1 on any local failure with
		/// m_KomunikatBladu set. It recomputes the session id from these inputs first, so later
		/// calls in the session carry that digest. RodzajDokumentu only goes into the digest and is
		/// not sent.
		/// </summary>
		public int SprawdzAktualnoscDanych(string NazwaProducenta, string NazwaOprogramowania, string WersjaOprogramowania, string NIP, string REGON, string PESEL, string NazwaSkrocona, string Nazwisko, string Imie, int RodzajDokumentu, string SeriaiNumerDowodu, string IdentyfikatorWewZUS, string ZnacznikCzasu, short ZakresWektora)
		{
			eLog.kLog.WriteStart(eLog.kLog.kTyp.DEBUG, "SprawdzAktualnoscDanych");
			eLog.kLog.WriteInfoParN(eLog.kLog.kTyp.DEBUG, "SprawdzAktualnoscDanych", "IdentyfikatorWewZUS", IdentyfikatorWewZUS);
			eLog.kLog.WriteInfoParN(eLog.kLog.kTyp.DEBUG, "SprawdzAktualnoscDanych", "ZakresWektora", Convert.ToString(ZakresWektora));
			try
			{
				PUBWEB_Ref.PUBWEBClient pubclient = this.GenerujKlientaWEB();
				if (pubclient == null)
				{
					this.m_KomunikatBladu = "Nie można utworzyć obiektu klienta Web.";
					eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "SprawdzAktualnoscDanych", this.m_KomunikatBladu);
					eLog.kLog.WriteStop(eLog.kLog.kTyp.DEBUG, "SprawdzAktualnoscDanych");
					return -1;
				}
				else
				{				
					// With no m_Uzal this stores null; DajFormularzDostepu then makes a new id,
					// since it does so only when the id is null.
					this.m_IdentyfikatorSesji = this.GenerujIDSesji(NazwaProducenta, NazwaOprogramowania, WersjaOprogramowania, NIP, REGON, PESEL, NazwaSkrocona, Nazwisko, Imie, RodzajDokumentu, SeriaiNumerDowodu, IdentyfikatorWewZUS, ZnacznikCzasu, ZakresWektora);

					PUBWEB_Ref.Ubezpieczeni[] WektorUbezpieczonych = null;
					try
					{
						// Copied field by field into the service's type: IMIEPIERWSZE goes to
						// IMPIERWSZE and NAZWISKO to Nazwisko, while RODZDOK and DATAURODZ are not
						// carried over.
						if (this.m_WektorUbezpieczonych != null)
						{
							int n = this.m_WektorUbezpieczonych.GetLength(0);
							if (n > 0)
							{
								WektorUbezpieczonych = new PUBWEB_Ref.Ubezpieczeni[n];
								for (int i = 0; i < n; i++)
								{
									WektorUbezpieczonych[i] = new PUBWEB_Ref.Ubezpieczeni();
									WektorUbezpieczonych[i].Identyfikator = this.m_WektorUbezpieczonych[i].Identyfikator;
									WektorUbezpieczonych[i].ZnacznikCzasu = this.m_WektorUbezpieczonych[i].ZnacznikCzasu;
									WektorUbezpieczonych[i].IMPIERWSZE = this.m_WektorUbezpieczonych[i].IMIEPIERWSZE;
									WektorUbezpieczonych[i].Nazwisko = this.m_WektorUbezpieczonych[i].NAZWISKO;
									WektorUbezpieczonych[i].NIP = this.m_WektorUbezpieczonych[i].NIP;
									WektorUbezpieczonych[i].PESEL = this.m_WektorUbezpieczonych[i].PESEL;
									WektorUbezpieczonych[i].SeriaiNumerDokumentu = this.m_WektorUbezpieczonych[i].SERIANRDOK;
								}
							}
							else
							{
								WektorUbezpieczonych = null;
							}
						}
					}
					catch (System.Exception e)
					{
						this.m_KomunikatBladu = "Błąd rzutowania dla struktury wektora ubezpieczonych. Wyjątek wewn.: " + e.Message;
						eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "SprawdzAktualnoscDanych", "Wyjątek: " + this.m_KomunikatBladu);
						return -1;
					}
					PUBWEB_Ref.Komplety[] WektorKompletow = null;
					try
					{
						if (this.m_WektorKompletow != null)
						{
							int n = this.m_WektorKompletow.GetLength(0);
							if (n > 0)
							{
								WektorKompletow = new PUBWEB_Ref.Komplety[n];
								for (int i = 0; i < n; i++)
								{
									WektorKompletow[i] = new PUBWEB_Ref.Komplety();
									WektorKompletow[i].Okres = this.m_WektorKompletow[i].Okres;
									WektorKompletow[i].PrzedzialId = this.m_WektorKompletow[i].PrzedzialId;
									WektorKompletow[i].ZnacznikCzasu = this.m_WektorKompletow[i].ZnacznikCzasu;
								}
							}
							else
							{
								WektorKompletow = null;
							}
						}
					}
					catch (System.Exception e)
					{
						this.m_KomunikatBladu = "Błąd rzutowania dla struktury wektora kompletów. Wyjątek wewn.: " + e.Message;
						eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "SprawdzAktualnoscDanych", "Wyjątek: " + this.m_KomunikatBladu);
						return -1;
					}

					// One failover only: after a failed echo, draw another node that excludes the
					// current address, build a new client and ping again. A second failure returns
					// -1 with Ping's message. The new address stays in m_AdresUslugi for later
					// calls.
					if (!this.Ping(ref pubclient))
					{
						eLog.kLog.WriteInfo(eLog.kLog.kTyp.DEBUG, "SprawdzAktualnoscDanych", "Wystąpił problem z połączeniem z węzłem (następuje próba przełączenia na inny).");
						this.m_AdresUslugi = LosujAdres(this.m_Adresy, m_AdresUslugi);
						if (String.IsNullOrEmpty(this.m_AdresUslugi))
						{
							eLog.kLog.WriteInfo(eLog.kLog.kTyp.DEBUG, "SprawdzAktualnoscDanych", "Przełączenie na inny węzeł nie jest możliwe. Brak węzłów na liście.");
							this.m_KomunikatBladu = "Żaden z aktywnych węzłów nie odpowiada. Sprawdź ustawienia sieciowe lub spróbuj później.";
							return -1;
						}
						else
						{
							if (this.m_AdresUslugi.Length > 0)
							{
								pubclient = this.GenerujKlientaWEB();
							}
							if (pubclient == null)
							{
								this.m_KomunikatBladu = "Nie można utworzyć obiektu klienta Web.";
								eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "SprawdzAktualnoscDanych", this.m_KomunikatBladu);
								eLog.kLog.WriteStop(eLog.kLog.kTyp.DEBUG, "SprawdzAktualnoscDanych");
								return -1;
							}
							if (!this.Ping(ref pubclient))
							{
								return -1;
							}
							else
							{
								eLog.kLog.WriteInfo(eLog.kLog.kTyp.DEBUG, "SprawdzAktualnoscDanych", "Nastąpiło poprawne przełączenie na drugi węzeł.");
								eLog.kLog.WritePar(eLog.kLog.kTyp.DEBUG, "SprawdzAktualnoscDanych", "Adres usługi", this.m_AdresUslugi);
							}
						}
					}

					int ret = -1;


					try
					{
						// The code is returned as is; this method does not interpret server
						// statuses.
						ret = pubclient.SprawdzAktualnoscDanych(NazwaProducenta, NazwaOprogramowania, WersjaOprogramowania, this.m_IdentyfikatorSesji, NIP, REGON, PESEL, NazwaSkrocona, Nazwisko, Imie, SeriaiNumerDowodu, IdentyfikatorWewZUS, ZnacznikCzasu, ZakresWektora, WektorUbezpieczonych, WektorKompletow);
						eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.DEBUG, "SprawdzAktualnoscDanych", "Ret", Convert.ToString(ret));
					}
					catch (Exception e)
					{
						// SOAP faults and transport errors both end here as -1.
						this.m_KomunikatBladu = "Błąd wywołania funkcji SprawdzAktualnoscDanych. Serwer zwrócił błąd: " + e.Message;
						eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "SprawdzAktualnoscDanych", "Wyjątek: " + this.m_KomunikatBladu);
						eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.DEBUG, "SprawdzAktualnoscDanych", "Ret", Convert.ToString(ret));
						return -1;
					}

					eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.DEBUG, "SprawdzAktualnoscDanych", "Ret", Convert.ToString(ret));
					eLog.kLog.WriteStop(eLog.kLog.kTyp.DEBUG, "SprawdzAktualnoscDanych");
					return ret;
				}
			}
			catch (System.Exception ex)
			{
				this.m_KomunikatBladu = ex.Message;
				eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "SprawdzAktualnoscDanych", "Wyjątek: " + this.m_KomunikatBladu);
				return -1;
			}
		}

		/// <summary>
		/// Builds a new client on m_AdresUslugi: MTOM encoding over SOAP 1.2 with WS-Addressing
		/// August 2004 and UTF-8, HTTPS transport without keep-alive, and all size and reader
		/// quotas raised to int.MaxValue so that large forms and packages are accepted. It also
		/// sets the process-wide default proxy, which the transport uses through
		/// UseDefaultWebProxy. Exceptions from building the address or the client go to the
		/// caller's catch.
		/// </summary>
		private PUBWEB_Ref.PUBWEBClient GenerujKlientaWEB()
		{
			eLog.kLog.WriteStart(eLog.kLog.kTyp.DEBUG, "GenerujKlientaWEB");
			var adresUslugi = new EndpointAddress(this.m_AdresUslugi);
			var customBinding = new CustomBinding();
			var security = new HttpsTransportBindingElement();
			MtomMessageEncodingBindingElement messageElement = new MtomMessageEncodingBindingElement(MessageVersion.Soap12WSAddressingAugust2004, System.Text.Encoding.UTF8);
			messageElement.MaxBufferSize = int.MaxValue;
			messageElement.MaxReadPoolSize = int.MaxValue;
			messageElement.MaxWritePoolSize = int.MaxValue;
			messageElement.ReaderQuotas.MaxArrayLength = int.MaxValue;
			messageElement.ReaderQuotas.MaxStringContentLength = int.MaxValue;
			messageElement.ReaderQuotas.MaxBytesPerRead = int.MaxValue;
			messageElement.ReaderQuotas.MaxDepth = int.MaxValue;
			messageElement.ReaderQuotas.MaxNameTableCharCount = int.MaxValue;
			security.MaxReceivedMessageSize = 2147483647;
			security.MaxBufferPoolSize = 2147483647;
			security.MaxBufferSize = int.MaxValue;
			security.KeepAliveEnabled = false;
			security.UseDefaultWebProxy = true;
			// The encoder is added before the transport because a custom binding needs the
			// transport element last.
			customBinding.Elements.Add(messageElement);
			customBinding.Elements.Add(security);
			TimeSpan timeout = TimeSpan.FromMilliseconds((double)this.m_Timeout);
			customBinding.OpenTimeout = timeout;
			customBinding.CloseTimeout = timeout;
			customBinding.SendTimeout = timeout;
			customBinding.ReceiveTimeout = timeout;

			if (this.m_bUseProxy)
			{
				eLog.kLog.WriteInfo(eLog.kLog.kTyp.DEBUG, "GenerujKlientaWEB", "Użycie serwera proxy.");
				string pref = "";
				if (!this.m_SerwerProxyHttp.StartsWith(HttpPrefix) && !this.m_SerwerProxyHttp.StartsWith(HttpPrefixs))
				{
					pref = HttpPrefix;
				}

				// BypassOnLocal false with an empty bypass list sends every request, local ones
				// included, through the proxy.
				WebProxy wp = new WebProxy(new Uri(String.Format("{0}{1}:{2}", pref, this.m_SerwerProxyHttp, Convert.ToString(this.m_sHttpProxyPort))), false, new string[0]);

				// Named credentials when a user name is set; otherwise the credentials of the
				// current Windows security context.
				if (!String.IsNullOrEmpty(this.m_SerwerProxyHttpUzytkownik))
				{
					eLog.kLog.WriteInfo(eLog.kLog.kTyp.DEBUG, "GenerujKlientaWEB", "Autoryzacja proxy włączona.");
					eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.DEBUG, "GenerujKlientaWEB", "Użytkownik", this.m_SerwerProxyHttpUzytkownik);
					System.Net.NetworkCredential nc = new NetworkCredential();
					nc.UserName = this.m_SerwerProxyHttpUzytkownik;
					nc.Password = this.m_SerwerProxyHttpHaslo;
					wp.Credentials = nc;
				}
				else
				{
					wp.UseDefaultCredentials = true;
				}
				// The earlier default is saved only once, so repeated builds with the proxy on do
				// not overwrite it with this class's own proxy.
				if (!m_bOldSet)
				{
					m_Old = System.Net.WebRequest.DefaultWebProxy;
					m_bOldSet = true;
				}
				// WebRequest.DefaultWebProxy is global, so this changes the proxy for the whole
				// process, not just this client.
				System.Net.WebRequest.DefaultWebProxy = wp;
			}
			else
			{
				// With the proxy off, the saved default is restored; if nothing was saved, m_Old
				// is still null and null is assigned.
				System.Net.WebRequest.DefaultWebProxy = m_Old;
				m_bOldSet = false;
			}
			PUBWEB_Ref.PUBWEBClient pubclient = new PUBWEB_Ref.PUBWEBClient(customBinding, adresUslugi);
			if (pubclient == null)
			{
				this.m_KomunikatBladu = "Nie można utworzyć obiektu klienta Web.";
				eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "GenerujKlientaWEB", this.m_KomunikatBladu);
			}
			else
			{
				bool bZmieniono = false;
				// Raises each operation's serializer item limit to int.MaxValue so large replies
				// deserialize; a log line is written only when some limit was lower.
				if (pubclient.Endpoint.Contract != null)
				{
					foreach (System.ServiceModel.Description.OperationDescription op in pubclient.Endpoint.Contract.Operations)
					{
						System.ServiceModel.Description.DataContractSerializerOperationBehavior dataContractBehavior = op.Behaviors.Find<System.ServiceModel.Description.DataContractSerializerOperationBehavior>();

						if (dataContractBehavior != null && dataContractBehavior.MaxItemsInObjectGraph < int.MaxValue)
						{
							bZmieniono = true;
							dataContractBehavior.MaxItemsInObjectGraph = int.MaxValue;
						}
					}
				}
				if (bZmieniono)
				{
					eLog.kLog.WriteInfo(eLog.kLog.kTyp.DEBUG, "GenerujKlientaWEB", ("Zmieniono wartość MaxItemsInObjectGraph na 2147483647."));
				}
			}
			eLog.kLog.WriteStop(eLog.kLog.kTyp.DEBUG, "GenerujKlientaWEB");
			return pubclient;
		}

		/// <summary>
		/// Derives the session id as a digest of all caller data plus the Init/Set arrays, so the
		/// same inputs give the same id. Strings are written with BinaryWriter's length prefix and
		/// empty or null ones are skipped; RodzajDokumentu is written as 4 bytes and ZakresWektora
		/// as 2. It returns null without m_Uzal, a Base64 SHA-1 when the m_Uzal digest throws, and
		/// a random GUID when anything else fails.
		/// </summary>
		private string GenerujIDSesji(string NazwaProducenta, string NazwaOprogramowania, string WersjaOprogramowania, string NIP, string REGON, string PESEL, string NazwaSkrocona, string Nazwisko, string Imie, int RodzajDokumentu, string SeriaiNumerDowodu, string IdentyfikatorWewZUS, string ZnacznikCzasu, short ZakresWektora)
		{
			if (m_Uzal == null)
			{
				this.m_KomunikatBladu = "Nie zainicjowano modułu UZAL. Wykonaj metodę UstawParametry (wskaż poprawny plik konfiguracji).";
				eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "GenerujIDSesji", this.m_KomunikatBladu);
				return null;
			}
			try
			{
				MemoryStream ms = new MemoryStream();
				BinaryWriter bw = new BinaryWriter(ms);

				if (!String.IsNullOrEmpty(NazwaProducenta))
					bw.Write(NazwaProducenta);
				if (!String.IsNullOrEmpty(NazwaOprogramowania))
					bw.Write(NazwaOprogramowania);
				if (!String.IsNullOrEmpty(WersjaOprogramowania))
					bw.Write(WersjaOprogramowania);
				if (!String.IsNullOrEmpty(NIP))
					bw.Write(NIP);
				if (!String.IsNullOrEmpty(REGON))
					bw.Write(REGON);
				if (!String.IsNullOrEmpty(PESEL))
					bw.Write(PESEL);
				if (!String.IsNullOrEmpty(NazwaSkrocona))
					bw.Write(NazwaSkrocona);
				if (!String.IsNullOrEmpty(Nazwisko))
					bw.Write(Nazwisko);
				if (!String.IsNullOrEmpty(Imie))
					bw.Write(Imie);
				bw.Write(RodzajDokumentu);

				if (!String.IsNullOrEmpty(SeriaiNumerDowodu))
					bw.Write(SeriaiNumerDowodu);
				if (!String.IsNullOrEmpty(IdentyfikatorWewZUS))
					bw.Write(IdentyfikatorWewZUS);
				if (!String.IsNullOrEmpty(ZnacznikCzasu))
					bw.Write(ZnacznikCzasu);

				bw.Write(ZakresWektora);

				// Hashes the same seven fields the service copies carry, in the same order;
				// changing this order or the field set changes every session id.
				if (this.m_WektorUbezpieczonych != null)
				{
					int n = this.m_WektorUbezpieczonych.GetLength(0);
					if (n > 0)
					{
						for (int i = 0; i < n; i++)
						{
							if (!String.IsNullOrEmpty(this.m_WektorUbezpieczonych[i].Identyfikator))
								bw.Write(this.m_WektorUbezpieczonych[i].Identyfikator);
							if (!String.IsNullOrEmpty(this.m_WektorUbezpieczonych[i].ZnacznikCzasu))
								bw.Write(this.m_WektorUbezpieczonych[i].ZnacznikCzasu);
							if (!String.IsNullOrEmpty(this.m_WektorUbezpieczonych[i].IMIEPIERWSZE))
								bw.Write(this.m_WektorUbezpieczonych[i].IMIEPIERWSZE);
							if (!String.IsNullOrEmpty(this.m_WektorUbezpieczonych[i].NAZWISKO))
								bw.Write(this.m_WektorUbezpieczonych[i].NAZWISKO);
							if (!String.IsNullOrEmpty(this.m_WektorUbezpieczonych[i].NIP))
								bw.Write(this.m_WektorUbezpieczonych[i].NIP);
							if (!String.IsNullOrEmpty(this.m_WektorUbezpieczonych[i].PESEL))
								bw.Write(this.m_WektorUbezpieczonych[i].PESEL);
							if (!String.IsNullOrEmpty(this.m_WektorUbezpieczonych[i].SERIANRDOK))
								bw.Write(this.m_WektorUbezpieczonych[i].SERIANRDOK);
						}
					}
				}


				// Komplety are hashed as Okres, PrzedzialId, ZnacznikCzasu, which differs from the
				// order in the copy loops; keep it as it is so ids stay stable.
				if (this.m_WektorKompletow != null)
				{
					int n = this.m_WektorKompletow.GetLength(0);
					if (n > 0)
					{
						for (int i = 0; i < n; i++)
						{
							if (!String.IsNullOrEmpty(this.m_WektorKompletow[i].Okres))
								bw.Write(this.m_WektorKompletow[i].Okres);
							if (!String.IsNullOrEmpty(this.m_WektorKompletow[i].PrzedzialId))
								bw.Write(this.m_WektorKompletow[i].PrzedzialId);
							if (!String.IsNullOrEmpty(this.m_WektorKompletow[i].ZnacznikCzasu))
								bw.Write(this.m_WektorKompletow[i].ZnacznikCzasu);
						}
					}
				}

				// Closing flushes the writer so all bytes are in the stream before its buffer is
				// read.
				bw.Close();

				byte[] data = ms.GetBuffer();
				string skrot;

				try
				{
					// Digest with m_Skrot, which is SHA256 after UstawParametryPolaczenia.
					m_Uzal.UZAL_DajSkrot(m_Skrot, data, out skrot);
				}
				catch
				{
					// Fallback when the m_Uzal digest throws: a Base64 SHA-1 of the same bytes, so
					// the caller still gets an id.
					System.Security.Cryptography.SHA1CryptoServiceProvider sha1 = new System.Security.Cryptography.SHA1CryptoServiceProvider();
					return Convert.ToBase64String(sha1.ComputeHash(data));
				}

				return skrot;
			}
			catch (Exception e)
			{
				this.m_KomunikatBladu = e.Message;
				eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "SprawdzAktualnoscDanych", "Wyjątek: " + this.m_KomunikatBladu);
				// Any other failure still yields a non-null id, so the service call can go ahead.
				return Guid.NewGuid().ToString("N");
			}
		}

		/// <summary>
		/// Fetches the signed access form and returns 0 only after the form's signature and its
		/// signer's certificate both verify, leaving the form in m_Formularz and m_FormularzOrg.
		/// Server code 0 becomes -1, while codes 3 and 4 are returned as is with a warning text.
		/// Any other code with a form goes through verification, and any local failure gives -1.
		/// Formularz holds the raw bytes from the server even when verification fails.
		/// </summary>
		public int DajFormularzDostepu(string NazwaProducenta, string NazwaOprogramowania, string WersjaOprogramowania, string NIP, string REGON, string PESEL, string NazwaSkrocona, string Nazwisko, string Imie, int RodzajDokumentu, string SeriaiNumerDokumentu, string IdentyfikatorWewZUS, string ZnacznikCzasu, short ZakresWektora, ref byte[] Formularz)
		{
			eLog.kLog.WriteStart(eLog.kLog.kTyp.DEBUG, "DajFormularzDostepu");
			eLog.kLog.WriteInfoParN(eLog.kLog.kTyp.DEBUG, "DajFormularzDostepu", "IdentyfikatorWewZUS", IdentyfikatorWewZUS);
			eLog.kLog.WritePar(eLog.kLog.kTyp.DEBUG, "DajMetryke", "Nazwa usługi", "DajFormularzDostepu_XI");
			if (m_Uzal == null)
			{
				this.m_KomunikatBladu = "Nie zainicjowano modułu UZAL. Wykonaj metodę UstawParametry (wskaż poprawny plik konfiguracji).";
				eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "DajFormularzDostepu", this.m_KomunikatBladu);
				return -1;
			}
			try
			{
				PUBWEB_Ref.PUBWEBClient pubclient = this.GenerujKlientaWEB();
				if (pubclient == null)
				{
					this.m_KomunikatBladu = "Nie można utworzyć obiektu klienta Web.";
					eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "DajFormularzDostepu", this.m_KomunikatBladu);
					eLog.kLog.WriteStop(eLog.kLog.kTyp.DEBUG, "DajFormularzDostepu");
					return -1;
				}
				else
				{
					// Keeps the id from SprawdzAktualnoscDanych or UstawParametryPolaczenia; a new
					// digest is made only when the earlier one is null.
					if (this.m_IdentyfikatorSesji == null)
					{
						this.m_IdentyfikatorSesji = this.GenerujIDSesji(NazwaProducenta, NazwaOprogramowania, WersjaOprogramowania, NIP, REGON, PESEL, NazwaSkrocona, Nazwisko, Imie, RodzajDokumentu, SeriaiNumerDokumentu, IdentyfikatorWewZUS, ZnacznikCzasu, ZakresWektora);
					}
					PUBWEB_Ref.Ubezpieczeni[] WektorUbezpieczonych = null;
					try
					{
						if (this.m_WektorUbezpieczonych != null)
						{
							int n = this.m_WektorUbezpieczonych.GetLength(0);
							if (n > 0)
							{
								WektorUbezpieczonych = new PUBWEB_Ref.Ubezpieczeni[n];
								for (int i = 0; i < n; i++)
								{
									WektorUbezpieczonych[i] = new PUBWEB_Ref.Ubezpieczeni();
									WektorUbezpieczonych[i].Identyfikator = this.m_WektorUbezpieczonych[i].Identyfikator;
									WektorUbezpieczonych[i].ZnacznikCzasu = this.m_WektorUbezpieczonych[i].ZnacznikCzasu;
									WektorUbezpieczonych[i].IMPIERWSZE = this.m_WektorUbezpieczonych[i].IMIEPIERWSZE;
									WektorUbezpieczonych[i].Nazwisko = this.m_WektorUbezpieczonych[i].NAZWISKO;
									WektorUbezpieczonych[i].NIP = this.m_WektorUbezpieczonych[i].NIP;
									WektorUbezpieczonych[i].PESEL = this.m_WektorUbezpieczonych[i].PESEL;
									WektorUbezpieczonych[i].SeriaiNumerDokumentu = this.m_WektorUbezpieczonych[i].SERIANRDOK;
								}
							}
							else
							{
								WektorUbezpieczonych = null;
							}
						}
					}
					catch (System.Exception e)
					{
						this.m_KomunikatBladu = "Błąd rzutowania dla struktury wektora ubezpieczonych. Wyjątek wewn.: " + e.Message;
						eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "DajFormularzDostepu", "Wyjątek: " + this.m_KomunikatBladu);
						return -1;
					}
					PUBWEB_Ref.Komplety[] WektorKompletow = null;
					try
					{

						if (this.m_WektorKompletow != null)
						{
							int n = this.m_WektorKompletow.GetLength(0);
							if (n > 0)
							{

								WektorKompletow = new PUBWEB_Ref.Komplety[n];
								for (int i = 0; i < n; i++)
								{
									WektorKompletow[i] = new PUBWEB_Ref.Komplety();
									WektorKompletow[i].Okres = this.m_WektorKompletow[i].Okres;
									WektorKompletow[i].PrzedzialId = this.m_WektorKompletow[i].PrzedzialId;
									WektorKompletow[i].ZnacznikCzasu = this.m_WektorKompletow[i].ZnacznikCzasu;
								}
							}
							else
							{
								WektorKompletow = null;
							}
						}
					}
					catch (System.Exception e)
					{
						this.m_KomunikatBladu = "Błąd rzutowania dla struktury wektora kompletów. Wyjątek wewn.: " + e.Message;
						eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "DajFormularzDostepu", "Wyjątek: " + this.m_KomunikatBladu);
						return -1;
					}


					if (!this.Ping(ref pubclient))
					{
						eLog.kLog.WriteInfo(eLog.kLog.kTyp.DEBUG, "DajFormularzDostepu", "Wystąpił problem z połączeniem z węzłem (następuje próba przełączenia na inny).");
						this.m_AdresUslugi = LosujAdres(this.m_Adresy, m_AdresUslugi);
						if (String.IsNullOrEmpty(this.m_AdresUslugi))
						{
							eLog.kLog.WriteInfo(eLog.kLog.kTyp.DEBUG, "DajFormularzDostepu", "Przełączenie na inny węzeł nie jest możliwe. Brak węzłów na liście.");
							this.m_KomunikatBladu = "Żaden z aktywnych węzłów nie odpowiada. Sprawdź ustawienia sieciowe lub spróbuj później.";
							return -1;
						}
						else
						{
							if (this.m_AdresUslugi.Length > 0)
							{
								pubclient = this.GenerujKlientaWEB();
							}
							if (pubclient == null)
							{
								this.m_KomunikatBladu = "Nie można utworzyć obiektu klienta Web.";
								eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "DajFormularzDostepu", this.m_KomunikatBladu);
								eLog.kLog.WriteStop(eLog.kLog.kTyp.DEBUG, "DajFormularzDostepu");
								return -1;
							}
							if (!this.Ping(ref pubclient))
							{
								return -1;
							}
							else
							{
								eLog.kLog.WriteInfo(eLog.kLog.kTyp.DEBUG, "DajFormularzDostepu", "Nastąpiło poprawne przełączenie na drugi węzeł.");
								eLog.kLog.WritePar(eLog.kLog.kTyp.DEBUG, "DajFormularzDostepu", "Adres usługi", this.m_AdresUslugi);
							}
						}
					}

					int ret = -1;
					try
					{
						String typZwrotny = null;
						ret = pubclient.DajFormularzDostepu_XI(NazwaProducenta, NazwaOprogramowania, WersjaOprogramowania, this.m_IdentyfikatorSesji, NIP, REGON, PESEL, NazwaSkrocona, Nazwisko, Imie, SeriaiNumerDokumentu, IdentyfikatorWewZUS, ZnacznikCzasu, ZakresWektora, WektorUbezpieczonych, WektorKompletow, ref Formularz, ref typZwrotny);
						eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.DEBUG, "DajFormularzDostepu", "Typ zwrotny", typZwrotny);
						eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.DEBUG, "DajFormularzDostepu", "Ret (serwer)", Convert.ToString(ret));
					}
					catch (Exception e)
					{
						this.m_KomunikatBladu = "Błąd wywołania funkcji DajFormularzDostepu. Serwer zwrócił błąd: " + e.Message;
						eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "DajFormularzDostepu", "Wyjątek: " + this.m_KomunikatBladu);
						eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.DEBUG, "DajFormularzDostepu", "Ret", Convert.ToString(ret));
						return -1;
					}

					eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.DEBUG, "DajFormularzDostepu", "Ret", Convert.ToString(ret));

					if (ret == 0)
					{
						this.m_KomunikatBladu = "Brak możliwości uwierzytelnienia w KSI.";
						eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "DajFormularzDostepu", this.m_KomunikatBladu);
						return -1;
					}
					if (ret == 3)
					{
						this.m_KomunikatBladu = "Płatnik nie uczestniczy w uszczelce.";
						eLog.kLog.WriteWarn(eLog.kLog.kTyp.DEBUG, "DajFormularzDostepu", this.m_KomunikatBladu);
						return 3;
					}
					if (ret == 4)
					{
						this.m_KomunikatBladu = "Uszczelka wyłączona.";
						eLog.kLog.WriteWarn(eLog.kLog.kTyp.DEBUG, "DajFormularzDostepu", this.m_KomunikatBladu);
						return 4;
					}

					if (Formularz != null)
					{
						eLog.kLog.WriteInfo(eLog.kLog.kTyp.DEBUG, "DajFormularzDostepu", "Formularz został zwrócony.");
						try
						{
							// Parsed twice into separate documents: m_Formularz may be replaced
							// later, but m_FormularzOrg stays as received. PreserveWhitespace
							// keeps the exact text the signature covers, and the null XmlResolver
							// stops external entities and DTDs from being fetched.
							this.m_Formularz = new XmlDocument();
							this.m_Formularz.PreserveWhitespace = true;
							XmlTextReader tr = new XmlTextReader(new MemoryStream(Formularz));
							tr.XmlResolver = null;
							this.m_Formularz.Load(tr);
							eLog.kLog.WriteInfo(eLog.kLog.kTyp.DEBUG, "DajFormularzDostepu", "Formularz poprawny (1).");

							this.m_FormularzOrg = new XmlDocument();
							this.m_FormularzOrg.PreserveWhitespace = true;
							XmlTextReader tr2 = new XmlTextReader(new MemoryStream(Formularz));
							tr2.XmlResolver = null;
							this.m_FormularzOrg.Load(tr2);
							eLog.kLog.WriteInfo(eLog.kLog.kTyp.DEBUG, "DajFormularzDostepu", "Formularz poprawny (2).");

							EDokument dok1 = new EDokument(m_Formularz);
							// The first configured entry sets the expected signature format; the
							// signature must pass before the certificate is examined.
							RaportWeryfikacjiPodpisu rep = m_Uzal.UZAL_WeryfikujPodpis(dok1, m_Algorytmy[0].FormatWeryfikacja, new PolitykaWalidacjiPodpisu());

							if (rep.OgolnyWynikWeryfikacji.Poprawny)
							{
								eLog.kLog.WriteInfo(eLog.kLog.kTyp.DEBUG, "DajFormularzDostepu", "Poprawna sygnatura podpisu.");
								// Certificate check in SpdrW mode. Both WynikOperacji and
								// OgolnyWynikWalidacji must be Poprawny; the first one that is not
								// supplies the message and the result is -1.
								RaportWeryfikacjiCertyfikatu rc = m_Uzal.UZAL_WeryfikujCertyfikat(rep.CertyfikatPodpisu, new PolitykaWalidacjiCertyfikatu(TrybWeryfikacjiCertyfikatu.SpdrW, false, false));
								if (!rc.WynikOperacji.Poprawny)
								{
									this.m_KomunikatBladu = rc.WynikOperacji.Przyczyna;
									eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "DajFormularzDostepu", this.m_KomunikatBladu);
									return -1;
								}
								else
								{
									if (!rc.OgolnyWynikWalidacji.Poprawny)
									{
										this.m_KomunikatBladu = rc.OgolnyWynikWalidacji.Przyczyna;
										eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "DajFormularzDostepu", this.m_KomunikatBladu);
										return -1;
									}
									eLog.kLog.WriteInfo(eLog.kLog.kTyp.DEBUG, "DajFormularzDostepu", "Poprawny status weryfikacji łańcucha.");
								}
							}
							else
							{
								this.m_KomunikatBladu = "Błąd weryfikacji sygnatury podpisu w formularzu dostępu. Szczegóły: " + rep.OgolnyWynikWeryfikacji.Przyczyna;
								eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "DajFormularzDostepu", this.m_KomunikatBladu);
								return -1;
							}
							eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.DEBUG, "DajFormularzDostepu", "Ret (klient)", "0");
							eLog.kLog.WriteStop(eLog.kLog.kTyp.DEBUG, "DajFormularzDostepu");
							return 0;
						}
						catch (System.Exception e)
						{
							// A parse error or any exception thrown during verification ends here
							// as -1.
							this.m_KomunikatBladu = "Błędny format formularza XML. Wyjątek wewn.: " + e.Message;
							eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "DajFormularzDostepu", "Wyjątek: " + this.m_KomunikatBladu);
							return -1;
						}
					}
					else
					{
						this.m_KomunikatBladu = "Nie udało się pobrać formularza dostępu. Serwer zwrócił pustą wartość.";
						eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "DajFormularzDostepu", this.m_KomunikatBladu);
						return -1;
					}
				}
			}
			catch (System.Exception ex)
			{
				this.m_KomunikatBladu = ex.Message;
				eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "DajFormularzDostepu", "Wyjątek: " + this.m_KomunikatBladu);
				return -1;
			}
		}

		/// <summary>
		/// Tests a node by sending the ten bytes 0 to 9 to CheckTransmision and requiring the same
		/// ten bytes back in the same order. A different length, any changed byte or an exception
		/// gives false with m_KomunikatBladu set. m_CertSub, logged after the call, is the subject
		/// the certificate callback last recorded.
		/// </summary>
		private bool Ping(ref PUBWEB_Ref.PUBWEBClient pub)
		{
			try
			{
				eLog.kLog.WriteStart(eLog.kLog.kTyp.DEBUG, "Ping");
				uint sz = 10u;
				byte[] tab = new byte[sz];
				for (uint i = 0; i < sz; i++)
				{
					tab[i] = Convert.ToByte(i);
				}
				byte[] tabOut = null;
				uint szOut = 0;
				eLog.kLog.WriteInfo(eLog.kLog.kTyp.DEBUG, "Ping", "Wejście: CheckTransmision");
				pub.CheckTransmision(tab, sz, ref tabOut, ref szOut);
				eLog.kLog.WriteInfo(eLog.kLog.kTyp.DEBUG, "Ping", "Wyjście: CheckTransmision");
				eLog.kLog.WriteInfoParN(eLog.kLog.kTyp.DEBUG, "SSL", "Właściciel", m_CertSub);
				bool isOk = true;
				if (szOut != sz)
				{
					isOk = false;
				}
				else
				{
					for (int i = 0; i < sz; i++)
					{
						if (tabOut[i] != tab[i])
						{
							isOk = false;
							break;
						}
					}
				}
				if (!isOk)
				{
					this.m_KomunikatBladu = "Błąd połączenia z usługą. Serwer zwrócił niepoprawne dane zwrotne.";
					eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "Ping", this.m_KomunikatBladu);
				}
				else
				{
					eLog.kLog.WriteStop(eLog.kLog.kTyp.DEBUG, "Ping");
				}
				return isOk;
			}
			catch (System.Exception e)
			{
				this.m_KomunikatBladu = "Błąd połączenia z usługą. Wyjątek wewn.: " + e.Message;
				eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "Ping", "Wyjątek: " + this.m_KomunikatBladu);
				return false;
			}
		}

		/// <summary>
		/// Saves whatever m_Formularz holds at this point to Sciezka; with no document loaded it
		/// writes nothing and still returns true.
		/// </summary>
		public bool ZapiszFormularz(string Sciezka)
		{
			eLog.kLog.WriteStart(eLog.kLog.kTyp.DEBUG, "ZapiszFormularz");
			try
			{
				if (this.m_Formularz != null)
				{
					m_Formularz.Save(Sciezka);
				}
				eLog.kLog.WriteStop(eLog.kLog.kTyp.DEBUG, "ZapiszFormularz");
				return true;
			}
			catch (System.Exception e)
			{
				m_KomunikatBladu = e.Message;
				eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "ZapiszFormularz", "Wyjątek: " + m_KomunikatBladu);
				return false;
			}
		}

		/// <summary>
		/// Signs the current m_Formularz with a certificate from the current user's personal store
		/// and returns the signed bytes in Oswiadczenie and m_Oswiadczenie, which the package
		/// requests send later. The certificate must be valid now, its SerialNumber must equal SN
		/// and its Issuer must contain IssuerCN; the first match is used. Signing settings come
		/// from m_Algorytmy[0].
		/// </summary>
		public bool PodpiszFormularz(string IssuerCN, string SN, ref byte[] Oswiadczenie)
		{
			eLog.kLog.WriteStart(eLog.kLog.kTyp.DEBUG, "PodpiszFormularz");
			if (m_Uzal == null)
			{
				this.m_KomunikatBladu = "Nie zainicjowano modułu UZAL. Wykonaj metodę UstawParametry (wskaż poprawny plik konfiguracji).";
				eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "PodpiszFormularz", this.m_KomunikatBladu);
				return false;
			}
			try
			{
				X509Store x509 = new X509Store("My", StoreLocation.CurrentUser);
				// OpenExistingOnly makes a missing store throw rather than creating it; the catch
				// then returns false.
				x509.Open(OpenFlags.OpenExistingOnly);
				X509Certificate2Collection Certs = x509.Certificates.Find(X509FindType.FindByTimeValid, DateTime.Now, false);
				X509Certificate2 Sigcert = null;
				foreach (X509Certificate2 cert in Certs)
				{
					// SerialNumber is a hex string compared ordinally, so SN must use the same
					// letter case; IssuerCN only needs to appear somewhere in the issuer name.
					if (cert.SerialNumber == SN && cert.Issuer.Contains(IssuerCN))
					{
						Sigcert = cert;
						break;
					}
				}
				if (Sigcert != null)
				{					
					// Signs whatever m_Formularz holds now, such as the return form built by
					// GenerujFormularzZwrotny; with none loaded the call fails inside the try and
					// returns false.
					EDokument EWplyw = new EDokument(m_Formularz);
					EDokument feOut = new EDokument();
					ParametryPodpisu ps = new ParametryPodpisu();
					ps.Algorytm = m_Algorytmy[0].AlgorytmKryptograficznyPodpis;
					ps.CertyfikatDoPodpisu = new Certyfikat(Sigcert);
					ps.Format = m_Algorytmy[0].FormatPodpis;
					ps.Skrot = m_Algorytmy[0].AlgorytmSkrotuPodpis;
					// Internal signature unless the configuration entry asks for an external one.
					ps.RodzajPodpisu = TypPodpisu.Wewnetrzny;
					if (m_Algorytmy[0].ZewnetrzyPodpis)
					{
						ps.RodzajPodpisu = TypPodpisu.Zewnetrzny;
					}
					feOut.TrybWymianyDanych = TrybObslugi.ModulUzLokalny;
					Wynik wynPod = m_Uzal.UZAL_PodpiszDokument(ps, EWplyw, ref feOut);
					if (wynPod.Poprawny)
					{
						Oswiadczenie = feOut.BuforDanych;
						m_Oswiadczenie = feOut.BuforDanych;
						eLog.kLog.WriteStop(eLog.kLog.kTyp.DEBUG, "PodpiszFormularz");
						return true;
					}
					else
					{
						m_KomunikatBladu = wynPod.Przyczyna;
						eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "PodpiszFormularz", m_KomunikatBladu);
						return false;
					}
				}
				else
				{
					m_KomunikatBladu = "Nie znaleziono certyfikatu użytkownika w magazynie certyfikatów osobistych.";
					eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "PodpiszFormularz", m_KomunikatBladu);
					return false;
				}
			}
			catch (System.Exception e)
			{
				m_KomunikatBladu = e.Message;
				eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "PodpiszFormularz", "Wyjątek: " + m_KomunikatBladu);
				return false;
			}
		}

		/// <summary>
		/// Signs like the store-based overload, but the caller supplies the form bytes and the
		/// certificate; the bytes are parsed into m_Formularz, replacing what it held, and a
		/// malformed form returns false.
		/// </summary>
		public bool PodpiszFormularz(byte[] Formularz, X509Certificate2 Certyfikat, ref byte[] Oswiadczenie)
		{
			eLog.kLog.WriteStart(eLog.kLog.kTyp.DEBUG, "PodpiszFormularz");

			if (m_Uzal == null)
			{
				this.m_KomunikatBladu = "Nie zainicjowano modułu UZAL. Wykonaj metodę UstawParametry (wskaż poprawny plik konfiguracji).";
				eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "PodpiszFormularz", this.m_KomunikatBladu);
				return false;
			}
			try
			{
				this.m_Formularz = new XmlDocument();
				this.m_Formularz.PreserveWhitespace = true;
				XmlTextReader tr = new XmlTextReader(new MemoryStream(Formularz));
				tr.XmlResolver = null;
				this.m_Formularz.Load(tr);

				EDokument EWplyw = new EDokument(m_Formularz);
				EDokument feOut = new EDokument();
				ParametryPodpisu ps = new ParametryPodpisu();
				ps.Algorytm = m_Algorytmy[0].AlgorytmKryptograficznyPodpis;
				ps.CertyfikatDoPodpisu = new Certyfikat(Certyfikat);
				ps.Format = m_Algorytmy[0].FormatPodpis;
				ps.Skrot = m_Algorytmy[0].AlgorytmSkrotuPodpis;
				ps.RodzajPodpisu = TypPodpisu.Wewnetrzny;
				if (m_Algorytmy[0].ZewnetrzyPodpis)
				{
					ps.RodzajPodpisu = TypPodpisu.Zewnetrzny;
				}
				feOut.TrybWymianyDanych = TrybObslugi.ModulUzLokalny;
				Wynik wynPod = m_Uzal.UZAL_PodpiszDokument(ps, EWplyw, ref feOut);
				if (wynPod.Poprawny)
				{
					Oswiadczenie = feOut.BuforDanych;
					m_Oswiadczenie = feOut.BuforDanych;
					eLog.kLog.WriteStop(eLog.kLog.kTyp.DEBUG, "PodpiszFormularz");
					return true;
				}
				else
				{
					m_KomunikatBladu = wynPod.Przyczyna;
					eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "PodpiszFormularz", m_KomunikatBladu);
					return false;
				}

			}
			catch (System.Exception e)
			{
				m_KomunikatBladu = e.Message;
				eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "PodpiszFormularz", "Wyjątek: " + m_KomunikatBladu);
				return false;
			}
		}

		/// <summary>
		/// Store-based signing as in PodpiszFormularz, with TrybCichy set and the PIN handed over
		/// in ps.PIN. A null PIN throws in the copy loop and returns false.
		/// </summary>
		public bool PodpiszFormularzCicho(string IssuerCN, string SN, string PIN, ref byte[] Oswiadczenie)
		{
			eLog.kLog.WriteStart(eLog.kLog.kTyp.DEBUG, "PodpiszFormularzCicho");
			if (m_Uzal == null)
			{
				this.m_KomunikatBladu = "Nie zainicjowano modułu UZAL. Wykonaj metodę UstawParametry (wskaż poprawny plik konfiguracji).";
				eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "PodpiszFormularzCicho", this.m_KomunikatBladu);
				return false;
			}
			try
			{
				X509Store x509 = new X509Store("My", StoreLocation.CurrentUser);
				x509.Open(OpenFlags.OpenExistingOnly);
				X509Certificate2Collection Certs = x509.Certificates.Find(X509FindType.FindByTimeValid, DateTime.Now, false);
				X509Certificate2 Sigcert = null;
				foreach (X509Certificate2 cert in Certs)
				{
					if (cert.SerialNumber == SN && cert.Issuer.Contains(IssuerCN))
					{
						Sigcert = cert;
						break;
					}
				}
				if (Sigcert != null)
				{					
					EDokument EWplyw = new EDokument(m_Formularz);
					EDokument feOut = new EDokument();
					ParametryPodpisu ps = new ParametryPodpisu();
					ps.Algorytm = m_Algorytmy[0].AlgorytmKryptograficznyPodpis;
					ps.CertyfikatDoPodpisu = new Certyfikat(Sigcert);
					ps.Format = m_Algorytmy[0].FormatPodpis;
					ps.Skrot = m_Algorytmy[0].AlgorytmSkrotuPodpis;
					ps.TrybCichy = true;
					ps.PIN = new System.Security.SecureString();
					ps.RodzajPodpisu = TypPodpisu.Wewnetrzny;
					if (m_Algorytmy[0].ZewnetrzyPodpis)
					{
						ps.RodzajPodpisu = TypPodpisu.Zewnetrzny;
					}
					// SecureString is filled one character at a time because it has no constructor
					// that takes a string.
					for (int i = 0; i < PIN.Length; i++)
					{
						ps.PIN.AppendChar(PIN[i]);
					}

					feOut.TrybWymianyDanych = TrybObslugi.ModulUzLokalny;
					Wynik wynPod = m_Uzal.UZAL_PodpiszDokument(ps, EWplyw, ref feOut);

					if (wynPod.Poprawny)
					{
						Oswiadczenie = feOut.BuforDanych;
						m_Oswiadczenie = feOut.BuforDanych;
						eLog.kLog.WriteStop(eLog.kLog.kTyp.DEBUG, "PodpiszFormularzCicho");
						return true;
					}
					else
					{
						m_KomunikatBladu = wynPod.Przyczyna;
						eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "PodpiszFormularzCicho", m_KomunikatBladu);
						return false;
					}
				}
				else
				{
					m_KomunikatBladu = "Nie znaleziono certyfikatu użytkownika w magazynie certyfikatów osobistych.";
					eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "PodpiszFormularzCicho", m_KomunikatBladu);
					return false;
				}
			}
			catch (System.Exception e)
			{
				m_KomunikatBladu = e.Message;
				eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "PodpiszFormularzCicho", "Wyjątek: " + m_KomunikatBladu);
				return false;
			}
		}

		/// <summary>
		/// Turns the rules in m_Formularz into plain lines. For each child of Regulamin, every text
		/// grandchild and every text or zus:Punkt great-grandchild becomes a line, and each
		/// grandchild ends with an empty line. It returns false with the message set when no form
		/// is loaded or the Regulamin element is not at that path.
		/// </summary>
		public bool PobierzRegulamin(out string Regulamin)
		{
			eLog.kLog.WriteStart(eLog.kLog.kTyp.DEBUG, "PobierzRegulamin");
			Regulamin = "";
			try
			{
				XmlNamespaceManager ns = new XmlNamespaceManager(this.m_Formularz.NameTable);
				// The prefix is local to this query; only the namespace URI has to match the
				// document.
				ns.AddNamespace("upd", "http://crd.gov.pl/wzor/2013/03/15/1200/");
				XmlNodeList reguls = this.m_Formularz.SelectSingleNode("/upd:DokumentFormularz/upd:TrescDokumentu/upd:Regulamin", ns).ChildNodes;
				foreach (XmlNode x1 in reguls)
				{
					foreach (XmlNode x2 in x1.ChildNodes)
					{
						if (x2.Name == "#text")
						{
							Regulamin = Regulamin + x2.InnerText;
							Regulamin = Regulamin + "\r\n";
						}
						foreach (XmlNode x3 in x2.ChildNodes)
						{
							// Name includes the prefix as written in the document, so points match
							// only when the form uses the literal prefix zus.
							if (x3.Name == "#text" || x3.Name == "zus:Punkt")
							{
								Regulamin = Regulamin + x3.InnerText;
								Regulamin = Regulamin + "\r\n";
							}
						}
						Regulamin = Regulamin + "\r\n";
					}
				}
				eLog.kLog.WriteStop(eLog.kLog.kTyp.DEBUG, "PobierzRegulamin");
				return true;
			}
			catch (System.Exception e)
			{
				m_KomunikatBladu = e.Message;
				eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "PobierzRegulamin", "Wyjątek: " + m_KomunikatBladu);
				return false;
			}
		}

		/// <summary>
		/// Reads the Opis and Wskazanie children of WartoscUwierzytelniajacaWskazanie from
		/// m_Formularz. Names are accepted with or without the zus prefix, a later duplicate
		/// overwrites an earlier one, and a missing child leaves its output null while the method
		/// still returns true.
		/// </summary>
		public bool PobierzWartosc(out string Opis, out string Identyfikator)
		{
			eLog.kLog.WriteStart(eLog.kLog.kTyp.DEBUG, "PobierzWartosc");
			Opis = null;
			Identyfikator = null;
			try
			{
				XmlNamespaceManager ns = new XmlNamespaceManager(this.m_Formularz.NameTable);
				ns.AddNamespace("zus", "http://crd.gov.pl/wzor/2013/03/15/1200/");
				XmlNodeList wart = this.m_Formularz.SelectSingleNode("/zus:DokumentFormularz/zus:TrescDokumentu/zus:WartoscUwierzytelniajacaWskazanie", ns).ChildNodes;
				foreach (XmlNode x1 in wart)
				{
					if (x1.Name == "Opis" || x1.Name == "zus:Opis")
					{
						Opis = x1.InnerText;
					}
					if (x1.Name == "Wskazanie" || x1.Name == "zus:Wskazanie")
					{
						Identyfikator = x1.InnerText;
					}
				}
				eLog.kLog.WriteStop(eLog.kLog.kTyp.DEBUG, "PobierzWartosc");
				return true;
			}
			catch (System.Exception e)
			{
				m_KomunikatBladu = e.Message;
				eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "PobierzWartosc", "Wyjątek: " + m_KomunikatBladu);
				return false;
			}
		}

		/// <summary>
		/// Builds the return document as text: the untouched original form from m_FormularzOrg, the
		/// certificate fields, the chosen authentication value and the rules acceptance flag, in a
		/// fixed element order. Caller values pass through SecurityElement.Escape, so characters
		/// such as &lt; and &amp; are turned into entities and do not break the markup. The result
		/// replaces m_Formularz, which the store-based signing methods then sign, and its bytes are
		/// returned. It returns false when DajFormularzDostepu has not loaded a form.
		/// </summary>
		public bool GenerujFormularzZwrotny(string CN, string DN, string DNI, string SN, string Opis, string Wskazanie, string Wartosc, bool bRegulamin, ref byte[] FormularzdoPodpisu)
		{
			eLog.kLog.WriteStart(eLog.kLog.kTyp.DEBUG, "GenerujFormularzZwrotny");
			try
			{
				// OuterXml of the root element carries no XML declaration, so it can be nested
				// inside FormularzOrginal.
				string strorg = this.m_FormularzOrg.DocumentElement.OuterXml;
				string outFull = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n";
				outFull += "<DokumentOswiadczenia xmlns=\"http://crd.gov.pl/wzor/2013/03/15/1201/\" ";
				outFull += "xmlns:ds=\"http://www.w3.org/2000/09/xmldsig#\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" ";
				outFull += "xsi:schemaLocation=\"http://crd.gov.pl/wzor/2013/03/15/1201/ schemat_oswiadczenie_od_platnika.xsd\" ";
				outFull += "xmlns:zus=\"http://crd.gov.pl/wzor/2013/03/15/1200/\" >";
				outFull += "<FormularzOrginal>";
				outFull += strorg;
				outFull += "</FormularzOrginal>";
				outFull += "<DaneUzytkownika>";
				outFull += "<CN>";
				outFull += System.Security.SecurityElement.Escape(CN);
				outFull += "</CN>";
				outFull += "<DNpodmiotu>";
				outFull += System.Security.SecurityElement.Escape(DN);
				outFull += "</DNpodmiotu>";
				outFull += "<DNwystawcy>";
				outFull += System.Security.SecurityElement.Escape(DNI);
				outFull += "</DNwystawcy>";
				outFull += "<numerseryjny>";
				outFull += System.Security.SecurityElement.Escape(SN);
				outFull += "</numerseryjny>";
				outFull += "</DaneUzytkownika>";
				outFull += "<WartoscUwierzytelniajaca>";
				outFull += "<Opis>";
				outFull += System.Security.SecurityElement.Escape(Opis);
				outFull += "</Opis>";
				outFull += "<Wskazanie>";
				outFull += System.Security.SecurityElement.Escape(Wskazanie);
				outFull += "</Wskazanie>";
				outFull += "<WartoscUwierzytelnienia>";
				outFull += System.Security.SecurityElement.Escape(Wartosc);
				outFull += "</WartoscUwierzytelnienia>";
				outFull += "</WartoscUwierzytelniajaca>";
				outFull += "<AkceptacjaRegulaminu>";
				if (bRegulamin)
				{
					outFull += "true";
				}
				else
				{
					outFull += "false";
				}
				outFull += "</AkceptacjaRegulaminu>";
				outFull += "</DokumentOswiadczenia>";
				// Parsing here also rejects text that is not well formed XML, which lands in the
				// catch and returns false.
				this.m_Formularz.LoadXml(outFull);
				// The bytes are the UTF-8 text of the document as just loaded, the declaration
				// included, matching the encoding that declaration names.
				FormularzdoPodpisu = System.Text.Encoding.UTF8.GetBytes(this.m_Formularz.InnerXml);
				eLog.kLog.WriteStop(eLog.kLog.kTyp.DEBUG, "GenerujFormularzZwrotny");
				return true;
			}
			catch (System.Exception e)
			{
				m_KomunikatBladu = e.Message;
				eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "GenerujFormularzZwrotny", "Wyjątek: " + m_KomunikatBladu);
				return false;
			}
		}

		/// <summary>
		/// Returns the last error once and clears it; a second call returns an empty string.
		/// </summary>
		public string OstatniKomunikatBladu()
		{
			string tmp = m_KomunikatBladu;
			m_KomunikatBladu = "";
			return tmp;
		}

		/// <summary>
		/// Sends the signed declaration and receives the data metadata; returns 1 only when the
		/// metadata's signature and signer certificate verify. Server codes 0, −1 to −5, 3 and 4
		/// are returned as is with a matching message, and an unlisted code without metadata is
		/// also returned as is. Local failures give −1 (no m_Uzal, no client, no node left,
		/// certificate rejected) or 0 (failed second echo, bad signature, exception).
		/// </summary>
		public int DajMetrykeDanych(string NazwaProducenta, string NazwaOprogramowania, string WersjaOprogramowania, byte[] Oswiadczenie, string ZnacznikCzasu, ref byte[] MetrykaDanych)
		{
			eLog.kLog.WriteStart(eLog.kLog.kTyp.DEBUG, "DajMetrykeDanych");
			eLog.kLog.WritePar(eLog.kLog.kTyp.DEBUG, "DajMetryke", "Nazwa usługi", "DajMetryke_XI");
			// An empty declaration is only logged; it is still stored and sent.
			if (Oswiadczenie == null || Oswiadczenie.Length == 0)
			{
				eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "DajMetrykeDanych", "Przekazane oświadczenie jest puste.");
			}
			// Stored before any check, so the later package requests use this declaration even if
			// this call fails.
			this.m_Oswiadczenie = Oswiadczenie;

			if (this.m_Uzal == null)
			{
				this.m_KomunikatBladu = "Nie zainicjowano modułu UZAL. Wykonaj metodę UstawParametry (wskaż poprawny plik konfiguracji).";
				eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "DajMetrykeDanych", this.m_KomunikatBladu);
				return -1;
			}

			try
			{
				PUBWEB_Ref.PUBWEBClient pubclient = this.GenerujKlientaWEB();
				if (pubclient == null)
				{
					this.m_KomunikatBladu = "Nie można utworzyć obiektu klienta Web.";
					eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "DajMetrykeDanych", this.m_KomunikatBladu);
					eLog.kLog.WriteStop(eLog.kLog.kTyp.DEBUG, "DajMetrykeDanych");
					return -1;
				}
				else
				{
					if (!this.Ping(ref pubclient))
					{
						eLog.kLog.WriteInfo(eLog.kLog.kTyp.DEBUG, "DajMetrykeDanych", "Wystąpił problem z połączeniem z węzłem (następuje próba przełączenia na inny).");
						this.m_AdresUslugi = LosujAdres(this.m_Adresy, m_AdresUslugi);
						if (String.IsNullOrEmpty(this.m_AdresUslugi))
						{
							eLog.kLog.WriteInfo(eLog.kLog.kTyp.DEBUG, "DajMetrykeDanych", "Przełączenie na inny węzeł nie jest możliwe. Brak węzłów na liście.");
							this.m_KomunikatBladu = "Żaden z aktywnych węzłów nie odpowiada. Sprawdź ustawienia sieciowe lub spróbuj później.";
							return -1;
						}
						else
						{
							if (this.m_AdresUslugi.Length > 0)
							{
								pubclient = this.GenerujKlientaWEB();
							}
							if (pubclient == null)
							{
								this.m_KomunikatBladu = "Nie można utworzyć obiektu klienta Web.";
								eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "DajMetrykeDanych", this.m_KomunikatBladu);
								eLog.kLog.WriteStop(eLog.kLog.kTyp.DEBUG, "DajMetrykeDanych");
								return -1;
							}
							if (!this.Ping(ref pubclient))
							{
								eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "DajMetrykeDanych", this.m_KomunikatBladu);
								return 0;
							}
							else
							{
								eLog.kLog.WriteInfo(eLog.kLog.kTyp.DEBUG, "DajMetrykeDanych", "Nastąpiło poprawne przełączenie na drugi węzeł.");
								eLog.kLog.WritePar(eLog.kLog.kTyp.DEBUG, "DajMetrykeDanych", "Adres usługi", this.m_AdresUslugi);
							}
						}
					}

					String typZwrotny = null;
					// Sends the session id from the earlier calls; the service fills
					// MetrykaDanych.
					int ret = pubclient.DajMetrykeDanych_XI(this.m_IdentyfikatorSesji, NazwaProducenta, NazwaOprogramowania, WersjaOprogramowania, Oswiadczenie, ref MetrykaDanych, ref typZwrotny);
					eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.DEBUG, "DajMetrykeDanych", "Ret (serwer)", Convert.ToString(ret));
					if (ret == -2)
					{
						this.m_KomunikatBladu = "Brak metryki danych dla wskazanych parametrów zapytania.";
						eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "DajMetrykeDanych", this.m_KomunikatBladu);
						return ret;
					}
					if (ret == -5)
					{
						this.m_KomunikatBladu = "Obecnie nie można zwalidować podpisu pod oświadczeniem. Spróbuj później.";
						eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "DajMetrykeDanych", this.m_KomunikatBladu);
						return ret;
					}
					if (ret == -3)
					{
						this.m_KomunikatBladu = "Przekroczono maksymalną liczbę uwierzytelnienia.";
						eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "DajMetrykeDanych", this.m_KomunikatBladu);
						return ret;
					}
					if (ret == -1)
					{
						this.m_KomunikatBladu = "Podano błędną wartość uwierzytelniającą.";
						eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "DajMetrykeDanych", this.m_KomunikatBladu);
						return ret;
					}
					if (ret == 0)
					{
						this.m_KomunikatBladu = "Błędne oświadczenie.";
						eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "DajMetrykeDanych", this.m_KomunikatBladu);
						return ret;
					}
					if (ret == -4)
					{
						this.m_KomunikatBladu = "Błąd systemu uniemożliwiajacy wydanie danych na podstawie dostarczonego oświadczenia.";
						eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "DajMetrykeDanych", this.m_KomunikatBladu);
						return ret;
					}
					if (ret == 3)
					{
						this.m_KomunikatBladu = "Płatnik nie uczestniczy w uszczelce.";
						eLog.kLog.WriteWarn(eLog.kLog.kTyp.DEBUG, "DajMetrykeDanych", this.m_KomunikatBladu);
						return 3;
					}
					if (ret == 4)
					{
						this.m_KomunikatBladu = "Uszczelka wyłączona.";
						eLog.kLog.WriteWarn(eLog.kLog.kTyp.DEBUG, "DajMetrykeDanych", this.m_KomunikatBladu);
						return 4;
					}
					// An unlisted code continues only when metadata bytes came back; without them
					// the code itself is returned.
					if (MetrykaDanych == null)
					{
						this.m_KomunikatBladu = "Serwer zwrócił nieobsługiwany status.";
						eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "DajMetrykeDanych", this.m_KomunikatBladu);
						return ret;
					}

					// Kept in m_MetrykaDanych as well; RozpocznijPobieranie parses its own copy
					// from the bytes it is given.
					m_MetrykaDanych = new XmlDocument();
					m_MetrykaDanych.PreserveWhitespace = true;
					XmlTextReader tr = new XmlTextReader(new MemoryStream(MetrykaDanych));
					tr.XmlResolver = null;
					m_MetrykaDanych.Load(tr);

					EDokument dok1 = new EDokument(m_MetrykaDanych);
					// Same two-stage check as for the access form: signature first, then the
					// signer's certificate in SpdrW mode.
					RaportWeryfikacjiPodpisu rep = m_Uzal.UZAL_WeryfikujPodpis(dok1, m_Algorytmy[0].FormatWeryfikacja, new PolitykaWalidacjiPodpisu());
					if (rep.OgolnyWynikWeryfikacji.Poprawny)
					{
						RaportWeryfikacjiCertyfikatu rc = m_Uzal.UZAL_WeryfikujCertyfikat(rep.CertyfikatPodpisu, new PolitykaWalidacjiCertyfikatu(TrybWeryfikacjiCertyfikatu.SpdrW, false, false));
						if (!rc.WynikOperacji.Poprawny)
						{
							this.m_KomunikatBladu = rc.WynikOperacji.Przyczyna;
							eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "DajMetrykeDanych", this.m_KomunikatBladu);
							return -1;
						}
						else
						{
							if (!rc.OgolnyWynikWalidacji.Poprawny)
							{
								this.m_KomunikatBladu = rc.OgolnyWynikWalidacji.Przyczyna;
								eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "DajMetrykeDanych", this.m_KomunikatBladu);
								return -1;
							}
							eLog.kLog.WriteStop(eLog.kLog.kTyp.DEBUG, "DajMetrykeDanych");
							return 1;
						}
					}
					else
					{
						this.m_KomunikatBladu = rep.OgolnyWynikWeryfikacji.Przyczyna;
						eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "DajMetrykeDanych", this.m_KomunikatBladu);
						return 0;
					}
				}
			}
			catch (System.Exception ex)
			{
				m_KomunikatBladu = ex.Message;
				eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "DajMetrykeDanych", "Wyjątek: " + m_KomunikatBladu);
				return 0;
			}
		}

		/// <summary>
		/// Checks one person against the registry by sending a one-entry collection. It returns
		/// true only when the server returns 1 and the first status is 1. Any other answer, a
		/// failed failover or an exception gives false, so false alone does not separate an absent
		/// entry from an error; m_KomunikatBladu is set only in the error cases.
		/// </summary>
		public bool WeryfikacjaRejPESEL(string NazwaProducenta, string NazwaOprogramowania, string WersjaOprogramowania, string PESEL, string Nazwisko, string Imie)
		{
			eLog.kLog.WriteStart(eLog.kLog.kTyp.DEBUG, "WeryfikacjaRejPESEL");
			try
			{
				PUBWEB_Ref.PUBWEBClient pubclient = this.GenerujKlientaWEB();
				if (pubclient == null)
				{
					this.m_KomunikatBladu = "Nie można utworzyć obiektu klienta Web.";
					eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "WeryfikacjaRejPESEL", this.m_KomunikatBladu);
					eLog.kLog.WriteStop(eLog.kLog.kTyp.DEBUG, "WeryfikacjaRejPESEL");
					return false;
				}
				else
				{
					if (!this.Ping(ref pubclient))
					{
						eLog.kLog.WriteInfo(eLog.kLog.kTyp.DEBUG, "WeryfikacjaRejPESEL", "Wystąpił problem z połączeniem z węzłem (następuje próba przełączenia na inny).");
						this.m_AdresUslugi = LosujAdres(this.m_Adresy, m_AdresUslugi);
						if (String.IsNullOrEmpty(this.m_AdresUslugi))
						{
							eLog.kLog.WriteInfo(eLog.kLog.kTyp.DEBUG, "WeryfikacjaRejPESEL", "Przełączenie na inny węzeł nie jest możliwe. Brak węzłów na liście.");
							this.m_KomunikatBladu = "Żaden z aktywnych węzłów nie odpowiada. Sprawdź ustawienia sieciowe lub spróbuj później.";
							return false;
						}
						else
						{
							if (this.m_AdresUslugi.Length > 0)
							{
								pubclient = this.GenerujKlientaWEB();
							}
							if (pubclient == null)
							{
								this.m_KomunikatBladu = "Nie można utworzyć obiektu klienta Web.";
								eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "WeryfikacjaRejPESEL", this.m_KomunikatBladu);
								eLog.kLog.WriteStop(eLog.kLog.kTyp.DEBUG, "WeryfikacjaRejPESEL");
								return false;
							}
							if (!this.Ping(ref pubclient))
							{
								return false;
							}
							else
							{
								eLog.kLog.WriteInfo(eLog.kLog.kTyp.DEBUG, "WeryfikacjaRejPESEL", "Nastąpiło poprawne przełączenie na drugi węzeł.");
								eLog.kLog.WritePar(eLog.kLog.kTyp.DEBUG, "WeryfikacjaRejPESEL", "Adres usługi", this.m_AdresUslugi);
							}
						}
					}

					PUBWEB_Ref.KolekcjaPESEL[] Kolekcja = new PUBWEB_Ref.KolekcjaPESEL[1];
					Kolekcja[0] = new PUBWEB_Ref.KolekcjaPESEL();
					Kolekcja[0].PESEL = PESEL;
					Kolekcja[0].Nazwisko = Nazwisko;
					Kolekcja[0].Imie = Imie;
					PUBWEB_Ref.ArrayOfLong iStatusy = new PUBWEB_Ref.ArrayOfLong();
					int ret = pubclient.WeryfikacjaRejPESEL(NazwaProducenta, NazwaOprogramowania, WersjaOprogramowania, Kolekcja, ref iStatusy);
					bool bPESELwRejestrze = false;
					if (ret == 1 && iStatusy.Count > 0 && iStatusy[0] == 1)
					{
						bPESELwRejestrze = true;
					}
					eLog.kLog.WriteStop(eLog.kLog.kTyp.DEBUG, "WeryfikacjaRejPESEL");
					return bPESELwRejestrze;
				}
			}
			catch (System.Exception ex)
			{
				this.m_KomunikatBladu = ex.Message;
				eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "WeryfikacjaRejPESEL", this.m_KomunikatBladu);
				return false;
			}
		}

		/// <summary>
		/// Sends the collection built by InitPESEL and SetPESEL and returns the server code, with
		/// the per-entry statuses in Statusy. If InitPESEL was never called or received 0, the
		/// array is null, GetLength throws, and the result is -1 with Statusy left null.
		/// </summary>
		public int WeryfikacjaKolekcjiPESEL(string NazwaProducenta, string NazwaOprogramowania, string WersjaOprogramowania, out long[] Statusy)
		{
			eLog.kLog.WriteStart(eLog.kLog.kTyp.DEBUG, "WeryfikacjaKolekcjiPESEL");
			Statusy = null;
			try
			{
				PUBWEB_Ref.PUBWEBClient pubclient = this.GenerujKlientaWEB();
				if (pubclient == null)
				{
					this.m_KomunikatBladu = "Nie można utworzyć obiektu klienta Web.";
					eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "WeryfikacjaKolekcjiPESEL", this.m_KomunikatBladu);
					eLog.kLog.WriteStop(eLog.kLog.kTyp.DEBUG, "WeryfikacjaKolekcjiPESEL");
					return -1;
				}
				else
				{
					if (!this.Ping(ref pubclient))
					{
						eLog.kLog.WriteInfo(eLog.kLog.kTyp.DEBUG, "WeryfikacjaKolekcjiPESEL", "Wystąpił problem z połączeniem z węzłem (następuje próba przełączenia na inny).");
						this.m_AdresUslugi = LosujAdres(this.m_Adresy, m_AdresUslugi);
						if (String.IsNullOrEmpty(this.m_AdresUslugi))
						{
							eLog.kLog.WriteInfo(eLog.kLog.kTyp.DEBUG, "WeryfikacjaKolekcjiPESEL", "Przełączenie na inny węzeł nie jest możliwe. Brak węzłów na liście.");
							this.m_KomunikatBladu = "Żaden z aktywnych węzłów nie odpowiada. Sprawdź ustawienia sieciowe lub spróbuj później.";
							return -1;
						}
						else
						{
							if (this.m_AdresUslugi.Length > 0)
							{
								pubclient = this.GenerujKlientaWEB();
							}
							if (pubclient == null)
							{
								this.m_KomunikatBladu = "Nie można utworzyć obiektu klienta Web.";
								eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "WeryfikacjaKolekcjiPESEL", this.m_KomunikatBladu);
								eLog.kLog.WriteStop(eLog.kLog.kTyp.DEBUG, "WeryfikacjaKolekcjiPESEL");
								return -1;
							}
							if (!this.Ping(ref pubclient))
							{
								return -1;
							}
							else
							{
								eLog.kLog.WriteInfo(eLog.kLog.kTyp.DEBUG, "WeryfikacjaKolekcjiPESEL", "Nastąpiło poprawne przełączenie na drugi węzeł.");
								eLog.kLog.WritePar(eLog.kLog.kTyp.DEBUG, "WeryfikacjaKolekcjiPESEL", "Adres usługi", this.m_AdresUslugi);
							}
						}
					}

					PUBWEB_Ref.KolekcjaPESEL[] Kolekcja = null;
					// size is always positive when the array exists, since InitPESEL creates it
					// only for sizes above 0.
					int size = this.m_KolekcjaPesel.GetLength(0);
					if (size > 0)
					{
						eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.DEBUG, "WeryfikacjaKolekcjiPESEL", "Wielkość kolekcji", Convert.ToString(size));
						Kolekcja = new PUBWEB_Ref.KolekcjaPESEL[size];
						for (int i = 0; i < size; i++)
						{
							Kolekcja[i] = new PUBWEB_Ref.KolekcjaPESEL();
							Kolekcja[i].PESEL = this.m_KolekcjaPesel[i].PESEL;
							Kolekcja[i].Nazwisko = this.m_KolekcjaPesel[i].Nazwisko;
							Kolekcja[i].Imie = this.m_KolekcjaPesel[i].Imie;
						}
					}
					else
					{
						eLog.kLog.WriteWarn(eLog.kLog.kTyp.DEBUG, "WeryfikacjaKolekcjiPESEL", "Kolekcja jest pusta.");
					}

					PUBWEB_Ref.ArrayOfLong iStatusy = new PUBWEB_Ref.ArrayOfLong();

					int ret = pubclient.WeryfikacjaRejPESEL(NazwaProducenta, NazwaOprogramowania, WersjaOprogramowania, Kolekcja, ref iStatusy);
					// Statusy stays null on every early return.
					Statusy = iStatusy.ToArray();
					eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.DEBUG, "WeryfikacjaKolekcjiPESEL", "Ret", Convert.ToString(ret));
					eLog.kLog.WriteStop(eLog.kLog.kTyp.DEBUG, "WeryfikacjaKolekcjiPESEL");
					return ret;
				}
			}
			catch (System.Exception ex)
			{
				m_KomunikatBladu = ex.Message;
				eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "WeryfikacjaKolekcjiPESEL", "Wyjątek: " + m_KomunikatBladu);
				return -1;
			}
		}

		/// <summary>
		/// Sends the ids from InitIdentyfikatory and SetIdentyfikatory with the session id, and
		/// returns the server code with the status bytes in Statusy. Without an earlier
		/// InitIdentyfikatory with a positive size, the loop over the null array throws and -1 is
		/// returned.
		/// </summary>
		public int DajStatusDokumentow(string NazwaProducenta, string NazwaOprogramowania, string WersjaOprogramowania, ref byte[] Statusy)
		{
			eLog.kLog.WriteStart(eLog.kLog.kTyp.DEBUG, "DajStatusDokumentow");
			try
			{
				PUBWEB_Ref.PUBWEBClient pubclient = this.GenerujKlientaWEB();
				if (pubclient == null)
				{
					this.m_KomunikatBladu = "Nie można utworzyć obiektu klienta Web.";
					eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "DajStatusDokumentow", this.m_KomunikatBladu);
					eLog.kLog.WriteStop(eLog.kLog.kTyp.DEBUG, "DajStatusDokumentow");
					return -1;
				}
				else
				{
					if (!this.Ping(ref pubclient))
					{
						eLog.kLog.WriteInfo(eLog.kLog.kTyp.DEBUG, "DajStatusDokumentow", "Wystąpił problem z połączeniem z węzłem (następuje próba przełączenia na inny).");
						this.m_AdresUslugi = LosujAdres(this.m_Adresy, m_AdresUslugi);
						if (String.IsNullOrEmpty(this.m_AdresUslugi))
						{
							eLog.kLog.WriteInfo(eLog.kLog.kTyp.DEBUG, "DajStatusDokumentow", "Przełączenie na inny węzeł nie jest możliwe. Brak węzłów na liście.");
							this.m_KomunikatBladu = "Żaden z aktywnych węzłów nie odpowiada. Sprawdź ustawienia sieciowe lub spróbuj później.";
							return -1;
						}
						else
						{
							if (this.m_AdresUslugi.Length > 0)
							{
								pubclient = this.GenerujKlientaWEB();
							}
							if (pubclient == null)
							{
								this.m_KomunikatBladu = "Nie można utworzyć obiektu klienta Web.";
								eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "DajStatusDokumentow", this.m_KomunikatBladu);
								eLog.kLog.WriteStop(eLog.kLog.kTyp.DEBUG, "DajStatusDokumentow");
								return -1;
							}
							if (!this.Ping(ref pubclient))
							{
								return -1;
							}
							else
							{
								eLog.kLog.WriteInfo(eLog.kLog.kTyp.DEBUG, "DajStatusDokumentow", "Nastąpiło poprawne przełączenie na drugi węzeł.");
								eLog.kLog.WritePar(eLog.kLog.kTyp.DEBUG, "DajStatusDokumentow", "Adres usługi", this.m_AdresUslugi);
							}
						}
					}

					PUBWEB_Ref.ArrayOfString IdentArray = new PUBWEB_Ref.ArrayOfString();
					foreach (string id in this.m_Identyfikatory)
					{
						IdentArray.Add(id);
					}

					int ret = pubclient.DajStatusDokumentow(NazwaProducenta, NazwaOprogramowania, WersjaOprogramowania, this.m_IdentyfikatorSesji, IdentArray, ref Statusy);
					// m_Identyfikatory is rebuilt from the list that was sent.
					this.m_Identyfikatory = IdentArray.ToArray();
					eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.DEBUG, "DajStatusDokumentow", "Ret", Convert.ToString(ret));
					eLog.kLog.WriteStop(eLog.kLog.kTyp.DEBUG, "DajStatusDokumentow");
					return ret;
				}
			}
			catch (System.Exception ex)
			{
				m_KomunikatBladu = ex.Message;
				eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "DajStatusDokumentow", "Wyjątek: " + m_KomunikatBladu);
				return -1;
			}
		}

		/// <summary>
		/// Starts the package download and returns at once; true only means the worker started. It
		/// parses MetrykaDanych, takes the document id and digest from Metryka, builds the package
		/// list and runs m_Downer_DoWork. The caller then polls TrwaPobieranie and DajPostep and
		/// reads CzyDanePobrane. Packages are requested with m_Oswiadczenie, so a signing call or
		/// DajMetrykeDanych must have run first.
		/// </summary>
		public bool RozpocznijPobieranie(string NazwaProducenta, string NazwaOprogramowania, string WersjaOprogramowania, string LokalizacjaPaczekDanych, byte[] MetrykaDanych, out string KomunikatBledu)
		{
			eLog.kLog.WriteStart(eLog.kLog.kTyp.DEBUG, "RozpocznijPobieranie");
			KomunikatBledu = "";
			try
			{
				this.m_bPobieranie = false;
				this.m_bAbort = false;
				this.m_bThError = false;
				this.m_NazwaProducenta = NazwaProducenta;
				this.m_NazwaOprogramowania = NazwaOprogramowania;
				this.m_WersjaOprogramowania = WersjaOprogramowania;

				m_MetrykaDanych = new XmlDocument();
				m_MetrykaDanych.PreserveWhitespace = true;
				XmlTextReader tr = new XmlTextReader(new MemoryStream(MetrykaDanych));
				tr.XmlResolver = null;
				m_MetrykaDanych.Load(tr);

				// GetElementsByTagName matches the qualified name, so only unprefixed Metryka
				// elements are found; if values repeat, the last one wins.
				foreach (XmlNode node in m_MetrykaDanych.GetElementsByTagName("Metryka"))
				{
					foreach (XmlNode node2 in node.ChildNodes)
					{
						if (node2.Name == "IdentyfikatorDokumentu")
						{
							this.m_IdentyfikatorDokumentu = node2.InnerText;
						}
						else
						{
							if (node2.Name == "Skrot")
							{
								this.m_SkrotDokumentu = node2.InnerText;
							}
						}
					}
				}
				this.m_LokalizacjaPaczekDanych = LokalizacjaPaczekDanych;
				this.m_ListaMetrykaDanych = GenerujListePaczek();
				this.m_Downer = new BackgroundWorker();
				this.m_Downer.DoWork += new DoWorkEventHandler(this.m_Downer_DoWork);
				this.m_Downer.WorkerSupportsCancellation = true;
				// The flags are set before RunWorkerAsync, so a poll right after this returns
				// already sees the download running.
				this.m_bPobieranie = true;
				this.m_bComplete = false;
				this.m_Downer.RunWorkerAsync();
				eLog.kLog.WriteStop(eLog.kLog.kTyp.DEBUG, "RozpocznijPobieranie");
				return true;
			}
			catch (System.Exception ex)
			{
				KomunikatBledu = ex.Message;
				eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "RozpocznijPobieranie", "Wyjątek: " + KomunikatBledu);
				return false;
			}
		}

		/// <summary>
		/// One entry per CzescPrzesylki element, in document order, with its Identyfikator and
		/// Skrot children; a missing child leaves that field null. This order is also the order in
		/// which the package bytes are joined in the archive file.
		/// </summary>
		private List<ElementMetrykaDanych> GenerujListePaczek()
		{
			eLog.kLog.WriteStart(eLog.kLog.kTyp.DEBUG, "GenerujListePaczek");
			List<ElementMetrykaDanych> lista = new List<ElementMetrykaDanych>();
			foreach (XmlNode node in this.m_MetrykaDanych.GetElementsByTagName("CzescPrzesylki"))
			{
				ElementMetrykaDanych el = new ElementMetrykaDanych();
				foreach (XmlNode node2 in node.ChildNodes)
				{
					if (node2.Name == "Identyfikator")
					{
						el.identyfikator = node2.InnerText;
					}
					else
					{
						if (node2.Name == "Skrot")
						{
							el.skrot = node2.InnerText;
						}
					}
				}
				lista.Add(el);
			}
			eLog.kLog.WriteStop(eLog.kLog.kTyp.DEBUG, "GenerujListePaczek");
			return lista;
		}

		/// <summary>
		/// Fetches one package with the stored declaration, compares its m_Uzal digest with the one
		/// from the metadata, and appends the bytes to str. Codes 0 and -1 to -4, or a digest
		/// mismatch, throw and end the whole download, and an empty package is only logged. There
		/// is no echo check or failover here, so a node failure throws out to the worker's catch.
		/// </summary>
		private void DajPaczke(string IdentyfikatorPaczki, string skrot, string NazwaDocelowa, FileStream str)
		{
			eLog.kLog.WriteStart(eLog.kLog.kTyp.DEBUG, "DajPaczke");
			if (m_Uzal == null)
			{
				this.m_KomunikatBladu = "Nie zainicjowano modułu UZAL. Wykonaj metodę UstawParametry (wskaż poprawny plik konfiguracji).";
				throw new System.Exception(m_KomunikatBladu);
			}
			PUBWEB_Ref.PUBWEBClient pubclient = this.GenerujKlientaWEB();
			if (pubclient == null)
			{
				this.m_KomunikatBladu = "Nie można utworzyć obiektu klienta Web.";
				eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "DajPaczke", this.m_KomunikatBladu);
				eLog.kLog.WriteStop(eLog.kLog.kTyp.DEBUG, "DajPaczke");
			}
			else
			{
				byte[] paczka = null;
				String typzwrotny = null;
				int ret = pubclient.DajPaczke_XI(this.m_NazwaProducenta, this.m_NazwaOprogramowania, this.m_WersjaOprogramowania, this.m_Oswiadczenie, IdentyfikatorPaczki, ref paczka, ref typzwrotny);
				eLog.kLog.WriteInfoPar(eLog.kLog.kTyp.DEBUG, "DajPaczke", "Ret", Convert.ToString(ret));
				m_RetPaczka = ret;
				if (ret == 0)
				{
					this.m_KomunikatBladu = "Błędne oświadczenie w zakresie zgodności ze schematem lub podpisem.";
					eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "DajPaczke", this.m_KomunikatBladu);
					throw new System.Exception(m_KomunikatBladu);
				}
				if (ret == -1)
				{
					this.m_KomunikatBladu = "Podano błędną wartość uwierzytelnienia.";
					eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "DajPaczke", this.m_KomunikatBladu);
					throw new System.Exception(m_KomunikatBladu);
				}
				if (ret == -2)
				{
					this.m_KomunikatBladu = "Brak danych do odbioru.";
					eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "DajPaczke", this.m_KomunikatBladu);
					throw new System.Exception(m_KomunikatBladu);
				}
				if (ret == -3)
				{
					this.m_KomunikatBladu = "Przekroczono maksymalną liczbę uwierzytelnienia.";
					eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "DajPaczke", this.m_KomunikatBladu);
					throw new System.Exception(m_KomunikatBladu);
				}
				if (ret == -4)
				{
					this.m_KomunikatBladu = "Błąd systemu uniemożliwiajacy wydanie danych na podstawie dostarczonego oświadczenia.";
					eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "DajPaczke", this.m_KomunikatBladu);
					throw new System.Exception(m_KomunikatBladu);
				}

				if (paczka != null && paczka.GetLength(0) > 0)
				{
					//check skrot
					string skrotPaczki;

					// The digest strings must match exactly, so the metadata value has to be in
					// the same algorithm and text form that m_Skrot produces.
					m_Uzal.UZAL_DajSkrot(m_Skrot, paczka, out skrotPaczki);

					if (skrotPaczki != skrot)
					{
						this.m_KomunikatBladu = "Skrót paczki jest niezgodny z zapisanym w metryce.";
						eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "DajPaczke", this.m_KomunikatBladu);
						throw new System.Exception(m_KomunikatBladu);
					}
					if (str != null)
					{
						// The writer is left open because closing it would close the shared file
						// stream; each package is appended at the current end of the file.
						BinaryWriter w = new BinaryWriter(str);
						w.Write(paczka, 0, paczka.GetLength(0));
					}
				}
				else
				{
					eLog.kLog.WriteError(eLog.kLog.kTyp.DEBUG, "DajPaczke", ("Pusty bufor wyjściowy."));
				}
				eLog.kLog.WriteStop(eLog.kLog.kTyp.DEBUG, "DajPaczke");
			}
		}

		/// <summary>
		/// Runs on the worker thread: joins all packages into one archive file, extracts it into
		/// m_LokalizacjaPaczekDanych, deletes the archive and records the last extracted path. It
		/// reports only through fields. Any exception, a user abort included, sets m_bThError and
		/// m_ThError and clears m_bPobieranie instead of reaching the BackgroundWorker.
		/// </summary>
		private void m_Downer_DoWork(object sender, DoWorkEventArgs e)
		{
			eLog.kLog.WriteStart(eLog.kLog.kTyp.THREAD, "[Wątek]");

			string packName;
			try
			{
				packName = Path.Combine(this.m_LokalizacjaPaczekDanych, this.m_IdentyfikatorDokumentu + ".zip");
				int n = 0;
				// Finds a free name: for id X it tries X.zip, then X0.zip, X1.zip and so on until
				// one does not exist.
				while (File.Exists(packName))
				{
					packName = Path.Combine(this.m_LokalizacjaPaczekDanych, this.m_IdentyfikatorDokumentu + Convert.ToString(n) + ".zip");
					n++;
				}
				FileStream pack = File.Create(packName);

				int max = this.m_ListaMetrykaDanych.Count;
				int n2 = 0;
				this.m_Postep = 0;

				foreach (ElementMetrykaDanych elem in this.m_ListaMetrykaDanych)
				{
					// The abort flag is read only between packages, so a request in progress
					// finishes first; the partial archive is closed and deleted before the throw.
					if (this.m_bAbort)
					{
						pack.Close();
						File.Delete(packName);
						throw new Exception("Pobieranie przerwane przez użytkownika.");
					}
					this.m_IdPaczki = elem.identyfikator;
					DajPaczke(elem.identyfikator, elem.skrot, packName, pack);
					n2++;
					// Integer percent: with 3 packages it goes 33, 66, 100. An empty list never
					// enters the loop, so max is never 0 here.
					this.m_Postep = n2 * 100 / max;
				}

				pack.Close();

				//rozpakowanie paczki:
				int numb = 0;
				string filename = null;

				if (File.Exists(packName))
				{
					string packtoDel = packName;
					ICSharpCode.SharpZipLib.Zip.ZipFile zf = null;
					try
					{
						zf = new ICSharpCode.SharpZipLib.Zip.ZipFile(packName);

						foreach (ICSharpCode.SharpZipLib.Zip.ZipEntry ze in zf)
						{
							if (ze.IsFile)
							{
								String name = ze.Name;
								byte[] buffer = new byte[4096];
								Stream strfile = zf.GetInputStream(ze);
								filename = Path.Combine(this.m_LokalizacjaPaczekDanych, name);
								// Rejects any entry whose resolved path would leave the target
								// folder, such as names with parent-folder parts or absolute
								// paths; the whole extraction then fails, and files written before
								// remain.
								if (!CzyWewnatrzKatalogu(filename, this.m_LokalizacjaPaczekDanych))
								{
									throw new Exception("Niepoprawna nazwa pliku w archiwum: " + name);
								}
								string dirname = Path.GetDirectoryName(filename);
								// Creates the subfolders named inside the archive before writing
								// the file.
								Directory.CreateDirectory(dirname);

								using (FileStream streamWriter = File.Create(filename))
								{
									ICSharpCode.SharpZipLib.Core.StreamUtils.Copy(strfile, streamWriter, buffer);
									streamWriter.Close();
								}
								this.m_Postep = 100;
							}
						}
					}
					catch (System.Exception ex)
					{
						throw new Exception("Błąd w czasie rozpakowywania archiwum ZIP.", ex);
					}
					finally
					{
						if (zf != null)
						{
							// IsStreamOwner makes Close release the archive file so that it can be
							// deleted; a failed delete is ignored.
							zf.IsStreamOwner = true;
							zf.Close();
						}
						if (packtoDel.Length > 0 && File.Exists(packtoDel))
						{
							try
							{
								File.Delete(packtoDel);
							}
							catch
							{ }
						}
					}

				}

				// filename is the last file extracted, or null when the archive held no files.
				this.m_LokalizacjaPliku = filename;

				this.m_bPobieranie = false;
				this.m_bComplete = true;

				eLog.kLog.WriteStop(eLog.kLog.kTyp.THREAD, "[Wątek]");
			}
			catch (System.Exception ex)
			{
				this.m_bPobieranie = false;
				this.m_bComplete = true;
				this.m_bThError = true;
				// With m_OstURL empty, the message names no resource and only carries the
				// exception text.
				if (ex.Message.Length > 0)
				{
					if (this.m_OstURL.Length > 0)
					{
						this.m_ThError = "Błąd pobierania pliku z zasobu: " + this.m_OstURL + ". Wyjątek wewn.: " + ex.Message;
					}
					else
					{
						this.m_ThError = "Błąd pobierania pliku. Wyjątek wewn.: " + ex.Message;
					}
				}
				else
				{
					this.m_ThError = "Błąd w trakcie pobierania plików.";
				}
				eLog.kLog.WriteError(eLog.kLog.kTyp.THREAD, "[Wątek]", "Wyjątek: " + this.m_ThError);
			}
		}

		/// <summary>
		/// True when sciezka, fully resolved, lies inside katalog, ignoring case; an empty katalog
		/// means the current directory, which is where Path.Combine with an empty folder resolves.
		/// The separator appended to the base keeps a sibling from matching: with base C:\dane,
		/// C:\dane2\x.txt fails and C:\dane\sub\x.txt passes, while C:\dane\..\x.txt resolves to
		/// C:\x.txt and fails.
		/// </summary>
		private static bool CzyWewnatrzKatalogu(string sciezka, string katalog)
		{
			string baza = String.IsNullOrEmpty(katalog) ? Directory.GetCurrentDirectory() : Path.GetFullPath(katalog);
			if (!baza.EndsWith(Path.DirectorySeparatorChar.ToString()))
			{
				baza += Path.DirectorySeparatorChar;
			}
			string pelna = Path.GetFullPath(sciezka);
			return pelna.StartsWith(baza, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Sets m_bAbort, waits one second and then calls CancelAsync; the worker stops on the
		/// flag, which it checks between packages. RozpocznijPobieranie must have run, since
		/// m_Downer is null until then.
		/// </summary>
		public void PrzerwijPobieranie()
		{
			eLog.kLog.WriteStart(eLog.kLog.kTyp.THREAD, "PrzerwijPobieranie");
			this.m_bAbort = true;
			Thread.Sleep(0x3e8);
			this.m_Downer.CancelAsync();
			eLog.kLog.WriteStop(eLog.kLog.kTyp.THREAD, "PrzerwijPobieranie");
		}

		/// <summary>
		/// The 10 ms sleep keeps a tight polling loop in the caller from spinning. While the worker
		/// runs it returns true with an empty message; afterwards it returns false with m_ThError
		/// as the message.
		/// </summary>
		public bool TrwaPobieranie(out string KomunikatBledu)
		{
			Thread.Sleep(10);
			if (this.m_bPobieranie)
			{
				KomunikatBledu = "";
				return true;
			}
			else
			{
				KomunikatBledu = this.m_ThError;
				return false;
			}
		}

		/// <summary>
		/// Returns the id of the package in progress and the overall percent, read without locking
		/// from fields the worker writes.
		/// </summary>
		public void DajPostep(out string idPaczki, out int PostepWszystkich)
		{
			idPaczki = m_IdPaczki;
			PostepWszystkich = this.m_Postep;
		}

		/// <summary>
		/// Use after TrwaPobieranie turns false: returns false with the worker's error text when it
		/// failed, otherwise true with the path of the last extracted file. Called while the worker
		/// still runs, it returns true with whatever path is stored.
		/// </summary>
		public bool CzyDanePobrane(out string LokalizacjaPliku, out string KomunikatBladu)
		{
			eLog.kLog.WriteStart(eLog.kLog.kTyp.THREAD, "CzyDanePobrane");
			KomunikatBladu = "";
			LokalizacjaPliku = this.m_LokalizacjaPliku;
			if (m_bThError)
			{
				KomunikatBladu = this.m_ThError;
			}
			eLog.kLog.WriteStop(eLog.kLog.kTyp.THREAD, "CzyDanePobrane");
			if (m_bThError)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// One package listed in the metadata: the id sent in the request and the digest the
		/// downloaded bytes must match.
		/// </summary>
		public class ElementMetrykaDanych
		{
			public string identyfikator;
			public string skrot;
		}

		/// <summary>
		/// A struct held in arrays: the Set methods assign through the array element, so changes
		/// land in the array, whereas copying an element to a local first would change only the
		/// copy.
		/// </summary>
		public struct Ubezpieczeni
		{
			public string Identyfikator;
			public string ZnacznikCzasu;
			public string PESEL;
			public string NIP;
			public string RODZDOK;
			public string SERIANRDOK;
			public string NAZWISKO;
			public string IMIEPIERWSZE;
			public string DATAURODZ;
		}

		/// <summary>
		/// One Komplety entry, copied to the service type and hashed into the session id.
		/// </summary>
		public struct Komplety
		{
			public string PrzedzialId;
			public string Okres;
			public string ZnacznikCzasu;
		}

		/// <summary>
		/// One entry of the collection sent by WeryfikacjaKolekcjiPESEL.
		/// </summary>
		public struct KolPESEL
		{
			public string PESEL;
			public string Nazwisko;
			public string Imie;
		}
	}
}
