/*
 * Holds unsigned algorithm identifier constants named for the SM3 hash and several SM2 variants.
 */
namespace WelraRio
{
    public class OIDS
    {		//OID 参数
        public const uint SGD_SM3 = 0x00000001;
        public const uint SGD_SM2 = 0x00020100;
        public const uint SGD_SM2_1 = 0x00020200;
        public const uint SGD_SM2_2 = 0x00020400;
        public const uint SGD_SM2_3 = 0x00020800;
    }
}
