// Stand-in for the PBX server behind its client libraries; it is not the real server or library.
// The server address is the path of an XML file (DataSet XML) that holds the PBX's data. Each path
// is read once and held in memory for the life of the process, shared by the config-data library
// and the line manager; changes are not written back to the file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Xml.Linq;

namespace SWConfigDataClientLib
{
    internal class PbxServer
    {
        private static readonly Dictionary<string, PbxServer> servers = new Dictionary<string, PbxServer>();

        private readonly XElement data;

        private PbxServer(XElement data)
        {
            this.data = data;
        }

        /// <summary>
        /// An address that names no readable file fails as an unreachable host does.
        /// </summary>
        public static PbxServer Open(string address)
        {
            if (!File.Exists(address))
            {
                throw new SocketException((int)SocketError.HostUnreachable);
            }
            string path = Path.GetFullPath(address);
            lock (servers)
            {
                if (!servers.ContainsKey(path))
                {
                    servers[path] = new PbxServer(XElement.Load(path));
                }
                return servers[path];
            }
        }

        /// <summary>
        /// A column's value; null where the column is absent or empty.
        /// </summary>
        public static string Text(XElement row, string column)
        {
            string value = (string)row.Element(column);
            return string.IsNullOrEmpty(value) ? null : value;
        }

        /// <summary>
        /// The user with this name, in any case, and this password; a null password is not checked.
        /// </summary>
        public XElement LogOn(string name, string password)
        {
            return Rows("Users").FirstOrDefault(user =>
                string.Equals(Text(user, "Name"), name, StringComparison.OrdinalIgnoreCase)
                && (password == null || ((string)user.Element("Password") ?? "") == password));
        }

        public string Info(string column)
        {
            return Text(Rows("ProductInfo").First(), column);
        }

        public void SetInfo(string column, string value)
        {
            Set(Rows("ProductInfo").First(), column, value);
        }

        /// <summary>
        /// The rows of a table in data order, those whose columns hold the given values where
        /// column and value pairs follow the table's name.
        /// </summary>
        public List<XElement> Rows(string table, params object[] columnsAndValues)
        {
            lock (data)
            {
                return data.Elements(table).Where(row => Enumerable.Range(0, columnsAndValues.Length / 2)
                    .All(i => Text(row, (string)columnsAndValues[2 * i]) == columnsAndValues[2 * i + 1].ToString())).ToList();
            }
        }

        /// <summary>
        /// The values of one column in the rows that Rows gives.
        /// </summary>
        public List<string> Values(string column, string table, params object[] columnsAndValues)
        {
            return Rows(table, columnsAndValues).Select(row => Text(row, column)).ToList();
        }

        public void Add(string table, params object[] columnsAndValues)
        {
            XElement row = new XElement(table);
            for (int i = 0; i < columnsAndValues.Length; i += 2)
            {
                row.Add(new XElement((string)columnsAndValues[i], columnsAndValues[i + 1]));
            }
            lock (data)
            {
                data.Add(row);
            }
        }

        public void Remove(XElement row)
        {
            lock (data)
            {
                row.Remove();
            }
        }

        public void Set(XElement row, string column, string value)
        {
            lock (data)
            {
                row.SetElementValue(column, value);
            }
        }
    }
}
