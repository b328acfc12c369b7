/*
 * Signs a precomputed digest with RSA or ECDSA through one of three key sources picked by static
 * mode flags: the Windows CryptoAPI certificate, a PKCS#11 token library, or a PKCS#12 file read
 * with BouncyCastle. Sign and SignNoDec dispatch on algorithm and mode; the PKCS#11 path loads the
 * library, finds the token holding a certificate with SignCertificate's thumbprint, logs in with a
 * cached or prompted PIN and signs, falling back to a slot-choosing dialog when nothing matches.
 * DecodeECDSA and EncodeECDSA convert ECDSA results between DER and fixed-width r||s. The PIN,
 * modes and cancel flag are static, shared by every instance. SHA-2 RSA signature descriptions and
 * a namespace-aware XPath transform follow.
 */
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Asn1;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Security;
using System.Text;
using System.Windows.Forms;
using System.Net;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Xml;



using System.Security.Cryptography.X509Certificates;

using Net.Pkcs11Interop.HighLevelAPI;
using Net.Pkcs11Interop.Common;


namespace BriroZa
{
	/// <summary>
	/// Holds the signing certificate and, for PKCS#12 ECDSA, the BouncyCastle private key; PKCS#11
	/// state lives only for the length of one SignviaP11 call.
	/// </summary>
	public class KeyAccess
	{
		/// <summary>
		/// The .NET view of the signing certificate; FindSlot matches token certificates against
		/// its Thumbprint, and SignRSAviaMCAPI signs with its private key.
		/// </summary>
		private X509Certificate2 xSignCertificate;
		/// <summary>
		/// Slots whose token answered GetTokenInfo; rebuilt by ListTokens and emptied by
		/// ClearSlots.
		/// </summary>
		private List<Slot> slotLST;
		/// <summary>
		/// The loaded PKCS#11 library, created by InitSlots and disposed by ClearSlots.
		/// </summary>
		Pkcs11 pkcs11;

		public X509Certificate2 SignCertificate
		{
			get { return xSignCertificate; }
			// Setting the certificate also refreshes BCSignCertificate, so both views describe the
			// same certificate.
			set
			{
				xSignCertificate = value;
				BCSignCertificate = Org.BouncyCastle.Security.DotNetUtilities.FromX509Certificate(xSignCertificate);
			}
		}

		public Org.BouncyCastle.X509.X509Certificate BCSignCertificate;
		/// <summary>
		/// Set only by LoadECDSAP12PrivateKey; SignECDSAviaP12 casts it to an EC private key.
		/// </summary>
		public Org.BouncyCastle.Crypto.AsymmetricKeyParameter P12privKey;

		/// <summary>
		/// Cached PIN shared by all instances: GetPIN fills it, SignviaP11 reuses it instead of
		/// prompting, the CryptoAPI path passes it as the key password, and a PIN refused by the
		/// token clears it.
		/// </summary>
		public static SecureString sPIN = null;

		public enum KeyAccessMode { MSCAPI = 0, PKCS11 = 1, PKCS12 = 2 };
		/// <summary>
		/// Process-wide choice of key source per algorithm, read on every Sign and SignNoDec call.
		/// </summary>
		public static KeyAccessMode ModeRSA = KeyAccessMode.MSCAPI;
		public static KeyAccessMode ModeECDSA = KeyAccessMode.PKCS11;

		/// <summary>
		/// When true, SignRSAviaMCAPI leaves CspParameters.KeyNumber at its default instead of
		/// copying it from the certificate's key.
		/// </summary>
		public static bool bDisableKeyNumber = false;
		/// <summary>
		/// Path of the PKCS#11 library; SignviaP11 throws when it is empty or the file does not
		/// exist.
		/// </summary>
		public static string sPkcs11LibPath = null;

		public KeyAccess()
		{
			bCanceled = false;
		}

		/// <summary>
		/// Static, so the constructor's reset clears it for every instance; SignviaP11 sets it only
		/// when the slot dialog is dismissed without OK.
		/// </summary>
		public static bool bCanceled = false;

		/// <summary>
		/// toSig is already a digest of alg. RSA keys from a PKCS#12 file are loaded into
		/// xSignCertificate by LoadRSAP12PrivateKey, so the PKCS12 RSA mode takes the same
		/// CryptoAPI path as MSCAPI. An algorithm or mode that matches no branch returns null.
		/// </summary>
		public byte[] Sign(byte[] toSig, DigestAlorithms.DigestAlgorithm alg, CryptAlgorithm calg)
		{
			if (calg == CryptAlgorithm.RSA)
			{
				if (ModeRSA == KeyAccessMode.MSCAPI)
				{
					return SignRSAviaMCAPI(toSig, alg);
				}
				else if (ModeRSA == KeyAccessMode.PKCS11)
				{
					return SignviaP11(toSig, alg, calg, false);
				}
				else if (ModeRSA == KeyAccessMode.PKCS12)
				{
					return SignRSAviaMCAPI(toSig, alg);
				}
			}
			else if (calg == CryptAlgorithm.ECDSA)
			{
				if (ModeECDSA == KeyAccessMode.MSCAPI)
				{
					return SignECSDAviaMCAPI(toSig, alg);
				}
				else if (ModeECDSA == KeyAccessMode.PKCS11)
				{
					return SignviaP11(toSig, alg, calg, false);
				}
				else if (ModeECDSA == KeyAccessMode.PKCS12)
				{
					// With bNoDec false the P12 result is fixed-width r||s, each half padded to
					// the curve order size.
					return SignECDSAviaP12(toSig, alg, false);
				}
			}
			return null;
		}


