/*
 * Holds a seal maker's certificate and private key, and parses seals from Base64 DER text.
 * GetBase64SESeal uses neither field, so code that only reads seals passes null for both.
 */
using System;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.X509;

namespace WelraRio
{
    /// <summary>
    /// 电子印章操作
    /// </summary>
    public class SESealOP
    {
        /// <summary>
        /// 制章人证书，制作印章时使用
        /// </summary>
        private X509Certificate makerCert;

        /// <summary>
        /// 制章人私钥，制作印章时使用
        /// </summary>
        private AsymmetricKeyParameter makerKey;

        /// <summary>
        /// 构造印章操作，只读取印章时两者均可为null
        /// </summary>
        /// <param name="makerCert">制章人证书</param>
        /// <param name="makerKey">制章人私钥</param>
        public SESealOP(X509Certificate makerCert, AsymmetricKeyParameter makerKey)
        {
            this.makerCert = makerCert;
            this.makerKey = makerKey;
        }

        /// <summary>
        /// 从Base64字符串解析印章
        /// </summary>
        /// <param name="base64Seal">印章DER编码的Base64字符串</param>
        /// <returns>印章，不是印章时为null</returns>
        public SESeal GetBase64SESeal(string base64Seal)
        {
            // Each of these ends in null: bad Base64, a null string, and ASN.1 that does not fit
            // the SESeal layout. Callers cannot tell these cases apart.
            try
            {
                return new SESeal(Convert.FromBase64String(base64Seal));
            }
            catch
            {
                return null;
            }
        }
    }
}
