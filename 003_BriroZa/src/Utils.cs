/*
 * Static helpers shared by the XML classes and the signature checks. One group builds XML
 * fragments by plain string concatenation: opening and closing prefix:keyword tags, self-closing
 * tags and name="value" attributes. The other group works with signatures through BouncyCastle. It
 * builds and unpacks the DER DigestInfo structure used with PKCS#1 v1.5 RSA and removes RSA
 * padding with a certificate's public key. It also converts a raw r||s ECDSA value to DER,
 * verifies it against a precomputed hash and picks an algorithm OID string. An unsupported
 * algorithm ends in NGCException.
 */
using System;


using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;



namespace BriroZa
{
    public class Utils
    {

        public static System.Security.SecureString sPIN;

        /// <summary>
        /// Wraps a precomputed hash in DER as SEQUENCE { SEQUENCE { digest OID, NULL }, OCTET
        /// STRING hash }. A null hash returns null, and the hash length is not compared with the
        /// algorithm.
        /// </summary>
        public static byte[] CreatePKCS1Pad(byte[] hashm, DigestAlorithms.DigestAlgorithm alg)
        {
            if (hashm != null)
            {
                DerObjectIdentifier oid = null;


                // http://msdn.microsoft.com/en-us/library/system.security.cryptography.oid.value%28v=VS.100%29.aspx
                
                if (alg == DigestAlorithms.DigestAlgorithm.SHA1)
                {
                    //SHA-1 1.3.14.3.2.26
                    oid = new DerObjectIdentifier("1.3.14.3.2.26");

                }
                else if (alg == DigestAlorithms.DigestAlgorithm.SHA224)
                {
                   
                    //SHA-224 2.16.840.1.101.3.4.2.4
                    oid = new DerObjectIdentifier("2.16.840.1.101.3.4.2.4");
                }
                else if (alg == DigestAlorithms.DigestAlgorithm.SHA256)
                {
                    //SHA-256 2.16.840.1.101.3.4.2.1
                    oid = new DerObjectIdentifier("2.16.840.1.101.3.4.2.1");
                }
                else if (alg == DigestAlorithms.DigestAlgorithm.SHA384)
                {
                    //SHA-384 2.16.840.1.101.3.4.2.2
                    oid = new DerObjectIdentifier("2.16.840.1.101.3.4.2.2");
                }
                else if (alg == DigestAlorithms.DigestAlgorithm.SHA512)
                {
                    //SHA-512 2.16.840.1.101.3.4.2.3
                    oid = new DerObjectIdentifier("2.16.840.1.101.3.4.2.3");
                }
             


             Asn1EncodableVector  s1 = new Asn1EncodableVector();

                s1.Add(oid);
                 // The explicit NULL parameters follow the digest OID, as the PKCS#1 DigestInfo
                 // encoding expects.
                 s1.Add(DerNull.Instance);

                DerSequence seqhash = new DerSequence(s1);

                DerOctetString hashOK = new DerOctetString(hashm);

                Asn1EncodableVector s2 = new Asn1EncodableVector();

                s2.Add(seqhash);
                s2.Add(hashOK);


                DerSequence seqtotal = new DerSequence(s2);

              // Returns the full DER encoding, which has the same shape as the DigestInfo bytes
              // DecryptRSA recovers.
              return seqtotal.GetEncoded();
                  
            }
            else
            { 
            
                return null;
            }



        
        }

        /// <summary>
        /// For example, prefix "ds" with keyword "X509Data" gives "&lt;ds:X509Data/&gt;".
        /// </summary>
        public static string GetXMLForKeyWordSolo(String Prefix, string Keyword)
        {
            return "<" + Prefix + ":" + Keyword + "/>";
        }

        public static string GetXMLForKeyWordSolo(String Prefix, string Keyword, String Attributes)
        {
            return "<" + Prefix + ":" + Keyword + " " + Attributes + "/>";
        }


        /// <summary>
        /// bOpen picks "&lt;p:k&gt;" or "&lt;/p:k&gt;"; callers pair a true call with a false call
        /// around their content.
        /// </summary>
        public static string GetXMLForKeyWord(String Prefix, string Keyword, bool bOpen)
        {
            if (bOpen)
                return "<" + Prefix + ":" + Keyword + ">";
            else
                return "</" + Prefix + ":" + Keyword + ">";
        }

        /// <summary>
        /// The Attributes string is placed after one space and must already be formatted, for
        /// example by GetXMLForStringAttribute.
        /// </summary>
        public static string GetXMLForKeyWord(String Prefix, string Keyword, bool bOpen, String Attributes)
        {
            if (bOpen)
                return "<" + Prefix + ":" + Keyword + " " + Attributes + ">";
            else
                return "</" + Prefix + ":" + Keyword + " " + Attributes + ">";
        }

