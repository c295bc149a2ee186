/*
 * Loads a PDF into an unmanaged memory copy, answers page count and size queries, and adds a
 * visible, detached CMS signature that shows a seal image. Open copies the file via
 * Misc.ReadFileToMemory into an UnmanagedMemoryStream, keeps its base address and length in memPtr
 * and memLen, and parses it with a PdfReader; SaveAs writes those same bytes out. The first Sign
 * overload writes the signed result to a named file and leaves the loaded document unchanged,
 * while the second writes into Global.GlobalStream and then reloads the reader from it. Each
 * public method but HasOpen first clears GlobalError and, on failure, sets an ErrorInfo and
 * returns false or 0. Open must succeed before any other call; Close releases the buffer, the
 * shared stream and the reader.
 */
using iTextSharp.text.pdf;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Org.BouncyCastle.X509;
using WelraRio;
using System.IO;
using System.Runtime.InteropServices.ComTypes;
using iTextSharp.text.pdf.security;
using iTextSharp.text;

namespace WelraRio
{
    /// <summary>
    /// Pdf操作接口，包括Pdf签章定位
    /// </summary>
    public class PdfUtil
    {
        #region 变量
        /// <summary>
        /// Base address of the unmanaged copy of the document, taken from the stream's
        /// PositionPointer at position 0. Close and ReloadPdfFromStreamAndCloseBuffer release it
        /// with Marshal.FreeHGlobal, so the buffer Misc returns must have been allocated with
        /// Marshal.AllocHGlobal.
        /// </summary>
        private IntPtr memPtr = new IntPtr(0);
        #endregion 变量
        #region 属性
        /// <summary>
        /// 表示在pdf打开的文件
        /// </summary>
        private PdfReader reader;

        /// <summary>
        /// 时间戳服务器地址
        /// </summary>
        public string TimeStampUrl=null;
        #endregion

        #region 方法
        /// <summary>
        /// 得到当前pdf流是否已经打开
        /// </summary>
        /// <returns>true已经打开</returns>
        public bool HasOpen()
        {
            // Open state rests on the reader alone; stream and memPtr are set together with it and
            // released with it.
            return reader != null;
        }

        /// <summary>
        /// 关闭一个以前打开的Pdf文件
        /// </summary>
        /// <returns>ture成功</returns>
        public bool Close()
        {
            GlobalError.ClearError();
            if (!HasOpen())
            {
                GlobalError.ClearError();
                GlobalError.SetError(ErrorInfo.HAS_NOT_OPEN);
                return false;
            }
            // The native buffer is freed before the stream that wraps it is closed; nothing reads
            // through the stream in between.
            if (memPtr != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(memPtr);
                memPtr = IntPtr.Zero;
            }
            // Also drops any buffer left in the shared Global.GlobalStream by in-memory signing,
            // so Close affects state outside this instance.
            if (Global.GlobalStream != null)
            {
                Global.GlobalStream.Close();
                Global.GlobalStream.Dispose();
                Global.GlobalStream = null;
            }
            if (reader != null)
            {
                reader.Close();
                reader.Dispose();
                reader = null;
            }
            if (stream != null)
            {
                stream.Close();
                stream.Dispose();
                stream = null;
            }
            // filename, bFromFile and memLen keep their old values; only the null reader makes
            // Save and SaveAs refuse afterwards.
            return true;
        }

