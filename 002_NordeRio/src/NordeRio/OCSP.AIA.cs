/*
 * Fills OCSP_Urls from the certificate's Authority Information Access extension, keeping only OCSP
 * access methods whose location is a URI, in order and without duplicates. A certificate without
 * the extension leaves the list empty.
 */
using System;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;

namespace NordeRio
{
    public partial class OCSP
    {
        // adresy serwerów OCSP z rozszerzenia Authority Information Access certyfikatu
        private void GetOCSPList()
        {
            // Cleared first so that a repeat call does not add to the previous certificate's
            // addresses.
            OCSP_Urls.Clear();

            Asn1Object aia = GetExtensionValue(Certificate, X509Extensions.AuthorityInfoAccess.Id);
            if (aia == null)
                return;

            foreach (AccessDescription ad in AuthorityInformationAccess.GetInstance(aia).GetAccessDescriptions())
            {
                if (ad.AccessMethod.Equals(AccessDescription.IdADOcsp) && ad.AccessLocation.TagNo == GeneralName.UniformResourceIdentifier)
                {
                    string sUrl = DerIA5String.GetInstance(ad.AccessLocation.Name).GetString();
                    if (!OCSP_Urls.Contains(sUrl))
                        OCSP_Urls.Add(sUrl);
                }
            }
        }
    }
}
