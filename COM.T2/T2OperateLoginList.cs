/*
 * Records an account in the local login list. It loads the XML file, finds or adds the element for
 * the account, writes the four fields of the Operator and saves the file to the same path. Despite
 * its name, the method writes rather than reads.
 */
using COM.Model;
using COM.XmlOperate;
using HSUCF.WPF.Core;
using System.Xml;

namespace COM.T2
{
    public partial class T2Operate
    {
        #region 登录列表
        /// <summary>
        /// Resolved against the working folder, and the same path is used for both loading and
        /// saving.
        /// </summary>
        private const string loginListPath = @"Config\user\UserAccount.xml";

        /// <summary>
        /// 本机登录过的账户：OperatorList 下每个账户一个 Operator 元素，同一账号只更新
        /// </summary>
        private static void GetLoginList(Operator op)
        {
            XmlDocument doc = DESCryptoService.GetDocument(loginListPath);
            // A missing or unreadable file is only logged and nothing is created, so the login is
            // not remembered.
            if (doc == null)
            {
                UcfContext.LogInfo("登录列表文件不存在：" + loginListPath);
                return;
            }

            XmlNode root = doc.SelectSingleNode("OperatorList");
            XmlElement elem = null;
            // There is no break, so when several elements share the account, the last one found is
            // the one updated.
            foreach (XmlElement node in root.SelectNodes("Operator"))
            {
                if (node.GetAttribute("Account") == op.Account)
                {
                    elem = node;
                }
            }
            if (elem == null)
            {
                elem = doc.CreateElement("Operator");
                root.AppendChild(elem);
            }
            // All four attributes are rewritten on every call, so a new password or token replaces
            // the stored one.
            elem.SetAttribute("Account", op.Account);
            elem.SetAttribute("Password", op.Password);
            elem.SetAttribute("Token", op.Token);
            elem.SetAttribute("DisplayName", op.DisplayName);
            XMLOperate.SaveFile(doc, loginListPath);
        }
        #endregion
    }
}