        /// <summary>
        /// 另存一个已经打开的Pdf文件
        /// </summary>
        /// <param name="anotherfilename">另存文件名</param>
        /// <returns>ture成功</returns>
        public bool SaveAs(string anotherfilename)
        {

            GlobalError.ClearError();
            if (!HasOpen())
            {
                GlobalError.ClearError();
                GlobalError.SetError(ErrorInfo.HAS_NOT_OPEN);
                return false;
            }
            FileStream outFs = null;
            byte[] docData = null;
            try
            {
                // FileMode.Create truncates an existing file, and any exception from opening it is
                // reported as CREATE_FILE_ERROR. The bytes come from memory, not from the source
                // file, so the target may be the very file Open read.
                outFs = new FileStream(anotherfilename, FileMode.Create);
            }
            catch
            {
                GlobalError.ClearError();
                GlobalError.SetError(ErrorInfo.CREATE_FILE_ERROR);
                return false;
            }
            unsafe
            {
                // Wraps memLen bytes at memPtr and copies them into a managed array; a 1,024-byte
                // document gives a 1,024-byte array and a 1,024-byte file. After in-memory signing
                // memPtr holds the reloaded signed bytes, so those are what get written.
                UnmanagedMemoryStream dataStream = new UnmanagedMemoryStream((byte*)memPtr.ToPointer(), memLen, memLen, FileAccess.ReadWrite);
                docData = new byte[memLen];
                int dataLen = dataStream.Read(docData, 0, (int)dataStream.Length);
                dataStream.Close();
                dataStream.Dispose();
                // Writes the count Read reported, which for an unmanaged stream read from position
                // 0 with its full length is the whole buffer.
                outFs.Write(docData, 0, dataLen);
            }
            outFs.Close();
            outFs.Dispose();
            return true;
        }

        /// <summary>
        /// 保存文件
        /// </summary>
        /// <returns>true成功</returns>
        public bool Save()
        {
            GlobalError.ClearError();
            if (!HasOpen())
            {
                GlobalError.ClearError();
                GlobalError.SetError(ErrorInfo.HAS_NOT_OPEN);
                return false;
            }
            // Overwrites the path recorded by Open through SaveAs; when the document is not
            // flagged as file-backed there is no path, so CANNT_SAVE is set instead.
            if (bFromFile)
            {
                return SaveAs(filename);
            }
            else
            {
                GlobalError.ClearError();
                GlobalError.SetError(ErrorInfo.CANNT_SAVE);
                return false;
            }
        }

