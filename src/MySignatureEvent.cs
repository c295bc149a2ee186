/*
 * Writes the FullName value as the signature dictionary's /Name entry, encoded as UTF-16
 * big-endian, when iText builds the signature.
 */
using iTextSharp.text.pdf;
using System.Security.Cryptography.X509Certificates;
namespace WelraRio
{
    class MySignatureEvent : PdfSignatureAppearance.ISignatureEvent
    {
        private string fullName;

        public string FullName { set => fullName = value; }

        public void GetSignatureDictionary(PdfDictionary sig)

        {
            sig.Put(PdfName.Name, new PdfString(fullName, "UnicodeBig"));
        }

    }
}
