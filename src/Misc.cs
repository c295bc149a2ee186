/*
 * Copies a file's bytes, or a BufferStream's bytes, into memory from Marshal.AllocHGlobal and
 * wraps that memory in an UnmanagedMemoryStream. Disposing the stream does not free the
 * allocation, so the caller owns it and must release it.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace WelraRio
{
    /// <summary>
    /// 辅助方法
    /// </summary>
    public class Misc
    {
        /// <summary>
        /// 读文件到非托管内存，内存由调用者用Marshal.FreeHGlobal释放
        /// </summary>
        /// <param name="filename">文件名</param>
        /// <returns>内存流，读文件失败时为null</returns>
        public static UnmanagedMemoryStream ReadFileToMemory(string filename)
        {
            byte[] data = null;
            try
            {
                data = File.ReadAllBytes(filename);
            }
            catch
            {
                // Any read failure, including a missing file or a denied access, gives null
                // instead of an exception.
                return null;
            }
            return CopyToMemory(data);
        }

        /// <summary>
        /// 读缓冲流到非托管内存，内存由调用者用Marshal.FreeHGlobal释放
        /// </summary>
        /// <param name="memoryStream">缓冲流</param>
        /// <returns>内存流，缓冲流为null时为null</returns>
        public static UnmanagedMemoryStream ReadStreamToMemery(BufferStream memoryStream)
        {
            if (memoryStream == null)
            {
                return null;
            }
            // ToArray copies every byte in the buffer no matter where Position stands.
            return CopyToMemory(memoryStream.ToArray());
        }

        private static unsafe UnmanagedMemoryStream CopyToMemory(byte[] data)
        {
            IntPtr ptr = Marshal.AllocHGlobal(data.Length);
            Marshal.Copy(data, 0, ptr, data.Length);
            // Length and capacity both equal data.Length, so the stream starts full and cannot
            // grow.
            return new UnmanagedMemoryStream((byte*)ptr.ToPointer(), data.Length, data.Length, FileAccess.ReadWrite);
        }
    }
}
