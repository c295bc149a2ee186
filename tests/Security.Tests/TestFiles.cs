/*
 * Helpers that give tests unique temporary paths, PDFs with one paragraph per page in chosen
 * sizes, and a small PNG seal picture. All files go into the system temp folder and are not
 * deleted afterwards.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Xunit;

// PdfUtil、GlobalError和Global.GlobalStream都是共享状态，测试依次运行
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WelraRio.Tests
{
    /// <summary>
    /// 测试用的PDF文件和印章图片
    /// </summary>
    static class TestFiles
    {
        public static string TempPath(string extension)
        {
            // The GUID "N" format gives 32 hex digits without hyphens, so every call yields a
            // distinct file name.
            return Path.Combine(Path.GetTempPath(), "security-test-" + Guid.NewGuid().ToString("N") + extension);
        }

        /// <summary>
        /// 生成每页一段文字的PDF，页面大小依次为pageSizes
        /// </summary>
        public static string MakePdf(params iTextSharp.text.Rectangle[] pageSizes)
        {
            string path = TempPath(".pdf");
            using (FileStream fs = new FileStream(path, FileMode.Create))
            {
                // The first size is passed to the constructor because it applies to the page that
                // Open starts; an empty pageSizes array throws here.
                Document document = new Document(pageSizes[0]);
                PdfWriter.GetInstance(document, fs);
                document.Open();
                for (int i = 0; i < pageSizes.Length; i++)
                {
                    // SetPageSize only affects the next page started, so it must come before
                    // NewPage. The paragraph matters because iTextSharp ignores NewPage on an
                    // empty page, so without it pages would be lost.
                    document.SetPageSize(pageSizes[i]);
                    if (i > 0)
                    {
                        document.NewPage();
                    }
                    document.Add(new Paragraph("page " + (i + 1)));
                }
                document.Close();
            }
            return path;
        }

        public static byte[] MakeSealPicture()
        {
            using (Bitmap bitmap = new Bitmap(60, 60))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            using (MemoryStream png = new MemoryStream())
            {
                // The 60 x 60 bitmap gets a red circle 54 pixels across starting 3 pixels in. Even
                // with the 4-pixel pen, the stroke reaches only about pixel 59, so it stays inside
                // the image.
                graphics.DrawEllipse(new Pen(System.Drawing.Color.Red, 4), 3, 3, 54, 54);
                bitmap.Save(png, ImageFormat.Png);
                return png.ToArray();
            }
        }
    }
}
