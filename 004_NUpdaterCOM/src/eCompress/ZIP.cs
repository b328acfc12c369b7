/*
 * Compresses and decompresses byte arrays and files in ZIP format with SharpZipLib. Compress
 * stores the input as one archive entry named "document.ksi" at level 6, and Decompress returns
 * the bytes of the first entry only. The file methods read the whole file into memory, call the
 * matching byte-array method and write the whole result out. Null or empty input arrays throw
 * before any stream is created.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace eCompress
{
  public class ZIP
  {
    public static void Compress(byte[] byDecompressed, ref byte[] byCompressed)
    {
      MemoryStream oMST = null;
      MemoryStream oMSD = null;
      ZipOutputStream oZL = null;
      if (byDecompressed == null)
      {
        throw new Exception("Nieprawidłowy parametr(null) określający dane do kompresji.");
      }
      if (byDecompressed.Length == 0)
      {
        throw new Exception("Nieprawidłowa długość(zero) danych do kompresji.");
      }
      try
      {
        oMST = new MemoryStream(byDecompressed);
        oMST.Seek(0, SeekOrigin.Begin);
        oMSD = new MemoryStream();
        oZL = new ZipOutputStream(oMSD);
        // SharpZipLib levels run from 0 to 9; 6 trades speed against size.
        oZL.SetLevel(6);
        ZipEntry oZE = new ZipEntry("document.ksi");
        oZE.DateTime = DateTime.Now;
        oZL.PutNextEntry(oZE);
        byte[] bBuffer = new byte[4096];
        int iLen;
        // The last read returns 0 and its Write adds nothing, which ends the loop; for example,
        // 10,000 input bytes are read as 4096, 4096, 1808, then 0.
        do
        {
          iLen = oMST.Read(bBuffer, 0, bBuffer.Length);
          oZL.Write(bBuffer, 0, iLen);
        }
        while (iLen > 0);
        // Finish writes the archive's closing records, so it has to run before ToArray or the
        // returned bytes would not be a complete archive.
        oZL.Finish();
        oMSD.Seek(0, SeekOrigin.Begin);
        byCompressed = oMSD.ToArray();
        oZL.Close();
      }
      catch (Exception oEx)
      {
        throw oEx;
      }
    }//public static void Compress( byte[] byDecompressed, ref byte[] byCompressed ) 

    public static void CompressFile(string sDecompressed, string sCompressed)
    {
      try
      {
        byte[] byDecompressed = System.IO.File.ReadAllBytes(sDecompressed);
        byte[] byCompressed = null;
        ZIP.Compress(byDecompressed, ref byCompressed);
        System.IO.File.WriteAllBytes(sCompressed, byCompressed);
      }
      catch (Exception oEx)
      {
        throw oEx;
      }
    }//public static void CompressFile( string sDecompressed, string sCompressed ) 

    public static void Decompress(byte[] byCompressed, ref byte[] byDecompressed)
    {
      ZipInputStream oZL = null;
      MemoryStream oMSD = null;
      if (byCompressed == null)
      {
        throw new Exception("Nieprawidłowy parametr(null) okreśający skompresowane dane.");
      }
      if (byCompressed.Length == 0)
      {
        throw new Exception("Nieprawidłowa długość(zero) skompresowanych danych.");
      }
      try
      {
        oZL = new ZipInputStream(new MemoryStream(byCompressed));
        // Only this first entry is read; any entries after it are ignored.
        ZipEntry oZE = oZL.GetNextEntry();
        if (oZE == null)
        {
          throw new Exception("Archiwum ZIP nie zawiera elementóww.");
        }
        oMSD = new MemoryStream();
        const int iSize = 2048;
        int iLen = iSize;
        byte[] byBlob = new byte[iSize];
        while (true)
        {
          // Read returns 0 at the end of the current entry's data, so the loop collects exactly
          // that entry.
          iLen = oZL.Read(byBlob, 0, byBlob.Length);
          if (iLen <= 0)
          {
            break;
          }
          oMSD.Write(byBlob, 0, iLen);
        }//while (true)
        byDecompressed = oMSD.ToArray();
      }
      catch (Exception oEx)
      {
        throw oEx;
      }
    }//public static void Decompress( byte[] byCompressed, ref byte[] byDecompressed ) 

    public static void DecompressFile(string sCompressed, string sDecompressed)
    {
      try
      {
        byte[] byCompressed = System.IO.File.ReadAllBytes(sCompressed);
        byte[] byDecompressed = null;
        ZIP.Decompress(byCompressed, ref byDecompressed);
        System.IO.File.WriteAllBytes(sDecompressed, byDecompressed);
      }
      catch (Exception oEx)
      {
        throw oEx;
      }
    }//public static void DecompressFile( string sCompressed, string sDecompressed ) 
  }
}