		/// <summary>
		/// Same dispatch as Sign except that the ECDSA PKCS#11 and PKCS#12 branches pass bNoDec
		/// true, giving a DER SEQUENCE of r and s instead of raw r||s; RSA results are identical.
		/// </summary>
		public byte[] SignNoDec(byte[] toSig, DigestAlorithms.DigestAlgorithm alg, CryptAlgorithm calg)
		{
			if (calg == CryptAlgorithm.RSA)
			{
				if (ModeRSA == KeyAccessMode.MSCAPI)
				{
					return SignRSAviaMCAPI(toSig, alg);
				}
				else if (ModeRSA == KeyAccessMode.PKCS11)
				{
					return SignviaP11(toSig, alg, calg, false);
				}
				else if (ModeRSA == KeyAccessMode.PKCS12)
				{
					return SignRSAviaMCAPI(toSig, alg);
				}
			}
			else if (calg == CryptAlgorithm.ECDSA)
			{
				if (ModeECDSA == KeyAccessMode.MSCAPI)
				{
					return SignECSDAviaMCAPI(toSig, alg);
				}
				else if (ModeECDSA == KeyAccessMode.PKCS11)
				{
					// The token's output is re-encoded as DER by EncodeECDSA.
					return SignviaP11(toSig, alg, calg, true);
				}
				else if (ModeECDSA == KeyAccessMode.PKCS12)
				{
					// The BouncyCastle signer already yields DER, so it is returned unchanged.
					return SignECDSAviaP12(toSig, alg, true);
				}
			}
			return null;
		}



		/// <summary>
		/// Token slot, key id and key label found for SignCertificate; FindSlot fills selId and
		/// selLabel, and SignviaP11 uses them to pick the private key.
		/// </summary>
		public Slot selSlot = null;
		public byte[] selId = null;
		public string selLabel = null;

		private void InitSlots()
		{
			// Loads the library at sPkcs11LibPath; it must be paired with ClearSlots, since the
			// catch comment below notes a second load while initialized fails.
			pkcs11 = new Pkcs11(sPkcs11LibPath, true);
			selSlot = null;
		}
		private void ClearSlots()
		{
			// Requires ListTokens to have run first, because slotLST is only created there.
			slotLST.Clear();
			if (pkcs11 != null)
			{
				pkcs11.Dispose();
				pkcs11 = null;
			}
		}
		private void ListTokens()
		{
			// false asks for every slot, including empty ones; the loop below drops slots whose
			// token cannot be read.
			var pkcs11Slots = pkcs11.GetSlotList(false);

			slotLST = new List<Slot>();

			foreach (Slot pkcs11Slot in pkcs11Slots)
			{
				try
				{
					// Only the success of this call matters: a slot whose GetTokenInfo throws,
					// such as an empty reader, is skipped.
					var slotInfo = pkcs11Slot.GetTokenInfo();
				}
				catch (Net.Pkcs11Interop.Common.Pkcs11Exception)
				{
					continue;
				}
				catch (Exception)
				{
					continue;
				}

				slotLST.Add(pkcs11Slot);
			}
		}
		/// <summary>
		/// Returns true when the slot's token holds a certificate object whose thumbprint equals
		/// xSignCertificate's, and stores that object's CKA_LABEL and CKA_ID in selLabel and selId.
		/// All PKCS#11 and other errors are swallowed, so a failing token reads as not found.
		/// </summary>
		private bool FindSlot(Slot sel)
		{
			bool bFound = false;
			Session session = null;

			try
			{
				var slotInfo = sel.GetTokenInfo();

				session = sel.OpenSession(true);

				if (session != null)
				{
					// Only persistent certificate objects (CKA_TOKEN true) are searched, not
					// session objects.
					List<ObjectAttribute> attributes = new List<ObjectAttribute>()
						{
							new ObjectAttribute(CKA.CKA_CLASS, CKO.CKO_CERTIFICATE),
							new ObjectAttribute(CKA.CKA_TOKEN, true)
						};

					List<ObjectHandle> objects = session.FindAllObjects(attributes);

					if (objects != null && objects.Count > 0)
					{
						var certAttributes = new List<CKA>(new CKA[] { CKA.CKA_VALUE });

						for (int i = 0; i < objects.Count; i++)
						{
							var currentCert = objects[i];

							List<ObjectAttribute> objectAttributes = session.GetAttributeValue(currentCert, certAttributes);

							foreach (var currentAttribute in objectAttributes)
							{
								if (currentAttribute.Type == (ulong)CKA.CKA_VALUE)
								{
									byte[] certValue = currentAttribute.GetValueAsByteArray();

									if (certValue != null)
									{
										X509Certificate2 pkcs11Cert = new X509Certificate2(certValue);

										if (pkcs11Cert != null)
										{
											try
											{
												if (pkcs11Cert.PublicKey != null)
												{
													// No match is possible while xSignCertificate is
													// null, so the method then returns false.
													if (xSignCertificate != null && xSignCertificate.Thumbprint == pkcs11Cert.Thumbprint)
													{
														bFound = true;

														var privKeyAtt = new List<CKA>(new[] {
                                                                                   CKA.CKA_LABEL,
                                                                                   CKA.CKA_ID
                                         });
														// Label and id are read from the certificate object;
														// SignviaP11 then looks for a private key with the
														// same CKA_ID, or the same label when no id was
														// read.
														var privKeys2 = session.GetAttributeValue(currentCert, privKeyAtt);
														foreach (var currentAttribute2 in privKeys2)
														{
															if (currentAttribute2.Type == (ulong)CKA.CKA_LABEL)
															{
																selLabel = currentAttribute2.GetValueAsString();
															}
															else if (currentAttribute2.Type == (ulong)CKA.CKA_ID)
															{
																selId = currentAttribute2.GetValueAsByteArray();
															}
														}
													}
												}

												// Stops scanning this certificate's attributes once
												// it is parsed; the outer loop still goes on to the
												// next certificate object.
												break;
											}
											catch
											{
											}
										}
									}
								}
							}
						}
					}
				}
			}
			catch (Net.Pkcs11Interop.Common.Pkcs11Exception)
			{
			}
			catch (Exception)
			{
			}

			try
			{
				// The session is closed even after an exception above; a failure while closing is
				// ignored.
				if (session != null) sel.CloseSession(session);
			}
			catch { };

			return bFound;
		}





