/*
 * Defines a code-and-message pair for reporting failures, plus one shared static instance per
 * known failure, numbered consecutively from -1 down to -61, each with a Chinese message. PdfUtil
 * clears GlobalError, passes one of these to GlobalError.SetError, and returns false or 0, so the
 * caller reads the reason from GlobalError rather than from an exception. Callers can also build
 * new instances, as Sign does when it appends an exception message to SIGN_ERROR's text under the
 * same code.
 */
namespace WelraRio
{
    public  class ErrorInfo
    {
        //Operation
        public static ErrorInfo FILE_NOT_FOUND = new ErrorInfo(-1, "文件不存在");
        /// <summary>
        /// The fields are plain public statics, not readonly, and the properties have setters. Any
        /// code can therefore replace an entry, or edit its number or message, for every later user
        /// of that shared instance.
        /// </summary>
        public static ErrorInfo OPEN_FAILD = new ErrorInfo(-2, "打开文件失败");
        public static ErrorInfo HAS_NOT_OPEN = new ErrorInfo(-3, "还没有打开Pdf文件");
        /// <summary>
        /// CANNT_SAVE is what Save reports when the open document is not marked as read from a
        /// file, since there is then no path to overwrite.
        /// </summary>
        public static ErrorInfo CANNT_SAVE = new ErrorInfo(-4, "从Base64字符串打开，无法直接保存");
        public static ErrorInfo CREATE_FILE_ERROR = new ErrorInfo(-5, "创建文件失败");
        /// <summary>
        /// DOCUMENT_PROTECTED is returned by Sign when the document is already certified with no
        /// changes allowed, which also applies to output signed earlier with flag 1.
        /// </summary>
        public static ErrorInfo DOCUMENT_PROTECTED = new ErrorInfo(-6, "文档受保护");
        public static ErrorInfo RENDER_PDF_ERROR = new ErrorInfo(-7, "渲染PDF失败");
        /// <summary>
        /// PDF_NOT_WELL_FORMED covers any exception while Open reads the file into memory or parses
        /// it, not only malformed content.
        /// </summary>
        public static ErrorInfo PDF_NOT_WELL_FORMED = new ErrorInfo(-8, "文档格式错误");

        //Setup
        public static ErrorInfo READ_CONFIGURE_ERROR = new ErrorInfo(-9, "读取配置文件失败");

        //Login
        public static ErrorInfo LOGIN_SERVER_ERROR = new ErrorInfo(-10, "登录签章管理系统失败");
        public static ErrorInfo LOGOUT_SERVER_ERROR = new ErrorInfo(-11, "退出签章管理系统失败");
        public static ErrorInfo CONNECT_TO_SERVER_ERROR = new ErrorInfo(-12, "连接服务器失败");
        public static ErrorInfo CREATE_URL_ERROR = new ErrorInfo(-13, "创建连接失败");
        public static ErrorInfo GET_RESPONSE_ERROR = new ErrorInfo(-14, "获取服务器响应失败");
        public static ErrorInfo GET_RANDOM_ERROR = new ErrorInfo(-15, "获取随机数失败");
        public static ErrorInfo GET_SERVER_DATE_ERROR = new ErrorInfo(-16, "获取服务器时间");
        public static ErrorInfo SEND_LOG_ERROR = new ErrorInfo(-17, "发送日志失败");
        public static ErrorInfo GET_SEALINFO_ERROR = new ErrorInfo(-18, "获取印章信息失败");
        public static ErrorInfo GET_SEALID_ERROR = new ErrorInfo(-19, "获取印章ID失败");
        public static ErrorInfo GET_SEALIMAGE_ERROR = new ErrorInfo(-20, "获取印章图片失败");
        public static ErrorInfo SEAL_CERT_NOT_EXSIST = new ErrorInfo(-21, "印章对应的证书不存在");
        public static ErrorInfo SEAL_NOT_EXSIST = new ErrorInfo(-22, "指定的印章不存在");

