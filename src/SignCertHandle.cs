using System;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.X509;

namespace WelraRio
{
    /// <summary>
    /// 签名证书句柄，持有USB Key并读取其中的签名证书
    /// </summary>
    public class SignCertHandle
    {
        /// <summary>
        /// 签名用的USB Key
        /// </summary>
        public UsbKey UsbKey { get; }

        /// <summary>
        /// 签名证书DER编码的Base64字符串
        /// </summary>
        public string CertBase64 { get; }

        /// <summary>
        /// 签名证书主题的通用名，形如"CN=张三"
        /// </summary>
        public string CertCN { get; }

        /// <summary>
        /// 从USB Key构造签名证书句柄
        /// </summary>
        /// <param name="usbKey">USB Key</param>
        public SignCertHandle(UsbKey usbKey)
        {
            UsbKey = usbKey;
            // Read once, so CertBase64 and CertCN stay fixed for the handle's lifetime.
            byte[] certBytes = usbKey.ExportCertificate();
            X509Certificate cert = new X509CertificateParser().ReadCertificate(certBytes);
            CertBase64 = Convert.ToBase64String(certBytes);
            // Only the first CN is kept; a subject with no CN makes the indexer throw and the
            // constructor fails.
            CertCN = "CN=" + cert.SubjectDN.GetValueList(X509Name.CN)[0];
        }
    }
}