		/// <summary>
		/// Shows the PIN dialog; on OK it copies the text into the shared sPIN so later signings do
		/// not prompt, and returns the plain text. A cancelled dialog returns null.
		/// </summary>
		private string GetPIN()
		{
			PIN pinF = new PIN();
			if (pinF.ShowDialog() == DialogResult.OK)
			{
				sPIN = new SecureString();

				string s = pinF.txPIN.Text;
				for (int i = 0; i < s.Length; i++)
				{
					char c = s[i];
					sPIN.AppendChar(c);
				}
				return pinF.txPIN.Text;
			}

			return null;
		}


		/// <summary>
		/// Flow: check the library path, load the library, list slots with a token, pick the first
		/// whose certificate matches SignCertificate, log in, find a signing private key and sign.
		/// If no slot matches, the FrmSlots dialog is shown instead. With bNoDec the ECDSA result
		/// is DER, otherwise raw r||s when the token output parses as DER. Returns null when the
		/// PIN prompt is cancelled or no key is found.
		/// </summary>
		public byte[] SignviaP11(byte[] toSig, DigestAlorithms.DigestAlgorithm alg, CryptAlgorithm calg, bool bNoDec)
		{
			byte[] doutputs = null;
			// Reset per call so a caller sees only this call's cancellation.
			bCanceled = false;

			if (string.IsNullOrEmpty(sPkcs11LibPath))
			{
				throw new Exception("Nie ustawiono ścieżki do biblioteki PKCS#11.");
			}
			if (!File.Exists(sPkcs11LibPath))
			{
				throw new Exception("Wskazana biblioteka PKCS#11 nie istnieje.");
			}

			bool bShowDialog = false;

			InitSlots();
			ListTokens();

			if (slotLST != null)
			{
				if (slotLST.Count > 0)
				{
					bool bFound = false;
					int index = -1;

					// The first matching slot wins; later slots are not examined.
					for (int i = 0; i < slotLST.Count; i++)
					{
						bFound = FindSlot(slotLST[i]);

						if (bFound == true)
						{
							index = i;
							selSlot = slotLST[i];
							break;
						}
					}

					if (selSlot == null || index == -1 || bFound == false)
					{
						bShowDialog = true;
					}
					else
					{
						TokenInfo tokenInfo = selSlot.GetTokenInfo();
						Session session = null;

						try
						{
							// Closes any sessions already open on the slot before opening the one
							// used for signing.
							selSlot.CloseAllSessions();

							session = selSlot.OpenSession(true);

							if (session != null)
							{
								bool bLogin = true;
								try
								{
									// If reading the flag throws, bLogin stays true and a login is
									// attempted.
									bLogin = tokenInfo.TokenFlags.LoginRequired;
								}
								catch
								{
								}

								bool bLoginOK = false;
								string pin = null;

								if (bLogin)
								{
									if (sPIN == null || sPIN.Length == 0)
									{
										pin = GetPIN();
									}
									else
									{
										// Turns the cached SecureString back into a plain string
										// for Login.
										pin = new NetworkCredential(string.Empty, sPIN).Password;
									}

									// An empty or null PIN (dialog cancelled) skips login and
									// signing, and the method returns null without showing the
									// slot dialog.
									if (!string.IsNullOrEmpty(pin))
									{
										bLoginOK = true;
									}

								}
								else
								{
									bLoginOK = true;
								}

								if (bLoginOK)
								{
									if (bLogin)
									{
										// The PIN is sent as ASCII bytes, so characters outside
										// ASCII do not reach the token unchanged.
										session.Login(CKU.CKU_USER, System.Text.Encoding.ASCII.GetBytes(pin));
									}

									var objectAttributes = new List<ObjectAttribute>() {
										    new ObjectAttribute(CKA.CKA_CLASS,CKO.CKO_PRIVATE_KEY),
								            new ObjectAttribute(CKA.CKA_SIGN,true)
									};
									// The key filter is narrowed by CKA_ID when FindSlot read one,
									// else by label; with neither, the first private key allowed
									// to sign is used.
									if (selId != null)
									{
										objectAttributes.Add(new ObjectAttribute(CKA.CKA_ID, selId));
									}
									else if (!string.IsNullOrEmpty(selLabel))
									{
										objectAttributes.Add(new ObjectAttribute(CKA.CKA_LABEL, selLabel));
									}

									var objectHandles = session.FindAllObjects(objectAttributes);
									if (objectHandles != null && objectHandles.Count > 0)
									{
										int ki = 0;

										var hObject = objectHandles[ki];

										if (toSig != null && hObject != null)
										{
											if (calg == CryptAlgorithm.RSA)
											{
												byte[] encS = Utils.CreatePKCS1Pad(toSig, alg);
												if (encS != null)
												{
													// The block prepared by Utils.CreatePKCS1Pad is
													// signed with the raw CKM_RSA_PKCS mechanism.
													doutputs = session.Sign(new Mechanism(CKM.CKM_RSA_PKCS), hObject, encS);
												}
											}
											else if (calg == CryptAlgorithm.ECDSA)
											{
												// CKM_ECDSA signs toSig directly, so toSig must
												// already be the digest.
												byte[] tempOut = session.Sign(new Mechanism(CKM.CKM_ECDSA), hObject, toSig);
												if (tempOut != null)
												{
													if (!bNoDec)
													{
														try
														{
															// If the token output does not parse as a DER
															// sequence, the catch returns the token's bytes
															// unchanged.
															doutputs = DecodeECDSA(tempOut);
														}
														catch
														{
															doutputs = tempOut;
														}
													}
													else
													{
														doutputs = EncodeECDSA(tempOut);
													}
												}
											}
										}
									}

									// Logout runs even when no key was found; both calls are
									// skipped when login was not OK.
									session.Logout();

									session.CloseSession();
								}
							}
							else
							{
								bShowDialog = true;
							}
						}
						catch (Pkcs11Exception ex)
						{
							ClearSlots(); // also before a rethrow, else the next InitSlots finds the library still initialized
							string sAlg = "RSA";
							if (calg == CryptAlgorithm.ECDSA)
							{
								sAlg = "ECDSA";
							}

							if (ex.RV == CKR.CKR_KEY_TYPE_INCONSISTENT)
							{
								throw new Exception("Algorytm " + sAlg + " nie jest obsługiwany przez providera.");
							}
							else if (ex.RV == CKR.CKR_PIN_INCORRECT || ex.RV == CKR.CKR_PIN_INVALID || ex.RV == CKR.CKR_PIN_LEN_RANGE)
							{
								sPIN = null; // a PIN the card refused is asked for again
								throw new Exception("Podany kod PIN jest błędny.");
							}
							else if (ex.RV == CKR.CKR_PIN_LOCKED)
							{
								throw new Exception("Ten kod PIN jest zablokowany.");
							}
							else if (ex.RV == CKR.CKR_USER_PIN_NOT_INITIALIZED)
							{
								throw new Exception("Brak komunikacji certyfikatu z czytnikiem. Sprawdź poprawność połączenia.");
							}
							else if (ex.RV == CKR.CKR_TOKEN_NOT_PRESENT)
							{
								// A token removed during signing falls through to the slot dialog
								// below.
								bShowDialog = true;
							}
						}
						catch (Exception ex)
						{
							ClearSlots();
							throw new Exception("Wystąpił błąd w czasie dostępu do klucza prywatnego. Wyjątek: " + ex.Message, ex);
						}
					}
				}
				else
				{
					bShowDialog = true;
				}
			}
			else
			{
				bShowDialog = true;
			}

			// The library is released before the dialog, which receives the library path itself.
			ClearSlots();

			if (bShowDialog)
			{
				FrmSlots frm = new FrmSlots(sPkcs11LibPath);
				frm.SetCryptAlg(calg);

				if (calg == CryptAlgorithm.RSA)
				{
					// The dialog signs prepared data: the padded block for RSA, the plain digest
					// for ECDSA, matching the token path above.
					frm.PreparedData = Utils.CreatePKCS1Pad(toSig, alg);
				}
				else if (calg == CryptAlgorithm.ECDSA)
				{
					frm.PreparedData = toSig;
				}

				frm.UserCert = xSignCertificate;
				if (frm.ShowDialog() == DialogResult.OK)
				{
					if (calg == CryptAlgorithm.RSA)
					{
						doutputs = frm.SignedOutput;
					}
					else if (calg == CryptAlgorithm.ECDSA)
					{
						// The dialog output gets the same ECDSA post-processing as the token path:
						// DER when bNoDec, otherwise r||s with a fallback to the raw bytes.
						if (bNoDec) doutputs = EncodeECDSA(frm.SignedOutput); else
						try
						{
							doutputs = DecodeECDSA(frm.SignedOutput);
						}
						catch
						{
							doutputs = frm.SignedOutput;
						}
					}
				}
				else
				{
					bCanceled = true;
				}
			}
			return doutputs;
		}




