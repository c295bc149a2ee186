/*
 * Tests opening, measuring, saving and closing PDFs through PdfUtil, and the error objects PdfUtil
 * leaves in GlobalError. Each test builds its own temporary PDFs with TestFiles.MakePdf. Page
 * sizes are checked in points, and page indices are zero-based.
 */
using System.IO;
using iTextSharp.text;
using Xunit;

namespace WelraRio.Tests
{
    public class DocumentTests
    {
        [Fact]
        public void OpenTellsPageCountAndSizes()
        {
            string path = TestFiles.MakePdf(PageSize.A4, new Rectangle(400, 300));
            PdfUtil pdfUtil = new PdfUtil();

            Assert.True(pdfUtil.Open(path));
            Assert.True(pdfUtil.HasOpen());
            Assert.Equal(2, pdfUtil.GetPageCount());
            // iTextSharp's PageSize.A4 measures 595 x 842 points, and the second page was created
            // at 400 x 300.
            Assert.Equal(595, pdfUtil.GetPageWidth(0));
            Assert.Equal(842, pdfUtil.GetPageHeight(0));
            Assert.Equal(400, pdfUtil.GetPageWidth(1));
            Assert.Equal(300, pdfUtil.GetPageHeight(1));
            // A successful Open is expected to leave no error stored.
            Assert.Null(GlobalError.GetError());
            pdfUtil.Close();
        }

        [Fact]
        public void SaveAsWritesTheDocumentAndCloseEndsIt()
        {
            string path = TestFiles.MakePdf(PageSize.A4);
            string copy = TestFiles.TempPath(".pdf");
            PdfUtil pdfUtil = new PdfUtil();
            Assert.True(pdfUtil.Open(path));

            Assert.True(pdfUtil.SaveAs(copy));
            // Saving an unchanged document is expected to produce a byte-for-byte copy of the
            // input file.
            Assert.Equal(File.ReadAllBytes(path), File.ReadAllBytes(copy));

            Assert.True(pdfUtil.Close());
            Assert.False(pdfUtil.HasOpen());
            // After Close, a page count of 0 and the HAS_NOT_OPEN error are expected. Assert.Same
            // shows that errors are shared instances compared by reference.
            Assert.Equal(0, pdfUtil.GetPageCount());
            Assert.Same(ErrorInfo.HAS_NOT_OPEN, GlobalError.GetError());
            Assert.False(pdfUtil.SaveAs(copy));
            Assert.Same(ErrorInfo.HAS_NOT_OPEN, GlobalError.GetError());
        }

        [Fact]
        public void FailuresAreReportedThroughGlobalError()
        {
            PdfUtil pdfUtil = new PdfUtil();
            // TempPath only makes up a fresh name and creates no file, so this path does not
            // exist.
            Assert.False(pdfUtil.Open(TestFiles.TempPath(".pdf")));
            Assert.Same(ErrorInfo.FILE_NOT_FOUND, GlobalError.GetError());

            string notPdf = TestFiles.TempPath(".pdf");
            File.WriteAllText(notPdf, "this is not a pdf");
            Assert.False(pdfUtil.Open(notPdf));
            Assert.Same(ErrorInfo.PDF_NOT_WELL_FORMED, GlobalError.GetError());

            Assert.True(pdfUtil.Open(TestFiles.MakePdf(PageSize.A4, PageSize.A4)));
            // Indices -1 and 2 both fall outside a two-page document, and each size getter is
            // expected to return 0 and store INDEX_OUT_OF_BOUNDS.
            Assert.Equal(0, pdfUtil.GetPageWidth(-1));
            Assert.Same(ErrorInfo.INDEX_OUT_OF_BOUNDS, GlobalError.GetError());
            Assert.Equal(0, pdfUtil.GetPageHeight(2));
            Assert.Same(ErrorInfo.INDEX_OUT_OF_BOUNDS, GlobalError.GetError());
            pdfUtil.Close();
        }
    }
}
