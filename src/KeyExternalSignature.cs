using iTextSharp.text.pdf.security;

namespace WelraRio
{
    /// <summary>
    /// 由USB Key完成的外部签名
    /// </summary>
    public class KeyExternalSignature : IExternalSignature
    {
        /// <summary>
        /// 签名证书句柄
        /// </summary>
        public SignCertHandle signCertHandle;

        /// <summary>
        /// These must name the algorithms the key actually uses, because iTextSharp records them in
        /// the CMS signature.
        /// </summary>
        public string GetHashAlgorithm()
        {
            return "SHA-256";
        }

        public string GetEncryptionAlgorithm()
        {
            return "RSA";
        }

        /// <summary>
        /// 用USB Key对数据签名
        /// </summary>
        /// <param name="message">待签名数据</param>
        /// <returns>签名值</returns>
        public byte[] Sign(byte[] message)
        {
            // The message is not yet hashed; the key hashes and signs it in one step.
            return signCertHandle.UsbKey.SignData(message);
        }
    }
}