        //Device
        public static ErrorInfo OPEN_DEVICE_ERROR = new ErrorInfo(-23, "打开设备失败");
        public static ErrorInfo CLOSE_DEVICE_ERROR = new ErrorInfo(-24, "关闭设备失败");
        public static ErrorInfo DEVICE_IS_OPENED = new ErrorInfo(-25, "设备已经打开");
        public static ErrorInfo DEVICE_IS_CLOSED = new ErrorInfo(-26, "设备已经关闭 ");
        public static ErrorInfo LOGIN_DEVICE_ERROR = new ErrorInfo(-27, "登录设备失败");
        public static ErrorInfo LOGOUT_DEVICE_ERROR = new ErrorInfo(-28, "退出设备失败");
        public static ErrorInfo DEVICE_HAS_LOGIN = new ErrorInfo(-29, "设备已登录");
        public static ErrorInfo DEVICE_NEED_LOGIN = new ErrorInfo(-30, "设备还没有登录");
        public static ErrorInfo ICCARD_INNER_ERROR = new ErrorInfo(-31, "设备内部错误");
        public static ErrorInfo GET_CARDID_ERROR = new ErrorInfo(-32, "获取智能卡ID失败");
        public static ErrorInfo GET_CERTNO_ERROR = new ErrorInfo(-33, "获取智能卡证书号失败");
        public static ErrorInfo PASSWORD_ERROR = new ErrorInfo(-34, "口令错误");
        public static ErrorInfo GET_CERTIFICATE_ERROR = new ErrorInfo(-35, "获取证书失败");
        /// <summary>
        /// Sign builds a fresh instance with this number and this message followed by a colon and
        /// the exception text, so compare ErrorNo, not object identity, to recognise a signing
        /// failure.
        /// </summary>
        public static ErrorInfo SIGN_ERROR = new ErrorInfo(-36, "签名失败");

        //Sign
        public static ErrorInfo OUT_OF_PAGE = new ErrorInfo(-37, "签章超出页面范围");
        public static ErrorInfo NO_SIGNATURE = new ErrorInfo(-38, "未找到签章信息");
        public static ErrorInfo INVALID = new ErrorInfo(-39, "签章无效");
        public static ErrorInfo NOT_THE_LAST_ONE = new ErrorInfo(-40, "请先撤销最后一个签章");

        public static ErrorInfo AUTHENTICATION_FAILED = new ErrorInfo(-41, "身份认证失败");
        public static ErrorInfo REMOVE_SEALINFO_ERROR = new ErrorInfo(-42, "删除签章信息失败");
        public static ErrorInfo NEED_ORIGINAL_SEAL_ERROR = new ErrorInfo(-43, "请插入盖章时使用的IC卡或USB Key");
        /// <summary>
        /// Reported for page indexes outside 0 to page count minus one, because PdfUtil takes
        /// zero-based indexes.
        /// </summary>
        public static ErrorInfo INDEX_OUT_OF_BOUNDS = new ErrorInfo(-44, "索引越界");
        public static ErrorInfo MEMERY_ERROR = new ErrorInfo(-45, "内存操作失败");
        public static ErrorInfo CERT_NOT_MATCH_CARD = new ErrorInfo(-46, "印章证书与设备不匹配");
        public static ErrorInfo GET_SEAL_RIGHT_ERR = new ErrorInfo(-47, "获取印章授权失败");

        public static ErrorInfo SEAL_SIGNATURE_INVALID = new ErrorInfo(-48, "印章签名无效");
        public static ErrorInfo SEAL_EXPIRE = new ErrorInfo(-49, "印章过期");
        public static ErrorInfo INVALID_ALGORITHM = new ErrorInfo(-50, "无效的算法标识");
        public static ErrorInfo SEAL_HAS_NO_USE_RIGHT = new ErrorInfo(-51, "印章不存在或无授权");
        public static ErrorInfo INVALID_SEAL = new ErrorInfo(-52, "印章结构错误");
        public static ErrorInfo OUT_OF_MAXIMUM_NUMBER = new ErrorInfo(-53, "超出最大使用次数");
        public static ErrorInfo INVALID_OFFLINE_PERMIT = new ErrorInfo(-54, "离线授权无效");
        public static ErrorInfo NOT_IN_USE_TERM = new ErrorInfo(-55, "离线授权未生效或已过期");
        public static ErrorInfo NOT_SUPPORT_COLOR = new ErrorInfo(-56, "不支持的颜色");
        public static ErrorInfo NO_DEVICE = new ErrorInfo(-57, "无密码设备");
        public static ErrorInfo WRITE_DATA_TO_DEVICE_ERROR = new ErrorInfo(-58, "写数据失败");

        public static ErrorInfo VERIFY_SEAL_ERROR = new ErrorInfo(-59, "验证印章失败");
        public static ErrorInfo USER_CANCLE = new ErrorInfo(-60, "用户取消");
        public static ErrorInfo PRINT_FAILED = new ErrorInfo(-61, "打印失败");

        #region 属性
        /// <summary>
        /// Backing field for ErrorNo; every predefined value is negative.
        /// </summary>
        private int errorNo;

        public int ErrorNo
        {
            get { return errorNo; }
            set { errorNo = value; }
        }
        private string errorMsg;

        public string ErrorMsg
        {
            get { return errorMsg; }
            set { errorMsg = value; }
        }
        /// <summary>
        /// The constructor stores both values as given, with no check for null messages or for
        /// codes already in use; PdfUtil.Sign itself uses -1 for a seal-lookup failure with its own
        /// message.
        /// </summary>
        public ErrorInfo(int errorNo, string errorMsg)
        {
            this.errorNo = errorNo;
            this.errorMsg = errorMsg;
        }
        #endregion
    }
}
