using System;
using System.Data;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.UI;
using Jalsano.Framework;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace Jalsano.TDS.Web
{
    /// <summary>The base of the application's pages: messages, query-string encryption, rights and Excel output.</summary>
    public class BasePage : Page
    {
        public MasterPage MasterPage
        {
            get { return Master; }
        }

        /// <summary>Shows a browser alert on the page being served; the message may hold JavaScript escapes such as \n.</summary>
        public static void ShowAlertMessage(string message)
        {
            var page = HttpContext.Current.Handler as Page;
            if (page != null)
            {
                ScriptManager.RegisterStartupScript(page, page.GetType(), "alert" + Guid.NewGuid().ToString("N"),
                    "alert('" + message.Replace("\r", "").Replace("\n", "\\n") + "');", true);
            }
        }

        /// <summary>
        /// Encrypts a query-string value with the given key. The output is URL-safe and carries the key, so that
        /// the page it is sent to can read it back (Decrypt_Query_String_Master).
        /// </summary>
        public static string Encrypt_Query_String_Others(string value, string key, bool isMaster)
        {
            byte[] keyBytes = Encoding.UTF8.GetBytes(key);
            using (Aes aes = Aes.Create())
            {
                aes.Key = DeriveKey(keyBytes);
                aes.GenerateIV();
                byte[] plain = Encoding.UTF8.GetBytes(value ?? "");
                byte[] cipher = aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
                var output = new MemoryStream();
                output.WriteByte((byte)keyBytes.Length);
                output.Write(keyBytes, 0, keyBytes.Length);
                output.Write(aes.IV, 0, aes.IV.Length);
                output.Write(cipher, 0, cipher.Length);
                return Convert.ToBase64String(output.ToArray()).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            }
        }

        /// <summary>Reads a value written by Encrypt_Query_String_Others; null when it is absent or unreadable.</summary>
        public string Decrypt_Query_String_Master(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }
            try
            {
                string base64 = value.Replace('-', '+').Replace('_', '/');
                byte[] data = Convert.FromBase64String(base64 + new string('=', (4 - base64.Length % 4) % 4));
                int keyLength = data[0];
                byte[] keyBytes = new byte[keyLength];
                Array.Copy(data, 1, keyBytes, 0, keyLength);
                using (Aes aes = Aes.Create())
                {
                    aes.Key = DeriveKey(keyBytes);
                    byte[] iv = new byte[16];
                    Array.Copy(data, 1 + keyLength, iv, 0, 16);
                    aes.IV = iv;
                    int start = 1 + keyLength + 16;
                    return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(data, start, data.Length - start));
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is CryptographicException || ex is ArgumentException || ex is IndexOutOfRangeException)
            {
                return null;
            }
        }

        private static byte[] DeriveKey(byte[] key)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return sha.ComputeHash(key);
            }
        }

        /// <summary>Whether the signed-in user has the right to do the action on the screen.</summary>
        public bool CheckAccessForControl(string screen, string action)
        {
            return Convert.ToInt64(Db.Scalar("SELECT count(*) FROM userrights WHERE userid = @user AND screen = @screen AND action = @action AND allowed",
                "@user", SessionHelper.Current.AuthenticationService.AuthenticatedUser.UserID, "@screen", screen, "@action", action)) > 0;
        }

        /// <summary>Whether the audit code (written between µ signs) is among the audit codes switched on in the settings.</summary>
        public bool FindString(string code)
        {
            string codes = Convert.ToString(Db.Scalar("SELECT auditcodes FROM defaultsettings LIMIT 1"));
            return codes.Contains(code);
        }

        /// <summary>
        /// Writes the tables of the DataSet into the .xls workbook at path. sheets holds "sheet,row,column;" entries,
        /// one per table from startTable (1 = the first): the table's rows go from that row (1 = the first) and
        /// column (0 = A) down. A heading is written as it is; other rows get thin borders, as a report grid.
        /// </summary>
        public void WriteExcel(DataSet data, string path, string sheets, bool isHeading, string password, bool protect, int startTable, object format)
        {
            IWorkbook workbook;
            using (var input = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                workbook = new HSSFWorkbook(input);
            }
            ICellStyle grid = workbook.CreateCellStyle();
            grid.BorderTop = grid.BorderBottom = grid.BorderLeft = grid.BorderRight = BorderStyle.Thin;
            string[] entries = sheets.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            for (int index = 0; index < entries.Length && index + startTable - 1 < data.Tables.Count; index++)
            {
                string[] parts = entries[index].Split(',');
                ISheet sheet = workbook.GetSheet(parts[0]) ?? workbook.CreateSheet(parts[0]);
                int rowIndex = int.Parse(parts[1]) - 1;
                int column = int.Parse(parts[2]);
                foreach (DataRow dataRow in data.Tables[index + startTable - 1].Rows)
                {
                    IRow row = sheet.GetRow(rowIndex) ?? sheet.CreateRow(rowIndex);
                    for (int c = 0; c < dataRow.Table.Columns.Count; c++)
                    {
                        ICell cell = row.CreateCell(column + c);
                        object value = dataRow[c];
                        if (value is decimal || value is double || value is int || value is long || value is short)
                        {
                            cell.SetCellValue(Convert.ToDouble(value));
                        }
                        else if (value is DateTime)
                        {
                            cell.SetCellValue(((DateTime)value).ToString("dd/MM/yyyy"));
                        }
                        else
                        {
                            cell.SetCellValue(Convert.ToString(value));
                        }
                        if (!isHeading)
                        {
                            cell.CellStyle = grid;
                        }
                    }
                    rowIndex++;
                }
            }
            using (var output = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                workbook.Write(output);
            }
        }
    }
}
