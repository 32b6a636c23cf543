// Stand-in for the framework's T2 API: a packer and unpacker in a byte format of this stand-in's
// own, and a data handler that hands each packed request to the attached back-end stand-in
// (HSUCF.Service.T2Backend) and unpacks its answer.
using HSUCF.Service;
using HSUCF.WPF.Core;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace HSUCF.Communication
{
    public delegate void OnReceivedDataTableDelegate(int functionID, DataTable table);

    public enum T2PackerFieldType
    {
        PT_STR,
        PT_INT,
        PT_RAW
    }

    public class T2Exception : Exception
    {
        public T2Exception(string errorInfo) : base(errorInfo)
        {
            ErrorInfo = errorInfo;
        }

        /// <summary>
        /// The back end's error text, shaped "[code][text][detail]".
        /// </summary>
        public string ErrorInfo { get; private set; }
    }

    public interface IT2ESBMessage
    {
        int SystemNo { get; set; }

        /// <summary>
        /// The packed answer of the last request sent with this message.
        /// </summary>
        byte[] MsgBody { get; set; }
    }

    internal class T2ESBMessage : IT2ESBMessage
    {
        public T2ESBMessage(int functionId)
        {
            FunctionID = functionId;
        }

        public int FunctionID { get; private set; }

        public int SystemNo { get; set; }

        public byte[] MsgBody { get; set; }
    }

    public interface IT2Packer
    {
        byte[] PackerBuffer { get; }

        void BeginPack();

        void AddField(string name, T2PackerFieldType type, int width, int scale);

        /// <summary>
        /// Values fill the rows field by field: with N fields, every N values make a row.
        /// </summary>
        void AddValue(object value);

        void EndPack();
    }

    public interface IT2UnPacker
    {
        bool IsEmpty { get; }

        DataTable ToDataTable();

        /// <summary>
        /// The first row's value of that field as text, empty when there is none.
        /// </summary>
        string GetStr(string name);
    }

    /// <summary>
    /// Format: field count, then each field's name and type, row count, then the values row by
    /// row (text as length-prefixed UTF-8, whole numbers as 32 bits, raw buffers length-prefixed).
    /// Width and scale size the fields of the real format; this one needs neither.
    /// </summary>
    public class T2Packer : IT2Packer
    {
        private readonly List<string> names = new List<string>();
        private readonly List<T2PackerFieldType> types = new List<T2PackerFieldType>();
        private readonly List<object> values = new List<object>();

        public byte[] PackerBuffer { get; private set; }

        public void BeginPack()
        {
            names.Clear();
            types.Clear();
            values.Clear();
            PackerBuffer = null;
        }

        public void AddField(string name, T2PackerFieldType type, int width, int scale)
        {
            names.Add(name);
            types.Add(type);
        }

        public void AddValue(object value)
        {
            values.Add(value);
        }

        public void EndPack()
        {
            int rows = names.Count == 0 ? 0 : (values.Count + names.Count - 1) / names.Count;
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream, Encoding.UTF8))
            {
                writer.Write(names.Count);
                for (int i = 0; i < names.Count; i++)
                {
                    writer.Write(names[i]);
                    writer.Write((byte)types[i]);
                }
                writer.Write(rows);
                for (int i = 0; i < rows * names.Count; i++)
                {
                    object value = i < values.Count ? values[i] : null;
                    switch (types[i % names.Count])
                    {
                        case T2PackerFieldType.PT_INT:
                            writer.Write(value == null ? 0 : Convert.ToInt32(value));
                            break;
                        case T2PackerFieldType.PT_RAW:
                            byte[] raw = value as byte[] ?? new byte[0];
                            writer.Write(raw.Length);
                            writer.Write(raw);
                            break;
                        default:
                            writer.Write(Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty);
                            break;
                    }
                }
                writer.Flush();
                PackerBuffer = stream.ToArray();
            }
        }

        /// <summary>
        /// Packs rows of named values: a field for each name in the order first met, typed by its
        /// first value that is not null.
        /// </summary>
        internal static byte[] Pack(IEnumerable<IEnumerable<KeyValuePair<string, object>>> rows)
        {
            var table = rows.Select(r => r.ToList()).ToList();
            var fieldNames = table.SelectMany(r => r.Select(p => p.Key)).Distinct().ToList();
            var packer = new T2Packer();
            packer.BeginPack();
            foreach (string name in fieldNames)
            {
                object sample = table.SelectMany(r => r).Where(p => p.Key == name && p.Value != null).Select(p => p.Value).FirstOrDefault();
                packer.AddField(name, sample is byte[] ? T2PackerFieldType.PT_RAW : sample is int ? T2PackerFieldType.PT_INT : T2PackerFieldType.PT_STR, 255, 0);
            }
            foreach (var row in table)
            {
                foreach (string name in fieldNames)
                {
                    packer.AddValue(row.Where(p => p.Key == name).Select(p => p.Value).FirstOrDefault());
                }
            }
            packer.EndPack();
            return packer.PackerBuffer;
        }
    }

    public class T2UnPacker : IT2UnPacker
    {
        private readonly DataTable table = new DataTable();

        public T2UnPacker(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return;
            }
            using (var reader = new BinaryReader(new MemoryStream(data), Encoding.UTF8))
            {
                var types = new T2PackerFieldType[reader.ReadInt32()];
                for (int i = 0; i < types.Length; i++)
                {
                    string name = reader.ReadString();
                    types[i] = (T2PackerFieldType)reader.ReadByte();
                    table.Columns.Add(name, types[i] == T2PackerFieldType.PT_INT ? typeof(int) : types[i] == T2PackerFieldType.PT_RAW ? typeof(byte[]) : typeof(string));
                }
                int rows = reader.ReadInt32();
                for (int r = 0; r < rows; r++)
                {
                    DataRow row = table.NewRow();
                    for (int i = 0; i < types.Length; i++)
                    {
                        switch (types[i])
                        {
                            case T2PackerFieldType.PT_INT:
                                row[i] = reader.ReadInt32();
                                break;
                            case T2PackerFieldType.PT_RAW:
                                row[i] = reader.ReadBytes(reader.ReadInt32());
                                break;
                            default:
                                row[i] = reader.ReadString();
                                break;
                        }
                    }
                    table.Rows.Add(row);
                }
            }
        }

        public bool IsEmpty
        {
            get { return table.Columns.Count == 0; }
        }

        public DataTable ToDataTable()
        {
            return table;
        }

        public string GetStr(string name)
        {
            return table.Columns.Contains(name) && table.Rows.Count > 0 ? Convert.ToString(table.Rows[0][name], CultureInfo.InvariantCulture) : string.Empty;
        }
    }

    public interface IT2DataHandler
    {
        bool Connected { get; }

        IT2ESBMessage GetT2Esbmsg(int functionId, int branchNo = -1, int systemNo = -1, int subSystemNo = -1, int companyNo = -1);

        /// <summary>
        /// Sends the keys and values as one packed row and gives the answer's rows; an answer
        /// whose error_no is not 0, or none within the time-out, throws T2Exception.
        /// </summary>
        DataTable GetDataTable(IT2ESBMessage msg, IList<string> keys, IList<object> values, string tableName = null, int timeout = 10000);

        /// <summary>
        /// The same on a worker thread; the callback gets null after an error.
        /// </summary>
        void AsyncGetDataTable(IT2ESBMessage msg, OnReceivedDataTableDelegate callback, IList<string> keys, IList<object> values);

        void ReleaseT2Esbmsg(IT2ESBMessage msg);

        IT2Packer GetT2Packer();

        IT2UnPacker GetT2UnPacker(byte[] data);

        void ReleaseT2UnPacker(IT2UnPacker unPacker);
    }

    internal class T2DataHandler : IT2DataHandler
    {
        internal T2Backend Backend { get; set; }

        public bool Connected
        {
            get { return Backend != null; }
        }

        public IT2ESBMessage GetT2Esbmsg(int functionId, int branchNo = -1, int systemNo = -1, int subSystemNo = -1, int companyNo = -1)
        {
            return new T2ESBMessage(functionId) { SystemNo = systemNo };
        }

        public DataTable GetDataTable(IT2ESBMessage msg, IList<string> keys, IList<object> values, string tableName = null, int timeout = 10000)
        {
            var message = (T2ESBMessage)msg;
            T2Backend backend = ConnectedBackend(message.FunctionID);
            byte[] request = T2Packer.Pack(new[] { keys.Zip(values, (k, v) => new KeyValuePair<string, object>(k, v)) });
            int systemNo = message.SystemNo;
            Task<byte[]> call = Task.Run(() => backend.Answer(message.FunctionID, systemNo, request));
            if (!call.Wait(timeout))
            {
                throw new T2Exception("[-2][no answer within " + timeout + " ms][" + message.FunctionID + "]");
            }
            message.MsgBody = call.Result;
            var unPacker = new T2UnPacker(message.MsgBody);
            string errorNo = unPacker.GetStr("error_no");
            if (errorNo != string.Empty && errorNo != "0")
            {
                throw new T2Exception(unPacker.GetStr("error_info"));
            }
            DataTable table = unPacker.ToDataTable();
            table.TableName = tableName ?? string.Empty;
            return table;
        }

        public void AsyncGetDataTable(IT2ESBMessage msg, OnReceivedDataTableDelegate callback, IList<string> keys, IList<object> values)
        {
            var message = (T2ESBMessage)msg;
            ConnectedBackend(message.FunctionID);
            // The caller releases its message right after this call: the request runs on a copy.
            var copy = new T2ESBMessage(message.FunctionID) { SystemNo = message.SystemNo };
            var keyCopy = keys.ToList();
            var valueCopy = values.ToList();
            Task.Run(() =>
            {
                DataTable table = null;
                try
                {
                    table = GetDataTable(copy, keyCopy, valueCopy);
                }
                catch (T2Exception ex)
                {
                    UcfContext.LogError(ex.ToString());
                }
                if (callback != null)
                {
                    callback(copy.FunctionID, table);
                }
            });
        }

        private T2Backend ConnectedBackend(int functionId)
        {
            T2Backend backend = Backend;
            if (backend == null)
            {
                throw new T2Exception("[-1][not connected][" + functionId + "]");
            }
            return backend;
        }

        public void ReleaseT2Esbmsg(IT2ESBMessage msg)
        {
            if (msg != null)
            {
                msg.MsgBody = null;
            }
        }

        public IT2Packer GetT2Packer()
        {
            return new T2Packer();
        }

        public IT2UnPacker GetT2UnPacker(byte[] data)
        {
            return new T2UnPacker(data);
        }

        public void ReleaseT2UnPacker(IT2UnPacker unPacker)
        {
            // The unpacker holds nothing of the connection's.
        }
    }
}
