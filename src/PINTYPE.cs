/*
 * Constants selecting which PIN a call targets: 0 administrator, 1 user.
 */
namespace WelraRio
{
    public class PINTYPE
    {
        // 默认参数
        public const uint ADMIN_TYPE = 0;		// 管理员	
        public const uint USER_TYPE = 1;		// 用户
    }
}
