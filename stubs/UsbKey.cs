// 替身：签章用户的USB Key（设备），以及向其中写入印章的印章系统。
// 真实设备在此无法获得；本类在内存中生成密钥对、证书和GB/T 38540-2020结构的印章，私钥不离开本类。
using System;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace WelraRio
{
    /// <summary>
    /// USB Key替身
    /// </summary>
    public class UsbKey
    {
        private const string SIGN_ALGORITHM = "SHA256withRSA";
        private AsymmetricKeyParameter privateKey;
        private byte[] certificate;
        private byte[] seal;

        /// <summary>
        /// 发放一个USB Key：新的RSA-2048密钥对、自签名证书"CN=name"，以及由制章人签名的一个印章
        /// </summary>
        /// <param name="name">签章人名称</param>
        /// <param name="picture">印章图片(PNG)</param>
        /// <param name="validStart">印章有效起始时间</param>
        /// <param name="validEnd">印章有效终止时间</param>
        /// <returns>USB Key</returns>
        public static UsbKey Issue(string name, byte[] picture, DateTime validStart, DateTime validEnd)
        {
            AsymmetricCipherKeyPair userKeys = NewKeyPair();
            AsymmetricCipherKeyPair makerKeys = NewKeyPair();
            UsbKey usbKey = new UsbKey();
            usbKey.privateKey = userKeys.Private;
            usbKey.certificate = NewCertificate("CN=" + name, userKeys).GetEncoded();
            X509Certificate makerCert = NewCertificate("CN=" + name + " Seal Maker", makerKeys);

            DerSequence sealInfo = new DerSequence(
                new DerSequence(new DerIA5String("ES"), new DerInteger(4), new DerIA5String("UsbKey")),
                new DerIA5String(Guid.NewGuid().ToString("N")),
                new DerSequence(
                    new DerInteger(1),
                    new DerUtf8String(name),
                    new DerInteger(1),
                    new DerSequence(new DerOctetString(usbKey.certificate)),
                    new DerGeneralizedTime(DateTime.UtcNow),
                    new DerGeneralizedTime(validStart.ToUniversalTime()),
                    new DerGeneralizedTime(validEnd.ToUniversalTime())),
                new DerSequence(new DerIA5String("PNG"), new DerOctetString(picture), new DerInteger(40), new DerInteger(40)));
            usbKey.seal = new DerSequence(
                sealInfo,
                new DerOctetString(makerCert.GetEncoded()),
                PkcsObjectIdentifiers.Sha256WithRsaEncryption,
                new DerBitString(Sign(makerKeys.Private, sealInfo.GetDerEncoded()))).GetDerEncoded();
            return usbKey;
        }

        /// <summary>
        /// 导出签名证书的DER编码
        /// </summary>
        public byte[] ExportCertificate()
        {
            return (byte[])certificate.Clone();
        }

        /// <summary>
        /// 读取印章的DER编码
        /// </summary>
        public byte[] ReadSeal()
        {
            return seal == null ? null : (byte[])seal.Clone();
        }

        /// <summary>
        /// 写入印章
        /// </summary>
        public void WriteSeal(byte[] sealData)
        {
            seal = sealData;
        }

        /// <summary>
        /// 用私钥对数据签名(SHA256withRSA)
        /// </summary>
        public byte[] SignData(byte[] data)
        {
            return Sign(privateKey, data);
        }

        private static byte[] Sign(AsymmetricKeyParameter key, byte[] data)
        {
            ISigner signer = SignerUtilities.GetSigner(SIGN_ALGORITHM);
            signer.Init(true, key);
            signer.BlockUpdate(data, 0, data.Length);
            return signer.GenerateSignature();
        }

        private static AsymmetricCipherKeyPair NewKeyPair()
        {
            RsaKeyPairGenerator generator = new RsaKeyPairGenerator();
            generator.Init(new KeyGenerationParameters(new SecureRandom(), 2048));
            return generator.GenerateKeyPair();
        }

        private static X509Certificate NewCertificate(string subject, AsymmetricCipherKeyPair keys)
        {
            X509V3CertificateGenerator generator = new X509V3CertificateGenerator();
            X509Name name = new X509Name(subject);
            generator.SetSerialNumber(BigInteger.ValueOf(DateTime.UtcNow.Ticks));
            generator.SetIssuerDN(name);
            generator.SetSubjectDN(name);
            generator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            generator.SetNotAfter(DateTime.UtcNow.AddYears(10));
            generator.SetPublicKey(keys.Public);
            return generator.Generate(new Asn1SignatureFactory(SIGN_ALGORITHM, keys.Private));
        }
    }
}
