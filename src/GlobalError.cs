namespace WelraRio
{
    /// <summary>
    /// 全局错误信息，记录最近一次调用失败的原因
    /// </summary>
    public class GlobalError
    {
        /// <summary>
        /// Static, so there is one value for the whole process: each SetError replaces the previous
        /// error, and it stays until replaced or cleared.
        /// </summary>
        private static ErrorInfo errorInfo = null;

        /// <summary>
        /// 清除错误信息
        /// </summary>
        public static void ClearError()
        {
            errorInfo = null;
        }

        /// <summary>
        /// 设置错误信息
        /// </summary>
        /// <param name="error">错误信息</param>
        public static void SetError(ErrorInfo error)
        {
            errorInfo = error;
        }

        /// <summary>
        /// 得到最近一次设置的错误信息
        /// </summary>
        /// <returns>错误信息，没有错误时为null</returns>
        public static ErrorInfo GetError()
        {
            return errorInfo;
        }
    }
}
