/*
 * Signs generated PDFs with freshly issued keys through PdfUtil.Sign, then reopens the results
 * with PdfReader to check them. The tests cover signing straight to another file and signing twice
 * in memory before saving. They also cover the cases Sign must refuse, each with the error it is
 * expected to store in GlobalError.
 */
using System;
using System.Collections.Generic;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Xunit;

namespace WelraRio.Tests
{
    public class SignTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test makes its own picture and uses
        /// it for every key and stamp within that test.
        /// </summary>
        private readonly byte[] picture = TestFiles.MakeSealPicture();

        private UsbKey IssueKey(string name)
        {
            return UsbKey.Issue(name, picture, DateTime.Now.AddDays(-1), DateTime.Now.AddYears(1));
        }

        /// <summary>
        /// Asserts that every signature in the file verifies, and returns the signature names so
        /// that callers can count them.
        /// </summary>
        private static IList<string> VerifiedSignatures(string path)
        {
            using (PdfReader reader = new PdfReader(path))
            {
                AcroFields fields = reader.AcroFields;
                IList<string> names = fields.GetSignatureNames();
                foreach (string name in names)
                {
                    Assert.True(fields.VerifySignature(name).Verify());
                }
                return names;
            }
        }

        [Fact]
        public void SignToFileWritesAVerifiedSignatureWithTheSeal()
        {
            UsbKey usbKey = IssueKey("张三");
            string output = TestFiles.TempPath(".pdf");
            PdfUtil pdfUtil = new PdfUtil();
            Assert.True(pdfUtil.Open(TestFiles.MakePdf(PageSize.A4)));

            Assert.True(pdfUtil.Sign(new SignCertHandle(usbKey), picture, 0, 300, 100, 0, 0, 0, null, output));
            pdfUtil.Close();

            string name = Assert.Single(VerifiedSignatures(output));
            using (PdfReader reader = new PdfReader(output))
            {
                PdfPkcs7 pkcs7 = reader.AcroFields.VerifySignature(name);
                // The certificate inside the CMS must be the key's own certificate, and SignName
                // is expected to be the name issued to the key.
                Assert.Equal(usbKey.ExportCertificate(), pkcs7.SigningCertificate.GetEncoded());
                Assert.Equal("张三", pkcs7.SignName);
                PdfDictionary dictionary = reader.AcroFields.GetSignatureDictionary(name);
                // The /SESeal entry in the signature dictionary must hold exactly the seal DER
                // that the key returns.
                Assert.Equal(usbKey.ReadSeal(), dictionary.GetAsString(new PdfName("SESeal")).GetOriginalBytes());
            }
        }

        [Fact]
        public void SignInMemoryTwiceThenSave()
        {
            string path = TestFiles.MakePdf(PageSize.A4);
            PdfUtil pdfUtil = new PdfUtil();
            Assert.True(pdfUtil.Open(path));

            Assert.True(pdfUtil.Sign(new SignCertHandle(IssueKey("张三")), picture, 0, 150, 100, 0, 0, 0, null));
            // A second signature goes on the same page at another spot; Save then writes the
            // in-memory result back to path, where both signatures must verify.
            Assert.True(pdfUtil.Sign(new SignCertHandle(IssueKey("李四")), picture, 0, 400, 100, 0, 0, 0, null));
            Assert.True(pdfUtil.Save());
            pdfUtil.Close();

            Assert.Equal(2, VerifiedSignatures(path).Count);
        }

        [Fact]
        public void SignRefusesSealsThatBreakTheRules()
        {
            PdfUtil pdfUtil = new PdfUtil();
            Assert.True(pdfUtil.Open(TestFiles.MakePdf(PageSize.A4)));
            UsbKey usbKey = IssueKey("张三");

            // Placing the seal at 590 on a 595-point-wide A4 page is expected to be refused with
            // OUT_OF_PAGE.
            Assert.False(pdfUtil.Sign(new SignCertHandle(usbKey), picture, 0, 590, 100, 0, 0, 0, null));
            Assert.Same(ErrorInfo.OUT_OF_PAGE, GlobalError.GetError());

            // This seal expired a year ago, yet the expected error is SEAL_SIGNATURE_INVALID, the
            // same as for a tampered seal.
            UsbKey expired = UsbKey.Issue("张三", picture, DateTime.Now.AddYears(-2), DateTime.Now.AddYears(-1));
            Assert.False(pdfUtil.Sign(new SignCertHandle(expired), picture, 0, 300, 100, 0, 0, 0, null));
            Assert.Same(ErrorInfo.SEAL_SIGNATURE_INVALID, GlobalError.GetError());

            byte[] seal = usbKey.ReadSeal();
            // Finds the PNG bytes inside the seal DER and inverts the byte halfway through them.
            // This changes eSealInfo while the ASN.1 structure still parses.
            int pictureAt = seal.AsSpan().IndexOf(picture);
            seal[pictureAt + picture.Length / 2] ^= 0xFF;
            // The tampered seal is written into a newly issued key.
            UsbKey altered = IssueKey("张三");
            altered.WriteSeal(seal);
            Assert.False(pdfUtil.Sign(new SignCertHandle(altered), picture, 0, 300, 100, 0, 0, 0, null));
            Assert.Same(ErrorInfo.SEAL_SIGNATURE_INVALID, GlobalError.GetError());

            // A signature with 1 as its eighth argument succeeds, and after it any further
            // signature is expected to fail with DOCUMENT_PROTECTED.
            Assert.True(pdfUtil.Sign(new SignCertHandle(usbKey), picture, 0, 300, 100, 0, 0, 1, null));
            Assert.False(pdfUtil.Sign(new SignCertHandle(usbKey), picture, 0, 300, 300, 0, 0, 0, null));
            Assert.Same(ErrorInfo.DOCUMENT_PROTECTED, GlobalError.GetError());
            pdfUtil.Close();
        }
    }
}