        /// <summary>
        /// For example, ("Algorithm", "x") gives Algorithm="x". Value is not escaped, so it must
        /// not contain quotes or ampersands.
        /// </summary>
        public static string GetXMLForStringAttribute(string Name, string Value)
        {

            return Name + "=\"" + Value + "\"";
        }


        /// <summary>
        /// For RSA the OID is fixed whatever the digest. For ECDSA it depends on the digest:
        /// BouncyCastle's X9 identifiers cover the five known digests, and any other digest gets a
        /// fixed fallback string. Any other algorithm throws NGCException.
        /// </summary>
        public static string GetCryptAlgOID(CryptAlgorithm alg, DigestAlorithms.DigestAlgorithm haslg)
        {


            //http://docs.oasis-open.org/dss/v1.0/oasis-dss-profiles-CoreProfilesXSS-v1.0-os.pdf
            //http://www.oasis-open.org/committees/download.php/14731/dsstc-wd-oasis-dss-profiles-v06-CD1DraftRev13.pdf


            // // Table 1: Basic Signature Algorithms

            if(alg == CryptAlgorithm.RSA ){

                return "1.2.840.113549.1.1.1";
            }



            // ECDSA_OID

            else if (alg == CryptAlgorithm.ECDSA){

      /*
   
 http://www.w3.org/2001/04/xmldsig-more#ecdsa-sha256
SHA-1    1.2.840.10045.4.1  
SHA-224   1.2.840.10045.4.3.1  
SHA-256    1.2.840.10045.4.3.2  
SHA-384   1.2.840.10045.4.3.3  
SHA-512    1.2.840.10045.4.3.4
     */

                switch (haslg)
                {
                    case DigestAlorithms.DigestAlgorithm.SHA1:
                        return Org.BouncyCastle.Asn1.X9.X9ObjectIdentifiers.ECDsaWithSha1.Id;


                    case DigestAlorithms.DigestAlgorithm.SHA224:
                        return Org.BouncyCastle.Asn1.X9.X9ObjectIdentifiers.ECDsaWithSha224.Id;


                    case DigestAlorithms.DigestAlgorithm.SHA256:
                        return Org.BouncyCastle.Asn1.X9.X9ObjectIdentifiers.ECDsaWithSha256.Id;


                   case DigestAlorithms.DigestAlgorithm.SHA384:
                        return Org.BouncyCastle.Asn1.X9.X9ObjectIdentifiers.ECDsaWithSha384.Id;


                   case DigestAlorithms.DigestAlgorithm.SHA512:
                        return Org.BouncyCastle.Asn1.X9.X9ObjectIdentifiers.ECDsaWithSha512.Id;


                   default:
                        return "1.2.840.10045.4.3";
                }


            }

            else 
            
            {
                 throw new NGCException("Ten algorytm nie jest obsługiwany.");

            }
        
        
        
        
        }



        //**************************************************************
        public static void CopyTo(Stream source, Stream destination, int bufferSize)
        {
            // Copies until Read returns 0, so the whole remainder of source is written. A
            // bufferSize of 0 makes Read return 0 at once, so nothing is copied.
            byte[] buffer = new byte[bufferSize];
            int bytesRead;
            while ((bytesRead = source.Read(buffer, 0, buffer.Length)) != 0)
                destination.Write(buffer, 0, bytesRead);
        }



        /// <summary>
        /// Array.Copy throws ArgumentException when startIndex plus length runs past the end of
        /// array.
        /// </summary>
        public static byte[] RangeSubset(byte[] array, int startIndex, int length)
        {
            byte[] subset = new byte[length];
            Array.Copy(array, startIndex, subset, 0, length);
            return subset;
        }





        public static byte[] DecryptRSA(byte[] bySignature, Org.BouncyCastle.X509.X509Certificate cer)
        {

           

            // Init(false) with the public key runs RSA in the verifying direction. This strips the
            // PKCS#1 padding and returns the embedded DigestInfo bytes. ProcessBlock throws
            // InvalidCipherTextException when the padding is malformed.
            Pkcs1Encoding e = new Pkcs1Encoding(new RsaEngine());
            Org.BouncyCastle.Crypto.AsymmetricKeyParameter key = cer.GetPublicKey();
            e.Init(false, key);

           
            return e.ProcessBlock(bySignature, 0, bySignature.Length);
        

        }


