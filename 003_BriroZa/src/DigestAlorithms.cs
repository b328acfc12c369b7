/*
 * Converts among five digest choices (an enum, dotted OID strings and XML-signature algorithm
 * URIs) and computes digests with BouncyCastle, all through stateless static methods. The enum is
 * the pivot: GetOID and GetAlgForOid map to and from OIDs and throw on anything unknown, while
 * GetDigestAlgorithmName and GetDigestAlgorithm map to and from URIs and fall back to SHA-1
 * instead of throwing. The ComputeHash overloads hash either a whole byte array or a stream read
 * in chunks, rewinding the stream before and after reading. The ComputeSHA3Hash overloads do the
 * same for SHA-3 with a caller-chosen bit length, but the stream overload never rewinds.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;


namespace BriroZa
{
	/// <summary>
	/// Klasa obsługująca algorytmy kodujące wybrane z obszaru [PKCS]
	/// </summary>
	public class DigestAlorithms
	{

		/// <summary>
		/// Wybierane algorytmy skrótu
		/// </summary>
		public enum DigestAlgorithm
		{
			//--- Obsługa algorytmów SHA operujących tylko na bajtach ---
			SHA1 = 0,
			SHA224 = 1,
			SHA256 = 2,
			SHA384 = 3,
			SHA512 = 4,
		}


		/// <summary>
		/// URI strings paired one to one with the enum members; DigestMethod stores and validates
		/// its Algorithm text against exactly these five values.
		/// </summary>
		public const string SHA1 = "http://www.w3.org/2000/09/xmldsig#sha1";
		public const string SHA224 = "http://www.w3.org/2001/04/xmlenc#sha224";
		public const string SHA256 = "http://www.w3.org/2001/04/xmlenc#sha256";
		public const string SHA384 = "http://www.w3.org/2001/04/xmlenc#sha384";
		public const string SHA512 = "http://www.w3.org/2001/04/xmlenc#sha512";
				
		/// <summary>
		/// Metoda zwracająca OID (w postaci tekstowej) dla algorytmu dig
		/// </summary>
		/// <param name="alg">Algorytm skrótu</param>
		/// <returns>OID dla podanego algorytmu</returns>
		public static string GetOID(DigestAlorithms.DigestAlgorithm alg)
		{
			// Values outside the five named members (possible through a cast) fall out of the
			// switch to the throw below.
			switch (alg)
			{
				case DigestAlorithms.DigestAlgorithm.SHA1:
					return "1.3.14.3.2.26";
				case DigestAlorithms.DigestAlgorithm.SHA224:
					return "2.16.840.1.101.3.4.2.4";
				case DigestAlorithms.DigestAlgorithm.SHA256:
					return "2.16.840.1.101.3.4.2.1";
				case DigestAlorithms.DigestAlgorithm.SHA384:
					return "2.16.840.1.101.3.4.2.2";
				case DigestAlorithms.DigestAlgorithm.SHA512:
					return "2.16.840.1.101.3.4.2.3";
			}
			throw new Exception("Nieznany algorytm skrótu.");
		}

		/// <summary>
		/// Zwraca enumerač algorytmu obliczania skrótu dla podanego identyfikatora OID
		/// </summary>
		/// <param name="oid">Identyfikator OID algorytmu skrótu</param>
		/// <returns>Enumerator algorytmu skrótu</returns>
		public static DigestAlorithms.DigestAlgorithm GetAlgForOid(string oid)
		{
			// Matching is exact and case-sensitive, so an OID with extra spaces or a null string
			// reaches the default branch and throws.
			switch (oid)
			{
				case "1.3.14.3.2.26":
					return DigestAlorithms.DigestAlgorithm.SHA1;
				case "2.16.840.1.101.3.4.2.4":
					return DigestAlorithms.DigestAlgorithm.SHA224;
				case "2.16.840.1.101.3.4.2.1":
					return DigestAlorithms.DigestAlgorithm.SHA256;
				case "2.16.840.1.101.3.4.2.2":
					return DigestAlorithms.DigestAlgorithm.SHA384;
				case "2.16.840.1.101.3.4.2.3":
					return DigestAlorithms.DigestAlgorithm.SHA512;
				default:
					throw new Exception("Nieznany algorytm skrótu.");
			}
		}

		/// <summary>
		/// Metoda zwraca URN dla danego algorytmu skrótu
		/// </summary>
		/// <param name="Algorithm">Wybrany algorytm</param>
		/// <returns>URN dla danego algorytmu</returns>
		public static string GetDigestAlgorithmName(DigestAlorithms.DigestAlgorithm Algorithm)
		{
			// Starting from the SHA-1 URI means an enum value outside the five members silently
			// yields SHA-1 rather than an error.
			string sReturn = DigestAlorithms.SHA1;
			if (Algorithm == DigestAlorithms.DigestAlgorithm.SHA1)
				sReturn = DigestAlorithms.SHA1;
			else if (Algorithm == DigestAlorithms.DigestAlgorithm.SHA224)
				sReturn = DigestAlorithms.SHA224;
			else if (Algorithm == DigestAlorithms.DigestAlgorithm.SHA256)
				sReturn = DigestAlorithms.SHA256;
			else if (Algorithm == DigestAlorithms.DigestAlgorithm.SHA384)
				sReturn = DigestAlorithms.SHA384;
			else if (Algorithm == DigestAlorithms.DigestAlgorithm.SHA512)
				sReturn = DigestAlorithms.SHA512;
			return sReturn;
		}

		/// <summary>
		/// Metoda konwertuje URN na odpowiedni algorytm skrótu
		/// </summary>
		/// <param name="sAlgorithm">Algorytm w postaci URI</param>
		/// <returns>Algorytm skrótu</returns>
		public static DigestAlorithms.DigestAlgorithm GetDigestAlgorithm(string sAlgorithm)
		{
			// Unlike GetAlgForOid this never throws: a null, empty or unrecognised URI returns
			// SHA-1, so callers cannot tell a real SHA-1 URI from a bad one.
			DigestAlorithms.DigestAlgorithm dgRet = DigestAlorithms.DigestAlgorithm.SHA1;
			if (sAlgorithm == DigestAlorithms.SHA1)
				dgRet = DigestAlorithms.DigestAlgorithm.SHA1;
			else if (sAlgorithm == DigestAlorithms.SHA224)
				dgRet = DigestAlorithms.DigestAlgorithm.SHA224;
			else if (sAlgorithm == DigestAlorithms.SHA256)
				dgRet = DigestAlorithms.DigestAlgorithm.SHA256;
			else if (sAlgorithm == DigestAlorithms.SHA384)
				dgRet = DigestAlorithms.DigestAlgorithm.SHA384;
			else if (sAlgorithm == DigestAlorithms.SHA512)
				dgRet = DigestAlorithms.DigestAlgorithm.SHA512;
			return dgRet;
		}

		/// <summary>
		/// Wyliczenie kodu typu [Hash]
		/// </summary>
		/// <param name="alg">Wybrany algorytm</param>
		/// <param name="msg">Wiadomość</param>
		/// <returns>Kod typu [Hash]</returns>
		public static byte[] ComputeHash(DigestAlorithms.DigestAlgorithm alg, byte[] msg)
		{
			// A null msg fails at msg.Length with a NullReferenceException; an empty array is
			// valid and gives the digest of zero bytes.
			byte[] tmp = null;

			// Each branch follows the same sequence: feed all bytes with BlockUpdate, size the
			// output from GetDigestSize, then DoFinal writes the digest and resets the digest
			// object. For SHA256 the size is 32, so the result is a 32-byte array (44 characters
			// once Base64-encoded).
			if (alg == DigestAlorithms.DigestAlgorithm.SHA1)
			{
				Sha1Digest dig = new Sha1Digest();
				dig.BlockUpdate(msg, 0, msg.Length);
				int size = dig.GetDigestSize();
				if (size > 0)
				{
					tmp = new byte[size];
					dig.DoFinal(tmp, 0);
				}
			}
			else if (alg == DigestAlorithms.DigestAlgorithm.SHA224)
			{
				Sha224Digest dig = new Sha224Digest();
				dig.BlockUpdate(msg, 0, msg.Length);
				int size = dig.GetDigestSize();
				if (size > 0)
				{
					tmp = new byte[size];
					dig.DoFinal(tmp, 0);
				}
			}
			else if (alg == DigestAlorithms.DigestAlgorithm.SHA256)
			{
				Sha256Digest dig = new Sha256Digest();
				dig.BlockUpdate(msg, 0, msg.Length);
				int size = dig.GetDigestSize();
				if (size > 0)
				{
					tmp = new byte[size];
					dig.DoFinal(tmp, 0);
				}
			}
			else if (alg == DigestAlorithms.DigestAlgorithm.SHA384)
			{
				Sha384Digest dig = new Sha384Digest();
				dig.BlockUpdate(msg, 0, msg.Length);
				int size = dig.GetDigestSize();
				if (size > 0)
				{
					tmp = new byte[size];
					dig.DoFinal(tmp, 0);
				}
			}
			else if (alg == DigestAlorithms.DigestAlgorithm.SHA512)
			{
				Sha512Digest dig = new Sha512Digest();
				dig.BlockUpdate(msg, 0, msg.Length);
				int size = dig.GetDigestSize();
				if (size > 0)
				{
					tmp = new byte[size];
					dig.DoFinal(tmp, 0);
				}
			}
			else
				throw new Exception("Nieznany algorytm skrótu.");

			return tmp;
		}

		/// <summary>
		/// Metoda obliczająca skrót dla strumienia
		/// </summary>
		/// <param name="alg">Algorytm skrótu</param>
		/// <param name="str">Strumień</param>
		/// <param name="BufLen">Rozmiar buforu</param>
		/// <returns>Tablica danych binarnych</returns>
		public static byte[] ComputeHash(DigestAlorithms.DigestAlgorithm alg, Stream str, int BufLen)
		{
			// Rewinds first so the whole stream is hashed even if the caller left it mid-way; on a
			// stream that cannot seek, the exception is swallowed and hashing starts at the
			// current position.
			DigestAlorithms.ZeroPosStream(str);
			// A zero or negative buffer length would make the loop condition meaningless, so it is
			// replaced by 4096.
			if (BufLen <= 0)
				BufLen = 4096;
			// The reader is never disposed, because disposing a BinaryReader also closes the
			// caller's stream.
			System.IO.BinaryReader br = new System.IO.BinaryReader(str);

			byte[] tmp = null;
			byte[] msg = null;
			if (alg == DigestAlorithms.DigestAlgorithm.SHA1)
			{
				Sha1Digest dig = new Sha1Digest();
				// ReadBytes returns fewer bytes than asked only at the end, so a short chunk stops
				// the loop. With 10000 bytes and BufLen 4096 the reads are 4096, 4096 and 1808;
				// with exactly 8192 bytes a final empty read is fed, which does not change the
				// digest.
				do
				{
					msg = br.ReadBytes(BufLen);
					dig.BlockUpdate(msg, 0, msg.Length);
				}
				while (msg.Length == BufLen);
				
				int size = dig.GetDigestSize();
				if (size > 0)
				{
					tmp = new byte[size];
					dig.DoFinal(tmp, 0);
				}
			}
			else if (alg == DigestAlorithms.DigestAlgorithm.SHA224)
			{
				Sha224Digest dig = new Sha224Digest();
				do
				{
					msg = br.ReadBytes(BufLen);
					dig.BlockUpdate(msg, 0, msg.Length);
				}
				while (msg.Length == BufLen);

				int size = dig.GetDigestSize();
				if (size > 0)
				{
					tmp = new byte[size];
					dig.DoFinal(tmp, 0);
				}
			}
			else if (alg == DigestAlorithms.DigestAlgorithm.SHA256)
			{
				Sha256Digest dig = new Sha256Digest();
				do
				{
					msg = br.ReadBytes(BufLen);
					dig.BlockUpdate(msg, 0, msg.Length);
				}
				while (msg.Length == BufLen);
				
				int size = dig.GetDigestSize();
				if (size > 0)
				{
					tmp = new byte[size];
					dig.DoFinal(tmp, 0);
				}
			}
			else if (alg == DigestAlorithms.DigestAlgorithm.SHA384)
			{
				Sha384Digest dig = new Sha384Digest();
				do
				{
					msg = br.ReadBytes(BufLen);
					dig.BlockUpdate(msg, 0, msg.Length);
				}
				while (msg.Length == BufLen);

				int size = dig.GetDigestSize();
				if (size > 0)
				{
					tmp = new byte[size];
					dig.DoFinal(tmp, 0);
				}
			}
			else if (alg == DigestAlorithms.DigestAlgorithm.SHA512)
			{
				Sha512Digest dig = new Sha512Digest();
				do
				{
					msg = br.ReadBytes(BufLen);
					dig.BlockUpdate(msg, 0, msg.Length);
				}
				while (msg.Length == BufLen);

				int size = dig.GetDigestSize();
				if (size > 0)
				{
					tmp = new byte[size];
					dig.DoFinal(tmp, 0);
				}
			}
			else
			{
				// The stream is rewound even on the error path so the caller finds it at the
				// start.
				DigestAlorithms.ZeroPosStream(str);
				throw new Exception("Nieznany algorytm skrótu.");
			}
			// Leaves the stream at position 0 for the next reader.
			DigestAlorithms.ZeroPosStream(str);
			return tmp;
		}

		/// <summary>
		/// Metoda ustawiająca pozycję strumienia na 0
		/// </summary>
		/// <param name="str">Strumień</param>
		private static void ZeroPosStream(Stream str)
		{
			// Reading Position or seeking throws on non-seekable streams; the empty catch keeps
			// hashing going from wherever the stream stands.
			try
			{
				// Skips the seek when the stream is already at the start.
				if (str.Position != 0)
				{
					str.Seek(0, SeekOrigin.Begin);
				}
			}
			catch { }
		}

		/// <summary>
		/// Wyliczenie kodu typu [Hash]
		/// </summary>
		/// <param name="bitLen">Długość skrótu</param>
		/// <param name="msg">Wiadomość</param>
		/// <returns>Kod typu [Hash]</returns>
		public static byte[] ComputeSHA3Hash(int bitLen, byte[] msg)
		{
			byte[] tmp = null;

			Sha3Digest dig;
			// A non-positive bitLen selects the parameterless Sha3Digest constructor and so the
			// library's default output length.
			if (bitLen > 0)
				dig = new Sha3Digest(bitLen);
			else
				dig = new Sha3Digest();
			// As in ComputeHash, a null msg throws here; the output size follows the chosen bit
			// length, for example 512 bits gives 64 bytes.
			dig.BlockUpdate(msg, 0, msg.Length);
			int size = dig.GetDigestSize();
			if (size > 0)
			{
				tmp = new byte[size];
				dig.DoFinal(tmp, 0);
			}

			return tmp;
		}

		/// <summary>
		/// Metoda obliczająca skrót dla danych ze strumienia
		/// </summary>
		/// <param name="bitLen">Długość skrótu</param>
		/// <param name="str">Strumień</param>
		/// <param name="BufLen">Rozmiar buforu</param>
		/// <returns>Tablica danych binarnych</returns>
		public static byte[] ComputeSHA3Hash(int bitLen, Stream str, int BufLen)
		{
			// Unlike the SHA-2 stream overload, this one never rewinds, so it hashes from the
			// stream's current position and leaves it at the end.
			if (BufLen <= 0)
				BufLen = 4096;
			// Not disposed, so the caller's stream stays open.
			System.IO.BinaryReader br = new System.IO.BinaryReader(str);

			byte[] tmp = null;
			byte[] msg = null;
			Sha3Digest dig;
			if (bitLen > 0)
				dig = new Sha3Digest(bitLen);
			else
				dig = new Sha3Digest();
			// Same short-read termination as in ComputeHash: the loop ends on the first chunk
			// shorter than BufLen, including an empty one.
			do
			{
				msg = br.ReadBytes(BufLen);
				dig.BlockUpdate(msg, 0, msg.Length);
			}
			while (msg.Length == BufLen);
				
			int size = dig.GetDigestSize();
			if (size > 0)
			{
				tmp = new byte[size];
				dig.DoFinal(tmp, 0);
			}

			return tmp;
		}
	}
}
