/*
 * Implements IDbAccess by sending SQL to a SOAP web service instead of opening connections.
 * Command text and table XML are encrypted with Rijndael in CBC mode with PKCS7 padding under the
 * class's key and a fresh IV, which is prepended to the ciphertext. Responses arrive in the same
 * form and are decrypted into UTF-8 XML that is read into a DataSet. SqlCommand objects are built
 * locally only to collect text and parameters, which travel as an alternating name/value list. The
 * service client is created once in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Security.Cryptography;
using DbHandlerLib.DbService;

namespace DbHandlerLib
{
    public class ServiceAccess : IDbAccess
    {
        private static byte[] _key = new UTF8Encoding().GetBytes("ENCRYPTION_KEY_PLACEHOLDER_32CHR");
        /// <summary>
        /// Sixteen bytes is the 128-bit default Rijndael block, which is the IV size GenerateIV
        /// produces.
        /// </summary>
        private const int _ivLength = 16;
        private MyDBServiceSoapClient _wsDB;

        /// <summary>
        /// isObdeRo selects which service endpoint the client uses.
        /// </summary>
        public ServiceAccess(bool isObdeRo)
        {
            ConnectToDBService(isObdeRo);
        }

        public void DoExport(string path)
        {
            // The export arrives as one encrypted byte array; the decrypted bytes are written as
            // they are, replacing any file at path.
            byte[] encData = _wsDB.DoExport("");
            byte[] decData = DecryptData(encData);
            File.WriteAllBytes(path, decData);
        }

        public IDbConnection GetConnection()
        {
            throw new NotSupportedException();
        }

         public IDbCommand GetCommand(IDbConnection connection, string commandText)
        {
            throw new NotSupportedException();
        }

        public IDbCommand GetCommand(string sql)
        {
            // Returning SqlCommand lets AddCommandParameter and the parameter loops below cast to
            // SqlCommand and SqlParameter.
            return new SqlCommand(sql);
        }

        public IDbCommand GetCommand()
        {
            return new SqlCommand();
        }

        public DataTable GetDataTable(string sql)
        {
            byte[] encText = EncryptData(sql);
            // The response is encrypted XML of a DataSet; Tables[0] throws if that XML holds no
            // table.
            var encXmlRes = _wsDB.GetDataTable("", encText);
            var encBytesRes = DecryptData(encXmlRes);
            string xml = new UTF8Encoding().GetString(encBytesRes);
            var ds = new DataSet();
            var sReader = new StringReader(xml);
            ds.ReadXml(sReader, XmlReadMode.Auto);
            return ds.Tables[0];
        }

        public DataTable GetDataTable(IDbCommand cmd)
        {
            var parList = new ArrayOfAnyType();
            // Parameters are flattened as name, value, name, value, so @Id with its id gives a
            // two-item list. A parameter that is not a SqlParameter makes the foreach cast throw.
            foreach (SqlParameter par in cmd.Parameters)
            {
                parList.Add(par.ParameterName);
                parList.Add(par.Value);
            }
            byte[] encText = EncryptData(cmd.CommandText);
            var encXmlRes = _wsDB.GetDataTableWithParameter("", encText, parList);
            var encBytesRes = DecryptData(encXmlRes);
            string xml = new UTF8Encoding().GetString(encBytesRes);
            var ds = new DataSet();
            var sReader = new StringReader(xml);
            ds.ReadXml(sReader, XmlReadMode.Auto);
            return ds.Tables[0];
        }

        public DataTable GetDataTable(IDbCommand cmd, out IDbDataAdapter da)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// AddWithValue infers the SQL type from the value, unlike CeAccess, which maps T and
        /// throws on unmapped types.
        /// </summary>
        public void AddCommandParameter<T>(IDbCommand command, string dbParameterName, T parameter)
        {
            ((SqlCommand)command).Parameters.AddWithValue(dbParameterName, parameter);
        }

        public System.Data.Common.DbCommandBuilder GetCommandBuilder(IDbDataAdapter dataAdapter)
        {
            throw new NotSupportedException();
        }

        public int ExecuteCommand(string sql)
        {
            byte[] encText = EncryptData(sql);
            // Returns the affected-row count reported by the service.
            return _wsDB.Execute("", encText);
        }

        public int ExecuteCommand(IDbCommand command)
        {
            var parList = new ArrayOfAnyType();
            foreach (SqlParameter par in command.Parameters)
            {
                parList.Add(par.ParameterName);
                parList.Add(par.Value);
            }
            byte[] encText = EncryptData(command.CommandText);
            return _wsDB.ExecuteWithParameter("", encText, parList);
         }
        public int ExecuteCommand(IDbConnection connection, string sql)
        {
            throw new NotSupportedException();
        }

        public IEnumerable<DataRow> GetDataRows(IDbCommand cmd)
        {
            return GetDataTable(cmd).Rows.OfType<DataRow>();
        }

        public IEnumerable<DataRow> GetDataRows(string sql)
        {
            return GetDataTable(sql).Rows.OfType<DataRow>();
        }

        public bool SaveNewRow(System.Data.DataTable table)
        {
            byte[] bytes = ConvertDataTableToEncryptedXML(table);
            // The true result only means the service call completed without an exception.
            _wsDB.SaveNewRecord("", bytes);
            return true;
        }

        public bool UpdateExistingRow(System.Data.DataTable table)
        {
            byte[] bytes = ConvertDataTableToEncryptedXML(table);
            _wsDB.UpdateExistingRecord("", bytes);
            return true;
        }

        //-------------------- Hilfsroutinen -----------------------

        private void ConnectToDBService(bool isObdeRo)
        {
            BasicHttpBinding b = new BasicHttpBinding() { UseDefaultWebProxy=true };
            // All message, buffer and reader quotas are 4,194,304 bytes (4 MiB), so larger results
            // or exports fail at the binding.
            b.MaxReceivedMessageSize = 4194304;
            b.MaxBufferSize = 4194304;
            b.ReaderQuotas.MaxStringContentLength = 4194304;
            b.ReaderQuotas.MaxArrayLength = 4194304;
            b.ReaderQuotas.MaxBytesPerRead = 4194304;

            // An environment variable overrides each endpoint address, with a built-in address as
            // the fallback.
            var adr = (isObdeRo) ?
            new EndpointAddress(Environment.GetEnvironmentVariable("MYDBSERVICE_OBDERO_URL") ?? "http://203.0.113.10/websites/ObdeRo/MyDBService.asmx") :
            new EndpointAddress(Environment.GetEnvironmentVariable("MYDBSERVICE_URL") ?? "http://www.dbservice-host.example/MyDBService.asmx");
            _wsDB = new MyDBServiceSoapClient(b, adr);
    }

        private byte[] DecryptData(byte[] dataWithIV)
        {
            byte[] iv = new byte[_ivLength];
            // Input shorter than 16 bytes gives a negative length and throws OverflowException.
            // For example, 48 bytes split into a 16-byte IV and 32 bytes of ciphertext, which
            // decrypt to 16 to 31 bytes once PKCS7 padding is removed.
            byte[] newdata = new byte[dataWithIV.Length - _ivLength];
            Array.Copy(dataWithIV, iv, iv.Length);
            Array.Copy(dataWithIV, _ivLength, newdata, 0, newdata.Length);

            byte[] output;

            using (RijndaelManaged r = new RijndaelManaged())
            {
                // Key, mode and padding must match the sender's, or decryption usually fails with
                // a CryptographicException on invalid padding.
                r.Key = _key;
                r.IV = iv;
                r.Mode = CipherMode.CBC;
                r.Padding = PaddingMode.PKCS7;
                output = r.CreateDecryptor(r.Key, r.IV)
                    .TransformFinalBlock(newdata, 0, newdata.Length);
            }

            return output;
        }

        private byte[] EncryptData(string text)
        {
            byte[] bytes = new UTF8Encoding().GetBytes(text);
            using (var r = new RijndaelManaged())
            {
                // A new random IV on each call means the same SQL encrypts to different bytes
                // every time; prepending the IV lets DecryptData recover it.
                r.GenerateIV();
                r.Key = _key;
                r.Mode = CipherMode.CBC;
                r.Padding = PaddingMode.PKCS7;

                // PKCS7 always adds 1 to 16 bytes, so 20 bytes of UTF-8 text become 32 bytes of
                // ciphertext, or 48 with the IV.
                byte[] encryptedBytes = r.CreateEncryptor(r.Key, r.IV)
                     .TransformFinalBlock(bytes, 0, bytes.Length);
                byte[] output = InsertBytesAtBeginningOfArray(encryptedBytes, r.IV);

                return output;
            }
        }

        /// <summary>
        /// Returns newBytes followed by bArray; EncryptData passes the IV as newBytes so it comes
        /// first.
        /// </summary>
        private byte[] InsertBytesAtBeginningOfArray(byte[] bArray, byte[] newBytes)
        {
            byte[] destinationArray = new byte[bArray.Length + newBytes.Length];
            newBytes.CopyTo(destinationArray, 0);
            bArray.CopyTo(destinationArray, newBytes.Length);
            return destinationArray;
        }

        private byte[] ConvertDataTableToEncryptedXML(DataTable dt)
        {
            StringWriter sw = new StringWriter();
            // WriteSchema includes column types so the receiver can rebuild the table. WriteXml
            // requires a TableName, which DbRec.Save sets.
            dt.WriteXml(sw, XmlWriteMode.WriteSchema);
            string xml = sw.ToString();
            byte[] encBytesXML = EncryptData(xml);
            return encBytesXML;
        }

    }

}
