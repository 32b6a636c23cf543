/*
 * Holds two constant texts for the two ways a login can fail to get an answer.
 */
namespace COM.Model
{
    /// <summary>
    /// 登录时后台无应答或未连接的提示
    /// </summary>
    public class EirtConfig
    {
        public const string T2ReturnNull = "服务器返回为空";

        public const string T2Disconnect = "服务器未连接";
    }
}
