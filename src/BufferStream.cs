/*
 * A MemoryStream whose Close and Dispose leave the buffer open and readable. Code that disposes
 * its output stream therefore does not lose the data, and only CloseBuffer or DisposeBuffer really
 * release it.
 */
using System.IO;

namespace WelraRio
{
    /// <summary>
    /// 内存缓冲流，Close和Dispose后仍保留数据，由CloseBuffer和DisposeBuffer真正关闭和释放
    /// </summary>
    public class BufferStream : MemoryStream
    {
        /// <summary>
        /// Close和Dispose都经由此处，保留数据，不关闭
        /// </summary>
        protected override void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// 关闭缓冲
        /// </summary>
        public void CloseBuffer()
        {
            base.Dispose(true);
        }

        /// <summary>
        /// 释放缓冲
        /// </summary>
        public void DisposeBuffer(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
