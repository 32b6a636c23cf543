/*
 * One logged request: its function number, the sent field names and their values as two parallel
 * lists, the time, and the reply table.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace COM.Model.TradeModel
{
    /// <summary>
    /// 调试窗口中的一条T2请求及其应答
    /// </summary>
    public class WinT2MessageModel
    {
        public int FunctionID { get; set; }

        public string Description { get; set; }

        public List<string> SendMsg { get; set; }

        public List<object> SendMsgValue { get; set; }

        public DateTime Date { get; set; }

        public DataTable AcceptMsg { get; set; }
    }
}