        /// <summary>
        /// 打开一个Pdf文件
        /// </summary>
        /// <param name="filename">文件名</param>
        /// <returns>ture成功</returns>
        unsafe public bool Open(string filename)
        {
            GlobalError.ClearError();
            // Existence is checked before the previous document is closed, so naming a missing
            // file leaves the current document loaded.
            if (!File.Exists(filename))
            {
                GlobalError.ClearError();
                GlobalError.SetError(ErrorInfo.FILE_NOT_FOUND);
                return false;
            }
            if (HasOpen())
            {
                Close();//关闭一个以前打开的
            }
            try
            {
                // Copies the whole file into unmanaged memory; a null result is reported as
                // OPEN_FAILD, while a thrown exception falls to the outer catch.
                stream = Misc.ReadFileToMemory(filename);
                if (stream == null)
                {
                    GlobalError.ClearError();
                    GlobalError.SetError(ErrorInfo.OPEN_FAILD);
                    return false;
                }
                stream.Position = 0;
                // Position was just reset to 0, so PositionPointer yields the start of the buffer,
                // which SaveAs and the release code later rely on.
                memPtr = new IntPtr(stream.PositionPointer);
                memLen = (int)stream.Length;
                // A parse failure throws and is reported as PDF_NOT_WELL_FORMED, leaving filename
                // and bFromFile unchanged.
                reader = new PdfReader(stream);
                try
                {
                    // Appends, without separators, to the static Global.strDocInfo rather than
                    // replacing it. A missing key makes the Info dictionary indexer throw, and the
                    // empty catch then skips that entry and all later ones, e.g. no Creator means
                    // neither date is added.
                    Global.strDocInfo += reader.Info["Producer"].ToString();
                    Global.strDocInfo += reader.Info["Creator"].ToString();
                    Global.strDocInfo += reader.Info["CreationDate"].ToString();
                    Global.strDocInfo += reader.Info["ModDate"].ToString();
                }
                catch { }
            }
            catch (Exception)
            {
                GlobalError.ClearError();
                GlobalError.SetError(ErrorInfo.PDF_NOT_WELL_FORMED);
                return false;
            }
            // Recorded only after a successful parse, for Save to overwrite later.
            this.filename = filename;
            this.bFromFile = true;
            return true;
        }
        /// <summary>
        /// Returns 0 with HAS_NOT_OPEN when nothing is loaded, so check GlobalError rather than the
        /// number alone.
        /// </summary>
        public int GetPageCount()
        {
            GlobalError.ClearError();
            if (!HasOpen())
            {
                GlobalError.ClearError();
                GlobalError.SetError(ErrorInfo.HAS_NOT_OPEN);
                return 0;
            }
            return reader.NumberOfPages;
        }
        public int GetPageWidth(int pageIndex)
        {
            GlobalError.ClearError();
            if (!HasOpen())
            {
                GlobalError.ClearError();
                GlobalError.SetError(ErrorInfo.HAS_NOT_OPEN);
                return 0;
            }
            // pageIndex is zero-based while iText numbers pages from 1: with 3 pages, index 2
            // reads page 3 and index 3 fails with INDEX_OUT_OF_BOUNDS.
            if (pageIndex >= GetPageCount() || pageIndex < 0)
            {
                GlobalError.ClearError();
                GlobalError.SetError(ErrorInfo.INDEX_OUT_OF_BOUNDS);
                return 0;
            }
            // GetPageSize gives the unrotated page box, and the cast truncates, so a width of
            // 595.3 points returns 595.
            return (int)reader.GetPageSize(pageIndex + 1).Width;
        }
        public int GetPageHeight(int pageIndex)
        {
            GlobalError.ClearError();
            if (!HasOpen())
            {
                GlobalError.ClearError();
                GlobalError.SetError(ErrorInfo.HAS_NOT_OPEN);
                return 0;
            }
            if (pageIndex >= GetPageCount() || pageIndex < 0)
            {
                GlobalError.ClearError();
                GlobalError.SetError(ErrorInfo.INDEX_OUT_OF_BOUNDS);
                return 0;
            }
            // Same truncation as the width; Sign uses this value to turn a distance from the top
            // edge into PDF's bottom-up y coordinate.
            return (int)reader.GetPageSize(pageIndex + 1).Height;
        }
        /// <summary>
        /// Decodes picdata as an image, which throws for data System.Drawing cannot read, but then
        /// ignores the image's size. Both width and height become 113.385826 formatted and parsed
        /// back under the current culture and truncated, that is 113. With picdata null both ref
        /// values stay as the caller passed them.
        /// </summary>
        private void GetSealSize(byte[] picdata, ref int width, ref int height)
        {
            GlobalError.ClearError();
            string strPicWidth = null;
            string strPicHeight = null;
            if (picdata != null)
            {
                MemoryStream tempStream = new MemoryStream(picdata);
                System.Drawing.Image image = System.Drawing.Image.FromStream(tempStream);
                // Both sizes use the same constant, so the seal area is square whenever picdata is
                // given.
                strPicWidth = 113.385826f.ToString();

                strPicHeight = 113.385826f.ToString();

                tempStream.Close();
                tempStream.Dispose();
                tempStream = null;
                image.Dispose();
                image = null;

            }
            if (strPicWidth != null && !strPicWidth.Equals(string.Empty))
            {
                width = (int)float.Parse(strPicWidth);

            }
            if (strPicHeight != null && !strPicHeight.Equals(string.Empty))
            {
                height = (int)float.Parse(strPicHeight);
            }
        }
        private string filename=null;
        /// <summary>
        /// Starts true and Open sets it true again; Save refuses when it is false.
        /// </summary>
        private bool bFromFile = true;
        /// <summary>
        /// Unmanaged stream over the document copy; the reader is built on it, and it is replaced
        /// together with memPtr and memLen.
        /// </summary>
        private UnmanagedMemoryStream stream;
        /// <summary>
        /// Byte length of the buffer at memPtr, cast from the stream length to int.
        /// </summary>
        private int memLen = 0;
        /// <summary>
        /// Swaps the loaded document for a copy of memoryStream: the old stream and buffer are
        /// released, the new bytes copied to unmanaged memory, a new reader built over them, and
        /// the source buffer then closed and disposed. filename and bFromFile are untouched, so
        /// after in-memory signing Save overwrites the file from Open with the signed bytes.
        /// </summary>
        public unsafe bool ReloadPdfFromStreamAndCloseBuffer(BufferStream memoryStream)
        {
            GlobalError.ClearError();
            if (stream != null)
            {

                stream.Close();
                stream.Dispose();
                stream = null;

            }

            if (memPtr != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(memPtr);
                memPtr = IntPtr.Zero;

            }
            // A null copy returns false without setting an error, after the previous stream and
            // buffer are already gone.
            stream = Misc.ReadStreamToMemery(memoryStream);
            if (stream == null)
            {

                return false;
            }
            stream.Position = 0;
            memPtr = new IntPtr(stream.PositionPointer);
            memLen = (int)stream.Length;
            if (reader != null)
            {
                reader.Close();
                reader.Dispose();
                reader = null;
            }
            // The next Sign reads this signed revision, so further signatures are appended after
            // the existing ones.
            reader = new PdfReader(stream);
            if (memoryStream != null)
            {
                memoryStream.CloseBuffer();
                memoryStream.DisposeBuffer(true);
                // This clears only the parameter; the caller still holds its reference, which is
                // why Sign disposes and nulls Global.GlobalStream itself afterwards.
                memoryStream = null;

            }
            return true;
        }

