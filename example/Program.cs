/*
 * Example program that stamps page 1 of a PDF with a seal and saves it to a new file. It reads
 * seal.png from the program's folder and issues a UsbKey holding a seal with that picture. It then
 * opens the input file, prints the page count and the first page's size in points, and signs page
 * 1 with the output going to the second argument. A failed Open or Sign is reported by reading the
 * last error stored in GlobalError.
 */
using System;
using System.IO;
using WelraRio;

namespace WelraRio.Example
{
    /// <summary>
    /// 示例：给PDF第1页盖章并保存到新文件
    /// 用法：dotnet run --project example -- 输入.pdf 输出.pdf
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.WriteLine("usage: dotnet run --project example -- input.pdf output.pdf");
                // A wrong argument count exits with 2, while failures reported through Fail exit
                // with 1, so callers can tell the two apart.
                return 2;
            }
            byte[] picture = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "seal.png"));
            // Validity starts one day back, so the current time already lies inside the seal's
            // period when the seal is checked.
            UsbKey usbKey = UsbKey.Issue("张三", picture, DateTime.Now.AddDays(-1), DateTime.Now.AddYears(1));
            SignCertHandle signCertHandle = new SignCertHandle(usbKey);

            PdfUtil pdfUtil = new PdfUtil();
            if (!pdfUtil.Open(args[0]))
            {
                return Fail();
            }
            Console.WriteLine("pages: " + pdfUtil.GetPageCount());
            Console.WriteLine("page 1: " + pdfUtil.GetPageWidth(0) + " x " + pdfUtil.GetPageHeight(0) + " pt");
            // Page indices are zero-based, as GetPageWidth(0) above reports page 1, and passing
            // args[1] writes the signed result there instead of into the opened file.
            bool result = pdfUtil.Sign(signCertHandle, picture, 0, 400, 100, 0, 0, 0, null, args[1]);
            if (!result)
            {
                return Fail();
            }
            Console.WriteLine("signed " + args[1] + ": " + result);
            pdfUtil.Close();
            return 0;
        }

        /// <summary>
        /// Prints the error stored by the most recent failing call and returns exit code 1.
        /// </summary>
        static int Fail()
        {
            ErrorInfo error = GlobalError.GetError();
            Console.WriteLine("error " + error.ErrorNo + ": " + error.ErrorMsg);
            return 1;
        }
    }
}
