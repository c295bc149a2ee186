/*
 * Reads the seal stored in a key, either as Base64 DER or as its picture, and validates a parsed
 * seal. getSealPic goes from the key to DER, then to Base64, then back into an SESeal through
 * SESealOP, so a null at any step gives null. CheckSeal accepts a seal only if two things hold:
 * the certificate embedded in it verifies the signature over the eSealInfo DER, and the current
 * UTC time falls within the seal's dates.
 */
using System;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace WelraRio
{
    /// <summary>
    /// 读取和验证USB Key中的印章
    /// </summary>
    public class KeySignCert
    {
        /// <summary>
        /// 读取USB Key中的印章
        /// </summary>
        /// <param name="signCertHandle">签名证书句柄</param>
        /// <returns>印章DER编码的Base64字符串，没有印章时为null</returns>
        public string getSeal(SignCertHandle signCertHandle)
        {
            byte[] seal = signCertHandle.UsbKey.ReadSeal();
            if (seal == null)
            {
                return null;
            }
            return Convert.ToBase64String(seal);
        }

        /// <summary>
        /// 读取USB Key中印章的图片
        /// </summary>
        /// <param name="signCertHandle">签名证书句柄</param>
        /// <returns>印章图片的Base64字符串，没有印章时为null</returns>
        public string getSealPic(SignCertHandle signCertHandle)
        {
            // A missing seal makes getSeal return null, and Convert.FromBase64String(null) throws
            // inside GetBase64SESeal, which turns that into null. As a result, a missing seal and
            // an unparsable seal look the same here.
            SESeal seal = new SESealOP(null, null).GetBase64SESeal(getSeal(signCertHandle));
            if (seal == null)
            {
                return null;
            }
            return Convert.ToBase64String(seal.PictureData);
        }

        /// <summary>
        /// 验证印章：制章人签名有效，且当前时间在印章有效期内
        /// </summary>
        /// <param name="seal">印章</param>
        /// <returns>true有效</returns>
        public bool CheckSeal(SESeal seal)
        {
            if (seal == null)
            {
                return false;
            }
            // An exception while parsing the certificate, resolving the algorithm identifier or
            // verifying counts as invalid, just as a signature mismatch does.
            try
            {
                X509Certificate makerCert = new X509CertificateParser().ReadCertificate(seal.Cert);
                ISigner signer = SignerUtilities.GetSigner(seal.SignAlgID);
                signer.Init(false, makerCert.GetPublicKey());
                signer.BlockUpdate(seal.SealInfo, 0, seal.SealInfo.Length);
                if (!signer.VerifySignature(seal.SignedValue))
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
            DateTime now = DateTime.UtcNow;
            // Both bounds are inclusive, so a seal whose ValidEnd equals the current time still
            // passes.
            return now >= seal.ValidStart && now <= seal.ValidEnd;
        }
    }
}
