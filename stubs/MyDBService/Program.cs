// Stand-in for the web service MyDBService.asmx, which can't be had here. It answers the seven SOAP 1.1
// operations of MyDBServiceSoap on any path, decrypts what it gets and encrypts what it returns as
// ServiceAccess does, and does the database work through DbHandlerLib's SqlServerAccess.
// Start: dotnet run --project stubs/MyDBService -- <database file> [http://127.0.0.1:<port>/]
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using DbHandlerLib;
using DbHandlerLib.DbService;

namespace MyDBService
{
    public static class Program
    {
        private static readonly byte[] mKey = new UTF8Encoding().GetBytes("ENCRYPTION_KEY_PLACEHOLDER_32CHR");
        private static readonly XNamespace mSoap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace mTempuri = "http://tempuri.org/";
        private static string mDatabaseFile;
        private static SqlServerAccess mDb;

        public static void Main(string[] args)
        {
            mDatabaseFile = args[0];
            mDb = new SqlServerAccess("Data Source=" + mDatabaseFile);
            var listener = new HttpListener();
            listener.Prefixes.Add(args.Length > 1 ? args[1] : "http://127.0.0.1:8080/");
            listener.Start();
            Console.WriteLine("MyDBService on " + listener.Prefixes.First() + ", database " + mDatabaseFile);
            while (true)
            {
                Answer(listener.GetContext());
            }
        }

        private static void Answer(HttpListenerContext context)
        {
            XElement body;
            try
            {
                XElement operation = XDocument.Load(context.Request.InputStream).Root.Element(mSoap + "Body").Elements().First();
                string name = operation.Name.LocalName;
                string result = Call(name, operation.Elements().ToArray());
                body = new XElement(mTempuri + (name + "Response"),
                    result == null ? null : new XElement(mTempuri + (name + "Result"), result));
            }
            catch (Exception e)
            {
                context.Response.StatusCode = 500;
                body = new XElement(mSoap + "Fault", new XElement("faultcode", "soap:Server"), new XElement("faultstring", e.Message));
            }
            var envelope = new XElement(mSoap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", mSoap), new XElement(mSoap + "Body", body));
            byte[] bytes = new UTF8Encoding().GetBytes(envelope.ToString(SaveOptions.DisableFormatting));
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        // args: dbName, the encrypted SQL text or table XML, and the parameter list where there is one
        private static string Call(string operation, XElement[] args)
        {
            switch (operation)
            {
                case "DoExport":
                    return Encrypt(File.ReadAllBytes(mDatabaseFile));
                case "GetDataTable":
                    return Encrypt(TableToXml(mDb.GetDataTable(Decrypt(args[1]))));
                case "GetDataTableWithParameter":
                    return Encrypt(TableToXml(mDb.GetDataTable(GetCommand(args))));
                case "Execute":
                    return mDb.ExecuteCommand(Decrypt(args[1])).ToString();
                case "ExecuteWithParameter":
                    return mDb.ExecuteCommand(GetCommand(args)).ToString();
                case "SaveNewRecord":
                    mDb.SaveNewRow(XmlToTable(Decrypt(args[1])));
                    return null;
                case "UpdateExistingRecord":
                    mDb.UpdateExistingRow(XmlToTable(Decrypt(args[1])));
                    return null;
            }
            throw new NotSupportedException(operation);
        }

        private static IDbCommand GetCommand(XElement[] args)
        {
            IDbCommand command = mDb.GetCommand(Decrypt(args[1]));
            var serializer = new DataContractSerializer(typeof(ArrayOfAnyType), args[2].Name.LocalName, args[2].Name.NamespaceName);
            var parList = (ArrayOfAnyType)serializer.ReadObject(args[2].CreateReader());
            for (int i = 0; i < parList.Count; i += 2)
            {
                mDb.AddCommandParameter(command, (string)parList[i], parList[i + 1]);
            }
            return command;
        }

        private static byte[] TableToXml(DataTable table)
        {
            if (table.TableName == "") table.TableName = "Table";
            var writer = new StringWriter();
            table.WriteXml(writer, XmlWriteMode.WriteSchema);
            return new UTF8Encoding().GetBytes(writer.ToString());
        }

        private static DataTable XmlToTable(string xml)
        {
            var ds = new DataSet();
            ds.ReadXml(new StringReader(xml), XmlReadMode.Auto);
            return ds.Tables[0];
        }

        // the 16-byte IV stands in front of the AES data, both ways
        private static string Decrypt(XElement element)
        {
            byte[] data = Convert.FromBase64String(element.Value);
            using (Aes aes = Aes.Create())
            {
                aes.Key = mKey;
                return new UTF8Encoding().GetString(aes.DecryptCbc(data.AsSpan(16), data.AsSpan(0, 16)));
            }
        }

        private static string Encrypt(byte[] data)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = mKey;
                return Convert.ToBase64String(aes.IV.Concat(aes.EncryptCbc(data, aes.IV)).ToArray());
            }
        }
    }
}
