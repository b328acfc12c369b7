namespace NUpdater_COM
{
   /// <summary>
   /// Describes one component added to the update repository; all fields are public and filled from
   /// outside.
   /// </summary>
   public class MetrykaElement
   {
      /// <summary>
      /// nazwa dodawanego elementu do repozytorium
      /// </summary>
      public string nazwa_komponentu;

      /// <summary>
      /// wielkosc dodawanego elementu do repozytorium
      /// </summary>
      public string rozmiar;

      /// <summary>
      ///  właściwa nazwa dodawanego pliku - identyczna jak w repozytorium
      /// </summary>
      public string nazwa_pliku;


      /// <summary>
      /// adres_url skąd można pobrać dodawany plik
      /// </summary>
      public string adreswz_url;

      /// <summary>
      /// skrot dodawanego elementu
      /// </summary>
      public string skrot;

      /// <summary>
      /// rodzaj dodawanego elementu (plik,aplikacja.baza_danych_ksiegowych,baza_danych_systemu,patch,rodzaj registru)
      /// </summary>
      public string typ;

      /// <summary>
      /// lokalizacja dodawanego plik w repozytorium (bez adresu portalu)
      /// </summary>
      public string lokalizacja;
      public string lokalizacja_tmp;

      /// <summary>
      /// czy dodawany plik jest spakowany ?
      /// </summary>
      public bool spakowany;

      /// <summary>
      /// skrot po zmianie nazwy pliku i spakowaniu
      /// </summary>
      public string skrot_po_spakowaniu;

      public string aplikacja;
   }
}
