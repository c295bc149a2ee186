// 替身：代码所依据的修改版iTextSharp中带印章的签名重载MakeSignature.SignDetached(..., SESeal seal)。
// 该修改版在此无法获得；本类把印章写入签名字典的/SESeal，再交给iTextSharp.LGPLv2.Core的MakeSignature.SignDetached完成分离式CMS签名。
using System.Collections.Generic;
using iTextSharp.text.pdf;
using iTextSharp.text.pdf.security;
using Org.BouncyCastle.X509;

namespace WelraRio
{
    /// <summary>
    /// 带印章的PDF签名
    /// </summary>
    public class MakeSignature
    {
        /// <summary>
        /// 分离式签名，并把印章写入签名字典
        /// </summary>
        public static void SignDetached(PdfSignatureAppearance sap, IExternalSignature externalSignature, ICollection<X509Certificate> chain,
            ICollection<ICrlClient> crlList, IOcspClient ocspClient, ITsaClient tsaClient, int estimatedSize, CryptoStandard sigtype, SESeal seal)
        {
            sap.SignatureEvent = new SealSignatureEvent(sap.SignatureEvent, seal);
            iTextSharp.text.pdf.security.MakeSignature.SignDetached(sap, externalSignature, chain, crlList, ocspClient, tsaClient,
                estimatedSize + seal.Encoded.Length, sigtype);
        }

        private class SealSignatureEvent : PdfSignatureAppearance.ISignatureEvent
        {
            private PdfSignatureAppearance.ISignatureEvent appearanceEvent;
            private SESeal seal;

            public SealSignatureEvent(PdfSignatureAppearance.ISignatureEvent appearanceEvent, SESeal seal)
            {
                this.appearanceEvent = appearanceEvent;
                this.seal = seal;
            }

            public void GetSignatureDictionary(PdfDictionary sig)
            {
                if (appearanceEvent != null)
                {
                    appearanceEvent.GetSignatureDictionary(sig);
                }
                sig.Put(new PdfName("SESeal"), new PdfString(seal.Encoded).SetHexWriting(true));
            }
        }
    }
}