        /// <summary>
        /// 给一个已经打开的Pdf文件签章，并保存到指定文件
        /// </summary>
        /// <param name="signCertHandle">签名证书句柄</param>
        /// <param name="picdata">印章图片字节数组</param>
        /// <param name="pageIndex">页索引，从0开始</param>
        /// <param name="left">印章中心到页面左边沿的距离，单位为磅(1英寸/72)</param>
        /// <param name="top">到页面上边沿的距离，单位为磅</param>
        /// <param name="width">印章宽度</param>
        /// <param name="height">印章高度</param>
        /// <param name="flag">1表示签章后文档不允许修改</param>
        /// <param name="timeStampUrl">时间戳服务器地址</param>
        /// <param name="filepath">输出文件名</param>
        /// <returns>ture成功</returns>
        public bool Sign(SignCertHandle signCertHandle, byte[] picdata, int pageIndex, int left, int top, int width, int height, int flag, string timeStampUrl, string filepath)
        {
            // This overload writes the signed PDF to filepath and never reloads the reader, so the
            // loaded document, and whatever Save or SaveAs later write, remain the unsigned
            // version.
            FileStream fos = null;
            GlobalError.ClearError();
            KeySignCert keySignCert = new KeySignCert();
            if (!HasOpen())
            {
                GlobalError.ClearError();
                GlobalError.SetError(ErrorInfo.HAS_NOT_OPEN);
                return false;
            }
            // Whenever picdata is non-null this forces width and height to 113; picdata serves
            // only for this, and the drawn picture comes from getSealPic.
            GetSealSize(picdata, ref width, ref height);
            if (reader == null)
            {
                GlobalError.ClearError();
                GlobalError.SetError(ErrorInfo.HAS_NOT_OPEN);
                return false;
            }
            if (pageIndex >= GetPageCount() || pageIndex < 0)
            {
                GlobalError.ClearError();
                GlobalError.SetError(ErrorInfo.INDEX_OUT_OF_BOUNDS);
                return false;
            }

            int pageHeight = GetPageHeight(pageIndex);
            int pageWidth = GetPageWidth(pageIndex);
            // Turns top, measured down from the upper edge, into a lower y in PDF's upward
            // coordinates: page height 842, top 100 and height 113 give bottom 629.
            int bottom = pageHeight - top - height;
            // This test uses left as passed, before it is shifted to the seal's left edge: on a
            // 595-point page with a 113-point seal, left up to 482 passes.
            if (left > pageWidth - width || top > pageHeight - height)
            {
                GlobalError.ClearError();
                GlobalError.SetError(ErrorInfo.OUT_OF_PAGE);
                return false;
            }

            if (left < 0 || top < 0)
            {
                GlobalError.ClearError();
                GlobalError.SetError(ErrorInfo.OUT_OF_PAGE);
                return false;
            }
            //签名结果
            bool bResult = false;
            try
            {
                // A document already certified with no changes allowed is refused here, including
                // output of an earlier Sign with flag 1.
                if (reader.GetCertificationLevel() == PdfSignatureAppearance.CERTIFIED_NO_CHANGES_ALLOWED)
                {
                    GlobalError.ClearError();
                    GlobalError.SetError(ErrorInfo.DOCUMENT_PROTECTED);
                    return false;
                }
                // Handed to SignDetached as the external signer, carrying the handle whose key
                // produces the signature.
                KeyExternalSignature external = new KeyExternalSignature();
                external.signCertHandle = signCertHandle;
                SESealOP sealOP = new SESealOP(null, null);
                // Fetched from the key; null or empty sets an ad-hoc ErrorInfo with code -1.
                string seal = keySignCert.getSeal(signCertHandle);
                if (seal == null || seal.Equals(""))
                {
                    GlobalError.ClearError();
                    GlobalError.SetError(new ErrorInfo(-1, "获取签章失败"));
                    return false;
                }
                //验证签名印章是否为用户的有效印章
                SESeal signSeal = sealOP.GetBase64SESeal(seal);
                // The parsed seal is checked before any output file is created, so a rejected seal
                // leaves filepath untouched.
                if (keySignCert.CheckSeal(signSeal) == false)
                {
                    GlobalError.ClearError();
                    GlobalError.SetError(ErrorInfo.SEAL_SIGNATURE_INVALID);
                    return false;
                }
                //签名证书
                byte[] certBytes = Convert.FromBase64String(signCertHandle.CertBase64);
                ICollection<X509Certificate> certs = new List<X509Certificate>();
                X509Certificate bstCert = null;
                if (certBytes != null)
                {
                    bstCert = new X509CertificateParser().ReadCertificate(certBytes);
                    certs.Add(bstCert); //数字证书
                }
                else
                {
                    GlobalError.ClearError();
                    GlobalError.SetError(ErrorInfo.GET_CERTIFICATE_ERROR);
                    return false;
                }

                //获取到签章
                string sealpic = keySignCert.getSealPic(signCertHandle);
                // The picture drawn in the signature box is this Base64 image from the key;
                // Image.GetInstance detects its format from the bytes.
                byte[] imgs = Convert.FromBase64String(sealpic);
                DateTime dt = DateTime.Now;
                // FileMode.Create truncates any existing filepath before signing begins.
                using (fos = new FileStream(filepath, FileMode.Create))
                {
                    PdfStamper stamper = null;
                    // '\0' keeps the PDF version, the null temp file keeps the work in memory, and
                    // append true writes an incremental update so earlier signatures stay intact.
                    using (stamper = PdfStamper.CreateSignature(reader, fos, '\0', null, true))
                    {
                        //加图片印章
                        PdfSignatureAppearance appearance = stamper.SignatureAppearance;
                        appearance.Image = Image.GetInstance(imgs);
                        appearance.SignDate = dt;
                        // Blank text layers leave the seal image as the only visible content of
                        // the box.
                        appearance.Layer2Text = "";
                        appearance.Layer4Text = "";
                        appearance.Acro6Layers = true;
                        // Flag 1 certifies the result with no changes allowed, so signing that
                        // output again fails the check above with DOCUMENT_PROTECTED.
                        if (flag == 1)
                        {
                            appearance.CertificationLevel = PdfSignatureAppearance.CERTIFIED_NO_CHANGES_ALLOWED;
                        }
                        // Drops the first three characters of the certificate CN before storing it
                        // as the signature's /Name, e.g. "CN=abc" becomes "abc"; a value shorter
                        // than three characters throws and becomes SIGN_ERROR.
                        var signatureEvent = new MySignatureEvent { FullName = signCertHandle.CertCN.Substring(3, signCertHandle.CertCN.Length - 3) };
                        appearance.SignatureEvent = signatureEvent;
                        // left and top were the seal centre; with width equal to height this
                        // centres the box. Left 300 and width 113 give x 244 to 357, and bottom
                        // 629 plus 56 gives y 685 to 798, centred near 842 minus 100.
                        left = left - width / 2;
                        bottom = bottom + width / 2;
                        appearance.SetVisibleSignature(
                            new iTextSharp.text.Rectangle(left, bottom, left + width, bottom + height),
                            pageIndex + 1, null);

                        TsaClientBouncyCastle tsc = null;
                        // A null, empty or all-blank URL signs without a timestamp.
                        if (timeStampUrl != null && !timeStampUrl.Trim().Equals(""))
                        {
                            tsc = new TsaClientBouncyCastle(timeStampUrl); //timeStamp Server
                        }

                        // Reserves the image size plus 8,192 bytes for the CMS container, e.g.
                        // 20,000 image bytes reserve 28,192; if the signature needs more, iText
                        // throws and the catch reports SIGN_ERROR. signSeal is passed along to
                        // SignDetached as well.
                        MakeSignature.SignDetached(stamper.SignatureAppearance,
                            external, certs, null, null, tsc, imgs.Length + 8192, CryptoStandard.Cms, signSeal);
                        stamper.Close();
                        stamper.Dispose();
                        stamper = null;
                    }
                }
                bResult = true;
            }
            catch (Exception e)
            {
                GlobalError.ClearError();
                // Keeps SIGN_ERROR's number and appends the exception message after a colon, so
                // the text varies while ErrorNo stays -36.
                GlobalError.SetError(new ErrorInfo(ErrorInfo.SIGN_ERROR.ErrorNo, ErrorInfo.SIGN_ERROR.ErrorMsg + ":" + e.Message));
                bResult = false;
            }
            if (!bResult)
            {
                return false;
            }
            if (fos != null)
            {
                fos.Close();
                fos.Dispose();
                fos = null;
            }
            return true;
        }

