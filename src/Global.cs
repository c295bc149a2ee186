/*
 * Process-wide static state; PdfUtil appends document metadata to strDocInfo and keeps its
 * in-memory signing buffer in GlobalStream.
 */
using System.Security.Cryptography.X509Certificates;

namespace WelraRio
{
    class Global
    {
        #region 全局变量
        public static X509Certificate x509MS;
        public static string strFileName;
        public static string strDocInfo;
        public static BufferStream GlobalStream = null;
        #endregion
    }
}
