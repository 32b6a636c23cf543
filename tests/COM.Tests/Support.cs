using COM.XmlOperate;
using HSUCF.Communication;
using HSUCF.Service;
using HSUCF.WPF.Core;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

// The libraries keep their state in statics: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace COM.Tests
{
    internal static class Support
    {
        public const string UserAccountPath = "Config/user/UserAccount.xml";

        /// <summary>
        /// A back end attached to UcfContext.T2, with the shipped function file read.
        /// </summary>
        public static T2Backend Backend()
        {
            T2FuncPara.ReadT2Para(@"Config\sys\T2FunctionID.xml");
            var backend = new T2Backend();
            backend.Attach();
            return backend;
        }

        /// <summary>
        /// Answers the function with these rows.
        /// </summary>
        public static void Answer(this T2Backend backend, int functionId, params Dictionary<string, object>[] rows)
        {
            backend.On(functionId, r => rows);
        }

        public static void AnswerError(this T2Backend backend, int functionId, string errorInfo)
        {
            backend.Answer(functionId, Row("error_no", 1, "error_info", errorInfo));
        }

        public static Dictionary<string, object> Row(params object[] pairs)
        {
            var row = new Dictionary<string, object>();
            for (int i = 0; i < pairs.Length; i += 2)
            {
                row.Add((string)pairs[i], pairs[i + 1]);
            }
            return row;
        }

        /// <summary>
        /// A packed buffer of text fields, the values filling the rows field by field.
        /// </summary>
        public static byte[] Packed(string[] fields, params object[] values)
        {
            IT2Packer packer = UcfContext.T2.GetT2Packer();
            packer.BeginPack();
            foreach (string field in fields)
            {
                packer.AddField(field, T2PackerFieldType.PT_STR, 255, 0);
            }
            foreach (object value in values)
            {
                packer.AddValue(value);
            }
            packer.EndPack();
            return packer.PackerBuffer;
        }

        public static DataTable Unpacked(object buffer)
        {
            return new T2UnPacker((byte[])buffer).ToDataTable();
        }

        /// <summary>
        /// The fields of the only request the back end got for that function.
        /// </summary>
        public static Dictionary<string, object> Sent(this T2Backend backend, int functionId)
        {
            return Assert.Single(backend.Requests, r => r.FunctionID == functionId).Fields;
        }

        /// <summary>
        /// Starts an asynchronous call and waits for its callback's table.
        /// </summary>
        public static DataTable Callback(Action<OnReceivedDataTableDelegate> call)
        {
            DataTable received = null;
            using (var done = new ManualResetEventSlim())
            {
                call((id, table) => { received = table; done.Set(); });
                Assert.True(done.Wait(5000), "no callback");
            }
            return received;
        }

        /// <summary>
        /// The values sent for the function, in the order of the function file's fields.
        /// </summary>
        public static object[] SentInFileOrder(this T2Backend backend, int functionId)
        {
            var fields = backend.Sent(functionId);
            return T2FuncPara.GetT2Para(functionId).Select(k => fields[k]).ToArray();
        }

        public static void WriteUserAccounts(string xml)
        {
            File.WriteAllText(UserAccountPath, xml);
        }
    }
}
