/*
 * Declares a two-step signing contract: settings are write-only, a digest yields bytes to encrypt,
 * and ciphertext yields the signature.
 */
namespace BriroZa
{
	public interface IPodpisKrokowy
	{
		byte[] Certyfikat { set; }
		CryptAlgorithm AlgorytmSzyfru { set; }
		DigestAlorithms.DigestAlgorithm AlgorytmSkrotu { set; }
		string PlikNazwa { set; }
		string TSPAdres { set; }


		byte[] DaneDoZaszyfrowania(byte[] skrot);
		byte[] Podpis(byte[] szyfrogram);
	}

	public enum CryptAlgorithm {
		RSA, ECDSA
	}

}