		/// <summary>
		/// Rozmiar (w bajtach) r i s dla klucza EC.
		/// </summary>
		public static int RozmiarEC(AsymmetricKeyParameter klucz)
		{
			// Size in bytes of r and s, rounded up from the bit length of the curve order n; a
			// 256-bit order gives (256 + 7) / 8 = 32, a 521-bit order gives 66.
			return (((ECKeyParameters)klucz).Parameters.N.BitLength + 7) / 8;
		}

		/// <summary>
		/// Parses a DER SEQUENCE of two INTEGERs and returns r followed by s as unsigned big-endian
		/// bytes; anything else yields null, and input that is not ASN.1 throws. With iRozmiar 0 no
		/// padding is added, so each half keeps its minimal length.
		/// </summary>
		public static byte[] DecodeECDSA(byte[] doutputs, int iRozmiar = 0)
		{
			// ReadObject returns the parsed sequence; wrapping it in another DerSequence puts it
			// at index 0, taken out on the next line.
			DerSequence seq2 = new DerSequence(new Asn1InputStream(doutputs).ReadObject());
			if (seq2 != null)
			{
				DerSequence seq = (DerSequence)seq2[0];

				if (seq != null)
				{
					int k = seq.Count;
					int v = 0;

					MemoryStream ms = new MemoryStream();

					if (k == 2)
					{
						for (int z = 0; z < k; z++)
						{
							Asn1Encodable enc = seq[z];
							if (enc is DerInteger)
							{
								DerInteger iInt = (DerInteger)enc;
								if (iInt != null)
								{
									byte[] part = new Org.BouncyCastle.Math.BigInteger(1, iInt.Value.ToByteArray()).ToByteArray();
									// DER integers carry a leading 0x00 when the top bit is set;
									// for example a 33-byte value 00 8F ... becomes the 32-byte 8F
									// ... here. Other leading zeros are kept as they are, so each
									// part is only padded below, to iRozmiar when given.
									if (part[0] == 0x00)
									{
										// fixing this one - https://stackoverflow.com/questions/26106005/ecdsa-signature-in-jwt-konvert-to-c-sharp
										byte[] temp = new byte[part.Length - 1];
										Array.Copy(part, 1, temp, 0, part.Length - 1);
										part = temp;
									}
									// r i s dopełnione zerami do rozmiaru klucza
									if (part.Length < iRozmiar)
									{
										// Left-pads with zeros; for example a 31-byte r with
										// iRozmiar 32 gets one 0x00 in front, so r and s always
										// split evenly at iRozmiar.
										byte[] temp = new byte[iRozmiar];
										Array.Copy(part, 0, temp, iRozmiar - part.Length, part.Length);
										part = temp;
									}

									ms.Write(part, 0, part.Length);

									v++;
								}
							}
						}

						// Only a sequence of exactly two integers produces output.
						if (v == 2)
						{
							return ms.ToArray();
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Splits raw r||s into two equal halves and encodes them as a DER SEQUENCE of two positive
		/// INTEGERs; for 64 bytes r is bytes 0–31 and s is bytes 32–63. Null input returns null.
		/// </summary>
		public static byte[] EncodeECDSA(byte[] doutputs)
		{
			if (doutputs != null)
			{
				Asn1EncodableVector vp = new Asn1EncodableVector();

				int flength = doutputs.Length;
				int dslength = flength / 2;

				byte[] newdoutputs = doutputs;
				// An odd length with a leading zero byte is treated as one extra byte: for 65
				// bytes dslength is 32 and the leading 0x00 is dropped before splitting.
				if ((flength % 2) != 0 && newdoutputs[0] == 0)
				{
					byte[] temp = new byte[newdoutputs.Length - 1];
					Array.Copy(newdoutputs, 1, temp, 0, newdoutputs.Length - 1);
					newdoutputs = temp;
				}

				byte[] lengthR = new byte[dslength];
				byte[] lengthS = new byte[dslength];
				Array.Copy(newdoutputs, 0, lengthR, 0, dslength);
				Array.Copy(newdoutputs, dslength, lengthS, 0, dslength);

				// Sign 1 reads each half as unsigned, so DerInteger adds the 0x00 prefix when the
				// top bit is set.
				Org.BouncyCastle.Math.BigInteger r1 = new Org.BouncyCastle.Math.BigInteger(1, lengthR);
				Org.BouncyCastle.Math.BigInteger s1 = new Org.BouncyCastle.Math.BigInteger(1, lengthS);

				DerInteger derR = new DerInteger(r1);
				DerInteger derS = new DerInteger(s1);

				vp.Add(derR);
				vp.Add(derS);

				return new DerSequence(vp).GetEncoded();
			}
			return null;
		}


		/// <summary>
		/// Signs a precomputed digest with the certificate's CryptoAPI RSA key. Returns null when
		/// there is no certificate, no private key, or an unlisted digest algorithm.
		/// </summary>
		public byte[] SignRSAviaMCAPI(byte[] toSig, DigestAlorithms.DigestAlgorithm alg)
		{
			//https://stackoverflow.com/questions/9020848/rsacryptoserviceprovider-throw-cryptographicexception-keyset-does-not-exist 
			byte[] enc = null;

			if (xSignCertificate != null)
			{
				// Works on a copy of the certificate, not on xSignCertificate itself.
				System.Security.Cryptography.X509Certificates.X509Certificate2 _cert = new System.Security.Cryptography.X509Certificates.X509Certificate2(xSignCertificate);
				RSACryptoServiceProvider RSAp;
				if (_cert.HasPrivateKey)
				{
					RSAp = (RSACryptoServiceProvider)_cert.PrivateKey;

					// Keys in these two providers are reopened by container name under the
					// provider name and type of a default RSACryptoServiceProvider.
					if (RSAp.CspKeyContainerInfo.ProviderName == "Microsoft Enhanced Cryptographic Provider v1.0" || RSAp.CspKeyContainerInfo.ProviderName == "Microsoft Base Cryptographic Provider v1.0")
					{
						var key = new RSACryptoServiceProvider().CspKeyContainerInfo;
						RSAp = new RSACryptoServiceProvider(new CspParameters(key.ProviderType, key.ProviderName, RSAp.CspKeyContainerInfo.KeyContainerName));
					}
					else if (sPIN != null && !string.IsNullOrEmpty(RSAp.CspKeyContainerInfo.KeyContainerName))
					{
						CspParameters cspParams = new CspParameters();

						RSACryptoServiceProvider RSApP = (RSACryptoServiceProvider)_cert.PrivateKey;

						cspParams.KeyContainerName = RSApP.CspKeyContainerInfo.KeyContainerName;
						cspParams.ProviderName = RSApP.CspKeyContainerInfo.ProviderName;
						cspParams.ProviderType = RSApP.CspKeyContainerInfo.ProviderType;
						if (!bDisableKeyNumber)
						{
							cspParams.KeyNumber = (int)RSApP.CspKeyContainerInfo.KeyNumber;
						}
						cspParams.KeyPassword = KeyAccess.sPIN;

						cspParams.Flags = CspProviderFlags.NoPrompt;

						RSAp = new RSACryptoServiceProvider(cspParams);
					}

					// SignHash expects toSig to be a digest of alg's length; the OID tells the
					// provider which DigestInfo to build.
					if (alg == DigestAlorithms.DigestAlgorithm.SHA1)
					{
						string oidFromDigestAlg = System.Security.Cryptography.CryptoConfig.MapNameToOID("SHA1");
						enc = RSAp.SignHash(toSig, oidFromDigestAlg);
					}
					else if (alg == DigestAlorithms.DigestAlgorithm.SHA256)
					{
						string oidFromDigestAlg = System.Security.Cryptography.CryptoConfig.MapNameToOID("SHA256");
						enc = RSAp.SignHash(toSig, oidFromDigestAlg);
					}
					else if (alg == DigestAlorithms.DigestAlgorithm.SHA384)
					{
						string oidFromDigestAlg = System.Security.Cryptography.CryptoConfig.MapNameToOID("SHA384");
						enc = RSAp.SignHash(toSig, oidFromDigestAlg);
					}
					else if (alg == DigestAlorithms.DigestAlgorithm.SHA512)
					{
						string oidFromDigestAlg = System.Security.Cryptography.CryptoConfig.MapNameToOID("SHA512");
						enc = RSAp.SignHash(toSig, oidFromDigestAlg);
					}
					else if (alg == DigestAlorithms.DigestAlgorithm.SHA224)
					{
						try
						{
							string oidFromDigestAlg = System.Security.Cryptography.CryptoConfig.MapNameToOID("SHA224");
							if (string.IsNullOrEmpty(oidFromDigestAlg))
							{
								// Used when CryptoConfig has no mapping for SHA224; if the
								// provider rejects it, the catch rethrows with a message pointing
								// to PKCS#11 or PKCS#12.
								oidFromDigestAlg = "2.16.840.1.101.3.4.2.4";
							}

							enc = RSAp.SignHash(toSig, oidFromDigestAlg);
						}
						catch (Exception ex)
						{
							throw new Exception("Podpis RSA ze skrótem SHA224 nie jest obsługiwany przez interfejs MSCAPI (użyj PKCS#11 lub PKCS#12).", ex);
						}
					}
				}
			}

			return enc;
		}



		public byte[] SignECSDAviaMCAPI(byte[] toSig, DigestAlorithms.DigestAlgorithm alg)
		{
			return null;
		}

		/// <summary>
		/// NONEwithECDSA signs the given bytes without hashing, so hash must already be the digest;
		/// P12privKey must be set by LoadECDSAP12PrivateKey first.
		/// </summary>
		public byte[] SignECDSAviaP12(byte[] hash, DigestAlorithms.DigestAlgorithm alg, bool bNoDec)
		{
			var privKey = (ECPrivateKeyParameters)P12privKey;

			var sigr = Org.BouncyCastle.Security.SignerUtilities.GetSigner("NONEwithECDSA");


			sigr.Init(true, privKey);
			sigr.BlockUpdate(hash, 0, hash.Length);
			var signature = sigr.GenerateSignature();

			if (bNoDec)
			{

				return signature;
			}
			else
			{

				// The private key's curve order sets the width of r and s, so the output is always
				// twice RozmiarEC bytes.
				return DecodeECDSA(signature, RozmiarEC(privKey));
			}
		}




		/// <summary>
		/// Loads certificate and private key from a PKCS#12 file into xSignCertificate, which is
		/// what the RSA PKCS12 mode signs with through SignRSAviaMCAPI.
		/// </summary>
		public void LoadRSAP12PrivateKey(string sKeyFile, string pin)
		{
			if (string.IsNullOrEmpty(sKeyFile))
			{
				throw new Exception("Nie wskazano klucza prywatnego P12.");
			}
			if (!File.Exists(sKeyFile))
			{
				throw new Exception("Wskazany klucz prywatny nie istnieje.");
			}
			xSignCertificate = new X509Certificate2(sKeyFile, pin);
			BCSignCertificate = Org.BouncyCastle.Security.DotNetUtilities.FromX509Certificate(xSignCertificate);
		}

		public void LoadECDSAP12PrivateKey(string sKeyFile)
		{

			// The file password comes from the cached sPIN, which must be set before this call.
			string pin = new NetworkCredential(string.Empty, sPIN).Password;

			if (string.IsNullOrEmpty(sKeyFile))
			{
				throw new Exception("Nie wskazano klucza prywatnego P12.");
			}
			if (!File.Exists(sKeyFile))
			{
				throw new Exception("Wskazany klucz prywatny nie istnieje.");
			}


			AsymmetricKeyEntry ecPrivateKey = null;

			FileStream p12Stream2 = new FileStream(sKeyFile, FileMode.Open, FileAccess.Read);

			var store1 = new Pkcs12Store(p12Stream2, pin.ToCharArray());

			var alias = "";

			// Stops at the first alias that holds a key; aliases without a key reset alias to
			// null, so it ends as null when no key entry exists.
			foreach (string al in store1.Aliases)
			{
				alias = al;
				if (store1.IsKeyEntry(al))
				{
					break;
				}
				else
				{
					alias = null;
				}
			}

			X509CertificateEntry cE = store1.GetCertificate(alias);
			BCSignCertificate = cE.Certificate;

			// Both certificate views are built from the same encoded certificate of the chosen
			// alias.
			xSignCertificate = new X509Certificate2(BCSignCertificate.GetEncoded());
			ecPrivateKey = store1.GetKey(alias);
			P12privKey = ecPrivateKey.Key;		

			p12Stream2.Close();			
		}



	}


	/// <summary>
	/// Describes RSA PKCS#1 v1.5 signing with SHA-256: DigestAlgorithm names the hash, and the
	/// formatter and deformatter created below are set to the same hash name.
	/// </summary>
	public sealed class RSAPKCS1SHA256SignatureDescription : SignatureDescription
	{
		public RSAPKCS1SHA256SignatureDescription()
		{
			KeyAlgorithm = typeof(RSACryptoServiceProvider).FullName;
			DigestAlgorithm = typeof(SHA256Managed).FullName;
			FormatterAlgorithm = typeof(RSAPKCS1SignatureFormatter).FullName;
			DeformatterAlgorithm = typeof(RSAPKCS1SignatureDeformatter).FullName;
		}

		// Note we cannot override CreateDigest because the value is hashed using the hash algorithm in RSAPKCS1SignatureFormatter.CreateSignature(byte[] rgbHash)

		public override AsymmetricSignatureDeformatter CreateDeformatter(AsymmetricAlgorithm key)
		{
			if (key == null)
				throw new ArgumentNullException("key");

			var item = new RSAPKCS1SignatureDeformatter(key);
			item.SetHashAlgorithm("SHA256");
			return item;
		}

		public override AsymmetricSignatureFormatter CreateFormatter(AsymmetricAlgorithm key)
		{
			if (key == null)
				throw new ArgumentNullException("key");

			var item = new RSAPKCS1SignatureFormatter(key);
			item.SetHashAlgorithm("SHA256");
			return item;
		}
	}

	/// <summary>
	/// Same as the SHA-256 description, with SHA-384 as both digest and formatter hash.
	/// </summary>
	public sealed class RSAPKCS1SHA384SignatureDescription : SignatureDescription
	{
		public RSAPKCS1SHA384SignatureDescription()
		{
			KeyAlgorithm = typeof(RSACryptoServiceProvider).FullName;
			DigestAlgorithm = typeof(SHA384Managed).FullName;
			FormatterAlgorithm = typeof(RSAPKCS1SignatureFormatter).FullName;
			DeformatterAlgorithm = typeof(RSAPKCS1SignatureDeformatter).FullName;
		}

		// Note we cannot override CreateDigest because the value is hashed using the hash algorithm in RSAPKCS1SignatureFormatter.CreateSignature(byte[] rgbHash)

		public override AsymmetricSignatureDeformatter CreateDeformatter(AsymmetricAlgorithm key)
		{
			if (key == null)
				throw new ArgumentNullException("key");

			var item = new RSAPKCS1SignatureDeformatter(key);
			item.SetHashAlgorithm("SHA384");
			return item;
		}

		public override AsymmetricSignatureFormatter CreateFormatter(AsymmetricAlgorithm key)
		{
			if (key == null)
				throw new ArgumentNullException("key");

			var item = new RSAPKCS1SignatureFormatter(key);
			item.SetHashAlgorithm("SHA384");
			return item;
		}
	}

	/// <summary>
	/// Same as the SHA-256 description, with SHA-512 as both digest and formatter hash.
	/// </summary>
	public sealed class RSAPKCS1SHA512SignatureDescription : SignatureDescription
	{
		public RSAPKCS1SHA512SignatureDescription()
		{
			KeyAlgorithm = typeof(RSACryptoServiceProvider).FullName;
			DigestAlgorithm = typeof(SHA512Managed).FullName;
			FormatterAlgorithm = typeof(RSAPKCS1SignatureFormatter).FullName;
			DeformatterAlgorithm = typeof(RSAPKCS1SignatureDeformatter).FullName;
		}

		// Note we cannot override CreateDigest because the value is hashed using the hash algorithm in RSAPKCS1SignatureFormatter.CreateSignature(byte[] rgbHash)

		public override AsymmetricSignatureDeformatter CreateDeformatter(AsymmetricAlgorithm key)
		{
			if (key == null)
				throw new ArgumentNullException("key");

			var item = new RSAPKCS1SignatureDeformatter(key);
			item.SetHashAlgorithm("SHA512");
			return item;
		}

		public override AsymmetricSignatureFormatter CreateFormatter(AsymmetricAlgorithm key)
		{
			if (key == null)
				throw new ArgumentNullException("key");

			var item = new RSAPKCS1SignatureFormatter(key);
			item.SetHashAlgorithm("SHA512");
			return item;
		}
	}


	/// <summary>
	/// An XPath transform that, before evaluating, replaces the base class's namespace manager with
	/// one holding every namespace declared anywhere in the input document plus the xmldsig "ds"
	/// prefix.
	/// </summary>
	public sealed class XmlDsigXPathWithNamespacesTransform : System.Security.Cryptography.Xml.XmlDsigXPathTransform
	{
		/// <summary>
		/// Walks all elements in document order and adds each namespace declared locally on an
		/// element; the default namespace is registered under the prefix "DEFAULT" so XPath can
		/// name it.
		/// </summary>
		public static System.Xml.XmlNamespaceManager getAllNamespaces(System.Xml.XmlDocument xDoc)
		{
			XmlNamespaceManager allNsmgr = new XmlNamespaceManager(xDoc.NameTable);

			System.Xml.XPath.XPathNavigator navigator = xDoc.CreateNavigator();

			while (navigator.MoveToFollowing(System.Xml.XPath.XPathNodeType.Element))
			{
				foreach (KeyValuePair<string, string> kvp in navigator.GetNamespacesInScope(System.Xml.XmlNamespaceScope.Local))
				{
					string s = kvp.Key;
					if (string.IsNullOrEmpty(s))
					{
						s = "DEFAULT";
					}
					allNsmgr.AddNamespace(s, kvp.Value);
				}
			}
			return allNsmgr;
		}

		public XmlDsigXPathWithNamespacesTransform()
		{
		}

		public override object GetOutput()
		{
			System.Reflection.BindingFlags bf = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
			// Depends on the base class having private fields named _nsm and _document; if either
			// is absent GetField returns null and the calls below throw.
			var nsmgrField = this.GetType().BaseType.GetField("_nsm", bf);
			var documentField = this.GetType().BaseType.GetField("_document", bf);

			XmlNamespaceManager nsmgr = getAllNamespaces(documentField.GetValue(this) as XmlDocument);

			// "ds" is added only when the document does not already declare it.
			if (string.IsNullOrEmpty(nsmgr.LookupNamespace("ds")))
			{
				nsmgr.AddNamespace("ds", "http://www.w3.org/2000/09/xmldsig#");
			}

			// Must run before base.GetOutput, which evaluates the XPath with this manager.
			nsmgrField.SetValue(this, nsmgr);

			return base.GetOutput();
		}
	}



}
