/*
 * Record of one remembered login, saved as the attributes of an Operator element in the login
 * list.
 */
namespace COM.Model
{
    /// <summary>
    /// 本机登录过的账户，保存在登录列表中
    /// </summary>
    public class Operator
    {
        public string Account { get; set; }

        public string Password { get; set; }

        public string Token { get; set; }

        public string DisplayName { get; set; }
    }
}