        /// <summary>
        /// Runs the same checks and signing as the file overload, but into memory; on success the
        /// loaded document is replaced by the signed one, so a later Save writes it to the file
        /// from Open.
        /// </summary>
        public bool Sign(SignCertHandle signCertHandle, byte[] picdata, int pageIndex, int left, int top, int width, int height, int flag, string timeStampUrl)
        {
            GlobalError.ClearError();
            KeySignCert keySignCert = new KeySignCert();
            if (!HasOpen())
            {
                GlobalError.ClearError();
                GlobalError.SetError(ErrorInfo.HAS_NOT_OPEN);
                return false;
            }
            GetSealSize(picdata, ref width, ref height);
            if (reader == null)
            {
                GlobalError.ClearError();
                GlobalError.SetError(ErrorInfo.HAS_NOT_OPEN);
                return false;
            }
            if (pageIndex >= GetPageCount() || pageIndex < 0)
            {
                GlobalError.ClearError();
                GlobalError.SetError(ErrorInfo.INDEX_OUT_OF_BOUNDS);
                return false;
            }

            int pageHeight = GetPageHeight(pageIndex);
            int pageWidth = GetPageWidth(pageIndex);
            int bottom = pageHeight - top - height;
            if (left > pageWidth - width || top > pageHeight - height)
            {
                GlobalError.ClearError();
                GlobalError.SetError(ErrorInfo.OUT_OF_PAGE);
                return false;
            }

            if (left < 0 || top < 0)
            {
                GlobalError.ClearError();
                GlobalError.SetError(ErrorInfo.OUT_OF_PAGE);
                return false;
            }
            //签名结果
            bool bResult = false;
            try
            {
                if (reader.GetCertificationLevel() == PdfSignatureAppearance.CERTIFIED_NO_CHANGES_ALLOWED)
                {
                    GlobalError.ClearError();
                    GlobalError.SetError(ErrorInfo.DOCUMENT_PROTECTED);
                    return false;
                }
                KeyExternalSignature external = new KeyExternalSignature();
                external.signCertHandle = signCertHandle;
                SESealOP sealOP = new SESealOP(null, null);
                string seal = keySignCert.getSeal(signCertHandle);
                if (seal == null || seal.Equals(""))
                {
                    GlobalError.ClearError();
                    GlobalError.SetError(new ErrorInfo(-1, "获取签章失败"));
                    return false;
                }
                //验证签名印章是否为用户的有效印章
                SESeal signSeal = sealOP.GetBase64SESeal(seal);
                if (keySignCert.CheckSeal(signSeal) == false)
                {
                    GlobalError.ClearError();
                    GlobalError.SetError(ErrorInfo.SEAL_SIGNATURE_INVALID);
                    return false;
                }
                //签名证书
                byte[] certBytes = Convert.FromBase64String(signCertHandle.CertBase64);
                ICollection<X509Certificate> certs = new List<X509Certificate>();
                X509Certificate bstCert = null;
                if (certBytes != null)
                {
                    bstCert = new X509CertificateParser().ReadCertificate(certBytes);
                    certs.Add(bstCert); //数字证书
                }
                else
                {
                    GlobalError.ClearError();
                    GlobalError.SetError(ErrorInfo.GET_CERTIFICATE_ERROR);
                    return false;
                }

                //获取到签章
                string sealpic = keySignCert.getSealPic(signCertHandle);
                byte[] imgs = Convert.FromBase64String(sealpic);
                DateTime dt = DateTime.Now;
                // The using block disposes this BufferStream object, yet
                // ReloadPdfFromStreamAndCloseBuffer reads it afterwards and only then closes and
                // disposes its buffer, so its data must outlast Dispose.
                using (Global.GlobalStream = new BufferStream())
                {
                    PdfStamper stamper = null;
                    // Append mode again keeps earlier signatures, which matters here because this
                    // reader may already hold a document signed by a previous call.
                    using (stamper = PdfStamper.CreateSignature(reader, Global.GlobalStream, '\0', null, true))
                    {
                        //加图片印章
                        PdfSignatureAppearance appearance = stamper.SignatureAppearance;
                        appearance.Image = Image.GetInstance(imgs);
                        appearance.SignDate = dt;
                        appearance.Layer2Text = "";
                        appearance.Layer4Text = "";
                        appearance.Acro6Layers = true;
                        if (flag == 1)
                        {
                            appearance.CertificationLevel = PdfSignatureAppearance.CERTIFIED_NO_CHANGES_ALLOWED;
                        }
                        var signatureEvent = new MySignatureEvent { FullName = signCertHandle.CertCN.Substring(3, signCertHandle.CertCN.Length - 3) };
                        appearance.SignatureEvent = signatureEvent;
                        // Same centre-to-corner shift as the file overload.
                        left = left - width / 2;
                        bottom = bottom + width / 2;
                        appearance.SetVisibleSignature(
                            new iTextSharp.text.Rectangle(left, bottom, left + width, bottom + height),
                            pageIndex + 1, null);

                        TsaClientBouncyCastle tsc = null;
                        if (timeStampUrl != null && !timeStampUrl.Trim().Equals(""))
                        {
                            tsc = new TsaClientBouncyCastle(timeStampUrl); //timeStamp Server
                        }

                        MakeSignature.SignDetached(stamper.SignatureAppearance,
                            external, certs, null, null, tsc, imgs.Length + 8192, CryptoStandard.Cms, signSeal);
                        stamper.Close();
                        stamper.Dispose();
                        stamper = null;
                    }
                }
                bResult = true;
            }
            catch (Exception e)
            {
                GlobalError.ClearError();
                GlobalError.SetError(new ErrorInfo(ErrorInfo.SIGN_ERROR.ErrorNo, ErrorInfo.SIGN_ERROR.ErrorMsg + ":" + e.Message));
                bResult = false;
            }
            if (!bResult)
            {
                return false;
            }
            // Global.GlobalStream is still set after the using block, since using disposes but
            // does not null it; reloading makes the signed bytes the open document before the
            // global reference is cleared.
            if (Global.GlobalStream != null)
            {
                ReloadPdfFromStreamAndCloseBuffer(Global.GlobalStream);
                Global.GlobalStream.Dispose();
                Global.GlobalStream = null;
            }

            return true;
        }
        #endregion

    }
}
