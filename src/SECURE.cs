/*
 * Unsigned constants for account security states, from 0 for no account up to 255 for anyone.
 */
namespace WelraRio
{
    public class SECURE
    {
        // 用户帐户安全状态
        public const uint SECURE_NEVER_ACCOUNT = 0;
        public const uint SECURE_ADM_ACCOUNT = 1;
        public const uint SECURE_USER_ACCOUNT = 16;
        public const uint SECURE_ANYONE_ACCOUNT = 255;
    }
}
