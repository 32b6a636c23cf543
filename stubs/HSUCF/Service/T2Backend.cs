// Stand-in for the trading back end, in process: whoever starts it (a test, the example) gives
// the answer rows per function number. It computes nothing of its own and keeps every request.
using HSUCF.Communication;
using HSUCF.WPF.Core;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace HSUCF.Service
{
    public class T2Backend
    {
        public class Request
        {
            public Request(int functionId, int systemNo, Dictionary<string, object> fields)
            {
                FunctionID = functionId;
                SystemNo = systemNo;
                Fields = fields;
            }

            public int FunctionID { get; private set; }

            public int SystemNo { get; private set; }

            /// <summary>
            /// The request's fields as unpacked: text, whole numbers and packed buffers (byte[]).
            /// </summary>
            public Dictionary<string, object> Fields { get; private set; }
        }

        private readonly object sync = new object();
        private readonly Dictionary<int, Func<Request, IEnumerable<IDictionary<string, object>>>> handlers = new Dictionary<int, Func<Request, IEnumerable<IDictionary<string, object>>>>();
        private readonly List<Request> requests = new List<Request>();

        /// <summary>
        /// Connects UcfContext.T2 to this back end.
        /// </summary>
        public void Attach()
        {
            UcfContext.t2.Backend = this;
        }

        public static void Detach()
        {
            UcfContext.t2.Backend = null;
        }

        /// <summary>
        /// The handler gets each request for the function number and gives the answer rows. A row
        /// with an error_no other than 0 and an error_info makes a T2 error answer.
        /// </summary>
        public void On(int functionId, Func<Request, IEnumerable<IDictionary<string, object>>> handler)
        {
            lock (sync)
            {
                handlers[functionId] = handler;
            }
        }

        public List<Request> Requests
        {
            get
            {
                lock (sync)
                {
                    return requests.ToList();
                }
            }
        }

        internal byte[] Answer(int functionId, int systemNo, byte[] request)
        {
            DataTable table = new T2UnPacker(request).ToDataTable();
            var fields = table.Columns.Cast<DataColumn>().ToDictionary(c => c.ColumnName, c => table.Rows.Count > 0 ? table.Rows[0][c] : null);
            var received = new Request(functionId, systemNo, fields);
            Func<Request, IEnumerable<IDictionary<string, object>>> handler;
            lock (sync)
            {
                requests.Add(received);
                handlers.TryGetValue(functionId, out handler);
            }
            IEnumerable<IDictionary<string, object>> rows = handler != null
                ? handler(received)
                : new[] { new Dictionary<string, object> { { "error_no", 1 }, { "error_info", "[1][function not served][" + functionId + "]" } } };
            return T2Packer.Pack(rows ?? new IDictionary<string, object>[0]);
        }
    }
}
