using System;
using System.Net;

namespace P2Start
{
    class Proxy
    {
        /// <summary>
        /// Takes the first ';'-separated entry as the service address and returns the system proxy
        /// for it, or null when requests go direct.
        /// </summary>
        public Uri Get(string i_uslugi)
        {
            if (i_uslugi == null)
                return null;

            IWebProxy defaultProxy = WebRequest.DefaultWebProxy;
            string[] adresUslugi = i_uslugi.Split(';');

            string uslugaMatkiKedu = adresUslugi[0];

            if (!uslugaMatkiKedu.StartsWith("http"))
                uslugaMatkiKedu = "http://" + uslugaMatkiKedu;
            Uri uri = new Uri(uslugaMatkiKedu);

            Uri uProxy = defaultProxy.GetProxy(uri);

            // GetProxy returns the destination itself when it is bypassed, so an equal Uri means
            // no proxy.
            if (uProxy != uri)
                return uProxy;

            return null;
        }
    }
}