        /// <summary>
        /// Splits a raw signature into halves, r first and s second, and wraps them as SEQUENCE {
        /// INTEGER r, INTEGER s }. Example: 64 bytes give r = bytes 0..31 and s = bytes 32..63.
        /// With 65 bytes, normalised is 33, so r takes 33 bytes and s takes 32.
        /// </summary>
        private static  byte[] derEncodeSignature(byte[] signature)
        {
            int signaturelength = signature.Length;
            int modulo = signaturelength % 2;
            int normalised;

            if (modulo == 0)    // We already have an even number of bytes
            {
                normalised = signaturelength / 2;
            }
            else
            {
                normalised = (signaturelength + 1) / 2;
            }

            int rem = signaturelength - normalised;

            byte[] r = RangeSubset(signature, 0, normalised);
            byte[] s = RangeSubset(signature, normalised, rem);

            MemoryStream bos = new MemoryStream();
            DerOutputStream constructedSeq = new DerOutputStream(bos);

             
           Asn1EncodableVector v = new Asn1EncodableVector();

            // Put R and S values together into DER Integers and combine them into a single Sequence
           
             Org.BouncyCastle.Math.BigInteger _r = new Org.BouncyCastle.Math.BigInteger(1, r);
             // The sign argument 1 reads both halves as unsigned big-endian, so a leading byte of
             // 0x80 or above still yields a positive integer when encoded.
             Org.BouncyCastle.Math.BigInteger _s = new Org.BouncyCastle.Math.BigInteger(1, s);



             v.Add(new DerInteger(_r));
             v.Add(new DerInteger(_s));

            constructedSeq.WriteObject(new DerSequence(v));

            return bos.ToArray();
        }


        /// <summary>
        /// NONEwithECDSA does not hash again, so hash must already be the digest of the signed
        /// data. The cast throws InvalidCastException when the certificate key is not an EC key.
        /// </summary>
        public static bool VerifyECDSA(byte[] bySignature, Org.BouncyCastle.X509.X509Certificate cer, byte[] hash)
        {
            Org.BouncyCastle.Crypto.Parameters.ECPublicKeyParameters pk = (Org.BouncyCastle.Crypto.Parameters.ECPublicKeyParameters)cer.GetPublicKey();
            
            Org.BouncyCastle.Crypto.ISigner Verify = Org.BouncyCastle.Security.SignerUtilities.GetSigner("NONEwithECDSA");

            Verify.Init(false, pk);

            Verify.BlockUpdate(hash, 0, hash.Length);


            // BouncyCastle's ECDSA verifier expects a DER signature, so the raw r||s form is
            // converted first.
            byte[] derencoded = Utils.derEncodeSignature(bySignature);
         
            
            return Verify.VerifySignature(derencoded);
        
        }


        /// <summary>
        /// Reads DER bytes shaped like CreatePKCS1Pad's output, such as those DecryptRSA returns.
        /// The first OCTET STRING becomes Hash, and an OID inside a nested sequence sets alg
        /// through GetAlgForOid. Returns true only when a hash was found; alg stays SHA1 if no OID
        /// is seen.
        /// </summary>
        public static bool ExtractfromRSAPSS(byte[] byPadding, out DigestAlorithms.DigestAlgorithm alg, out byte[] Hash)
        {
          

            bool bResult = false;
            alg =  DigestAlorithms.DigestAlgorithm.SHA1;
            Hash = null;

            // Malformed bytes make the ASN.1 reader throw. The parsed object becomes the only
            // element of a new sequence, which is why B1[0] is read next.
            DerSequence B1 = new DerSequence(new Org.BouncyCastle.Asn1.Asn1InputStream(byPadding).ReadObject());

            if (B1 != null)
            {
                DerSequence  DS = (DerSequence)B1[0];
                if (DS != null)
                {


                    foreach (Asn1Encodable doId in DS)
                    {
                        if (doId is Asn1OctetString)
                        {
                            Asn1OctetString  Asn1oc = (Asn1OctetString)doId;
                            // Only the first OCTET STRING is kept; later ones are ignored.
                            if (Hash == null)
                            {
                                Hash = Asn1oc.GetOctets();
                            }
                    
                        }
                        else if (doId is Asn1Sequence)
                        {
                            foreach (Asn1Encodable Oid in (Asn1Sequence)(DerSequence)doId)
                            {
                                if (Oid is DerObjectIdentifier)
                                {



                                    string sOID =  Oid.ToString();

                                    // A later OID overwrites one found earlier.
                                    alg = DigestAlorithms.GetAlgForOid(sOID);

                                }

                            
                            
                            }
                        }
                    
                    }

                }
                

            }

            if (Hash != null)
            {
                bResult = true;
            }
            return bResult;
             

        }



    }
}
