using System;
using Org.BouncyCastle.Asn1;

namespace WelraRio
{
    /// <summary>
    /// 电子印章，结构见GB/T 38540-2020：
    /// SESeal ::= SEQUENCE { eSealInfo SES_SealInfo, cert OCTET STRING, signAlgID OBJECT IDENTIFIER, signedValue BIT STRING }
    /// </summary>
    public class SESeal
    {
        /// <summary>
        /// 印章信息eSealInfo的DER编码，即制章人签名的数据
        /// </summary>
        public byte[] SealInfo { get; }

        /// <summary>
        /// 印章图片数据
        /// </summary>
        public byte[] PictureData { get; }

        /// <summary>
        /// 印章有效起始时间(UTC)
        /// </summary>
        public DateTime ValidStart { get; }

        /// <summary>
        /// 印章有效终止时间(UTC)
        /// </summary>
        public DateTime ValidEnd { get; }

        /// <summary>
        /// 制章人证书的DER编码
        /// </summary>
        public byte[] Cert { get; }

        /// <summary>
        /// 签名算法标识
        /// </summary>
        public DerObjectIdentifier SignAlgID { get; }

        /// <summary>
        /// 制章人对印章信息的签名值
        /// </summary>
        public byte[] SignedValue { get; }

        /// <summary>
        /// 印章本身的DER编码
        /// </summary>
        public byte[] Encoded { get; }

        /// <summary>
        /// 从DER编码解析印章，结构错误时抛出异常
        /// </summary>
        /// <param name="der">印章的DER编码</param>
        public SESeal(byte[] der)
        {
            // eSealInfo elements 2 and 3 are property and picture; property[5] and [6] are the
            // validity start and end, picture[1] is the image. A short sequence or wrong type
            // throws.
            Asn1Sequence seal = Asn1Sequence.GetInstance(Asn1Object.FromByteArray(der));
            Asn1Sequence sealInfo = Asn1Sequence.GetInstance(seal[0]);
            Asn1Sequence property = Asn1Sequence.GetInstance(sealInfo[2]);
            Asn1Sequence picture = Asn1Sequence.GetInstance(sealInfo[3]);
            // Re-encoded as DER; only a seal that was DER to begin with gives back the exact bytes
            // the maker signed.
            SealInfo = sealInfo.GetDerEncoded();
            PictureData = Asn1OctetString.GetInstance(picture[1]).GetOctets();
            ValidStart = Asn1GeneralizedTime.GetInstance(property[5]).ToDateTime();
            ValidEnd = Asn1GeneralizedTime.GetInstance(property[6]).ToDateTime();
            Cert = Asn1OctetString.GetInstance(seal[1]).GetOctets();
            SignAlgID = DerObjectIdentifier.GetInstance(seal[2]);
            SignedValue = DerBitString.GetInstance(seal[3]).GetOctets();
            Encoded = seal.GetDerEncoded();
        }
    }
}
