/*
 * Builds fixed-width CBS posting files from a deduction report table, with a caret-delimited list
 * of the rows that could not be posted. GenerateCBSFiles looks up four account codes per row in
 * checkdigit.xml and writes up to four 268-character records per row. Records are split into
 * numbered .txt files in the branch's FlatFile folder, each closed by an "H" trailer. A running
 * number per branch and month, kept in CBSTRANS.xml in the financial-year folder, feeds the
 * net-payable record and is saved back afterwards; the posted deduction IDs are then marked as
 * generated. The returned bare file names are the names CreateZipFile packs from that folder and
 * then deletes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using Excel = Microsoft.Office.Interop.Excel;
using ICSharpCode.SharpZipLib.Zip;
using System.Data;
using System.Text;
using Jalsano.Framework;
using Jalsano.TDS.BusinessObjects;
using Jalsano.TDS.BusinessLayer.Facade;
using System.Security.AccessControl;
using System.Transactions;
using Jalsano.WebLicense;

public partial class Deduction_Deduction : BasePage, System.Web.SessionState.IRequiresSessionState, ICallbackEventHandler
{
    #region Added For CBS

    /// <summary>
    /// Held while GenerateCBSFiles reads and writes the running numbers in CBSTRANS.xml, which the
    /// branches of a financial year share.
    /// </summary>
    private static readonly object CBSTransLock = new object();

    private void GenerateCBSFiles(DataTable reportTable, out List<string> zipFiles, out StringBuilder skippedBuilder, bool isZOROCreation, string code)
    {
        int counter = 0;
        int zipFilesCounter = 0;
        int incNo = 0;
        string accountCode = string.Empty;
        string description = string.Empty;
        string name = string.Empty;
        string zoBranchcode = string.Empty;
        string branchCode = string.Empty;
        string path = Server.MapPath("~");
        string _folderPath = String.Empty;
        // Financial-year label: the session year, a dash, then the last two digits of the
        // following year; it names the folder under UserFiles.
        string fy = Common.ConvertToString(Common.ConvertToInt(SessionHelper.Current.FinYear)) + "-" + Common.ConvertToString(Common.ConvertToInt(SessionHelper.Current.FinYear) + 1).Substring(2);
        _folderPath = path + "\\UserFiles";
        _folderPath = _folderPath + "\\" + fy;
       // Year-level folder shared by every branch; CBSTRANS.xml lives here, while flat files go
       // one level deeper under the branch ID.
       string folderPath = _folderPath;
       _folderPath = _folderPath + "\\" + Convert.ToInt32(SessionHelper.Current.SelectedBranchID);

        // File names come from txtDate, but the account number in the net-payable record uses
        // txtTransDate, so the two fields can differ.
        string baseFilePath = SessionHelper.Current.BranchName + "_" + code + "_" + Common.ConvertToDateTime(txtDate.Text.Trim()).ToString("ddMMyyyy") + (isZOROCreation ? "_ZORO" : string.Empty);
        baseFilePath = GetValidFileName(baseFilePath);
        zipFiles = new List<string>();

        // Month number without leading zero ("1" to "12"); with the branch ID it keys the
        // running-number row, so numbering restarts for each month within the year folder.
        string month = Common.ConvertToDateTime(txtDate.Text.Trim()).Month.ToString();
        string autoincrementFilePath = folderPath + "\\CBSTRANS.xml";
        DataTable dataTable = new DataTable();
        dataTable.TableName = "IncNo";

        _folderPath = _folderPath + "\\FlatFile\\";
        CreateFolder(_folderPath);
        baseFilePath = _folderPath + baseFilePath;

        // CBSTRANS.xml holds rows of branchid, MonthID and NextNo as strings; NextNo is the last
        // number already used, not the next one to use.
        if (File.Exists(autoincrementFilePath))
        {
            DataSet dataSet = new DataSet();
            dataSet.ReadXml(autoincrementFilePath);
            dataTable = dataSet.Tables[0];
        }
        else
        {
            incNo = 0;
            var dataRow = dataTable.NewRow();
            dataTable.Columns.Add("branchid");
            dataTable.Columns.Add("MonthID");
            dataTable.Columns.Add("NextNo");
            dataRow["branchid"] = SessionHelper.Current.SelectedBranchID;
            dataRow["MonthID"] = month;
            dataRow["NextNo"] = incNo;
            dataTable.Rows.Add(dataRow);
            dataTable.WriteXml(autoincrementFilePath);
        }

        var increments = dataTable.AsEnumerable().Select(cb => new
        {
            BranchID = cb.Field<string>("branchid"),
            MonthID = cb.Field<string>("MonthID"),
            NextNo = cb.Field<string>("NextNo")
        }).ToList();


        // Looks for this branch and month among the rows read from CBSTRANS.xml.
        int branchMonthIndex = increments.FindIndex(
            item => item.BranchID == SessionHelper.Current.SelectedBranchID.ToString() &&
                    item.MonthID == month
            );
        // A missing branch/month row is added with NextNo 0, so the write-back loop after the main
        // loop always finds a row to update.
        if (branchMonthIndex == -1)
        {
            incNo = 0;
            DataRow row = dataTable.NewRow();
            row["branchid"] = SessionHelper.Current.SelectedBranchID;
            row["MonthID"] = month;
            row["NextNo"] = incNo;
            dataTable.Rows.Add(row);
        }
        else
        {
            incNo = Convert.ToInt32(increments[branchMonthIndex].NextNo);
        }

        DataSet checkSet = new DataSet();
        // Each R_Text entry is a lookup key followed by one extra character. The whole entry,
        // extra character included, is the account code written into a record. An empty R_Text
        // makes the Substring calls below throw.
        checkSet.ReadXml(Server.MapPath("~") + "\\Deduction\\checkdigit.xml");
        DataTable checkDigitTable = checkSet.Tables[0];

        var checkDigits = checkDigitTable.AsEnumerable()
            .Select(check => new
            {
                CheckDigit = check.Field<string>("R_Text")
            }).ToList();


        StringBuilder builder = new StringBuilder();
        skippedBuilder = new StringBuilder();
        string qDelimiter = @"^";
        string checkDigitText = string.Empty;
        // Running total of the per-record checksums, not of the amounts; it goes into the trailer
        // of the current file and resets with each file.
        long amountSum = 0;
        List<int> postedIDs = new List<int>();

        foreach (DataRow line in reportTable.AsEnumerable())
        {
            bool isPostable = true;

            zoBranchcode = line.Field<string>("PARENTBRANCHCODE");
            branchCode = line.Field<string>("BRANCHCODE");

            decimal st = line.Field<decimal>("SERVICETAX");
            decimal excludeServiceTax = line.Field<decimal>("EXCLUDESERVICETAX");
            decimal total = line.Field<decimal>("TOTALDEDUCTED");
            decimal netAmountPayable = line.Field<decimal>("NETAMOUNTPAYABLE");

            // All four account codes must exist for a row to be posted: the BGLCODE-based one and
            // two fixed-prefix ones keyed by the parent branch code, and one keyed by the row's
            // own branch code whose prefix depends on isZOROCreation.
            var index = checkDigits.FindIndex(item => item.CheckDigit.Substring(0, item.CheckDigit.Length - 1) == line.Field<string>("BGLCODE") + zoBranchcode);

            var index2 = checkDigits.FindIndex(item => item.CheckDigit.Substring(0, item.CheckDigit.Length - 1) == "99632" + zoBranchcode);

            var index3 = checkDigits.FindIndex(item => item.CheckDigit.Substring(0, item.CheckDigit.Length - 1) == "98949" + zoBranchcode);
            var index4 = checkDigits.FindIndex(item => item.CheckDigit.Substring(0, item.CheckDigit.Length - 1) == (isZOROCreation ? "98742" : "86903") + branchCode);

            if (index == -1 || index2 == -1 || index3 == -1 || index4 == -1)
            {
                isPostable = false;
            }
            else
            {
                // The ID is collected once all four lookups succeed, even if all four amounts are
                // zero and the row yields no record.
                postedIDs.Add(line.Field<int>("DEDUCTIONID"));
                #region Q1

                // Same key as index above, so the lookup always succeeds here.
                var checkDigitIndex = checkDigits.FindIndex(item => item.CheckDigit.Substring(0, item.CheckDigit.Length - 1) == line.Field<string>("BGLCODE") + zoBranchcode);

                checkDigitText = checkDigits[checkDigitIndex].CheckDigit;

                // Records are written only for positive amounts; zero or negative amounts produce
                // no record for that part.
                if (excludeServiceTax > 0)
                {
                    if (isPostable)
                    {
                        // counter counts records, not report rows, and decides when the current
                        // file is closed.
                        counter++;
                        builder.Append("54");
                        accountCode = checkDigitText;
                        // Left-padded with '0' to 17 characters; PadLeft never shortens, so a
                        // longer code widens the record.
                        builder.Append(GetPadString(17, '0', accountCode, true));
                        // Amount in hundredths with no decimals: 125.50 becomes "12550", padded to
                        // 16 digits.
                        builder.Append(GetPadString(16, '0', (excludeServiceTax * 100).ToString("0"), true));
                        
                        // Description is cut to 15 characters and name to 23, so description, dash
                        // and name fit the 39-character field exactly.
                        if (line.Field<string>("DESCRIPTION").Length > 15)
                        {
                            description = line.Field<string>("DESCRIPTION").Substring(0, 15);
                        }
                        else
                        {
                            description = line.Field<string>("DESCRIPTION");
                        }
                        if (line.Field<string>("NAME").Length > 23)
                        {
                            name = line.Field<string>("NAME").Substring(0, 23);
                        }
                        else
                        {
                            name = line.Field<string>("NAME");
                        }
                        // Right-padded with spaces; when either field is null, the string
                        // concatenation treats it as empty.
                        builder.Append(GetPadString(39, ' ', description + "-" + name, false));
                        // Fixed filler. Field widths add up to 268 characters, the same width as
                        // the "H" trailer.
                        builder.Append(GetRepeatedString(16, '0'));
                        builder.Append("R");
                        builder.Append(GetRepeatedString(35, '0'));
                        builder.Append(GetRepeatedString(112, ' '));
                        builder.Append("L");
                        builder.Append(GetRepeatedString(13, '0'));
                        // Checksum: the digit sum of the record type code, plus the account code
                        // read as a number, plus the amount in hundredths. For code 54 the digit
                        // sum is 9; with account 1000 and amount 12550 the checksum is 13559. The
                        // account code must be all digits and fit a long, or Convert.ToInt64
                        // throws.
                        long individualSum = GetIndividualSum(54) + Convert.ToInt64(accountCode);
                        long sum = individualSum + Convert.ToInt64((excludeServiceTax * 100).ToString("0"));
                        string sumString = sum.ToString();
                        // Only the leading 16 digits are kept when the checksum is longer; that
                        // cut value is also what gets added to amountSum.
                        if (sumString.Length > 16)
                        {
                            sumString = sumString.Substring(0, 16);
                        }
                        amountSum = amountSum + Convert.ToInt64(sumString);
                        builder.Append(GetPadString(16, '0', sumString, true));
                        builder.AppendLine();
                    }
                }

                #endregion
                #region Q2

                // Service tax record: same layout and type code 54 as above, against the
                // fixed-prefix account for the parent branch.
                checkDigitIndex = checkDigits.FindIndex(item => item.CheckDigit.Substring(0, item.CheckDigit.Length - 1) == "99632" + zoBranchcode);

                checkDigitText = checkDigits[checkDigitIndex].CheckDigit;
                if (st > 0)
                {
                    if (isPostable)
                    {
                        counter++;
                        builder.Append("54");
                        accountCode = checkDigitText;
                        builder.Append(GetPadString(17, '0', accountCode, true));
                        builder.Append(GetPadString(16, '0', (st * 100).ToString("0"), true));
                        
                        if (line.Field<string>("DESCRIPTION").Length > 15)
                        {
                            description = line.Field<string>("DESCRIPTION").Substring(0, 15);
                        }
                        else
                        {
                            description = line.Field<string>("DESCRIPTION");
                        }
                        if (line.Field<string>("NAME").Length > 23)
                        {
                            name = line.Field<string>("NAME").Substring(0, 23);
                        }
                        else
                        {
                            name = line.Field<string>("NAME");
                        }
                        builder.Append(GetPadString(39, ' ', description + "-" + name, false));
                        builder.Append(GetRepeatedString(16, '0'));
                        builder.Append("R");
                        builder.Append(GetRepeatedString(35, '0'));
                        builder.Append(GetRepeatedString(112, ' '));
                        builder.Append("L");
                        builder.Append(GetRepeatedString(13, '0'));
                        long individualSum = GetIndividualSum(54) + Convert.ToInt64(accountCode);
                        long sum = individualSum + Convert.ToInt64((st * 100).ToString("0"));
                        string sumString = sum.ToString();
                        if (sumString.Length > 16)
                        {
                            sumString = sumString.Substring(0, 16);
                        }
                        amountSum = amountSum + Convert.ToInt64(sumString);
                        builder.Append(GetPadString(16, '0', sumString, true));
                        builder.AppendLine();
                    }
                }
                #endregion
                #region Q3

                // Total-deducted record: type code 04 against the second fixed-prefix account for
                // the parent branch.
                checkDigitIndex = checkDigits.FindIndex(item => item.CheckDigit.Substring(0, item.CheckDigit.Length - 1) == "98949" + zoBranchcode);

                checkDigitText = checkDigits[checkDigitIndex].CheckDigit;
                if (total > 0)
                {
                    if (isPostable)
                    {
                        counter++;
                        builder.Append("04");
                        accountCode = checkDigitText;
                        builder.Append(GetPadString(17, '0', accountCode, true));
                        builder.Append(GetPadString(16, '0', (total * 100).ToString("0"), true));
                        
                        if (line.Field<string>("DESCRIPTION").Length > 15)
                        {
                            description = line.Field<string>("DESCRIPTION").Substring(0, 15);
                        }
                        else
                        {
                            description = line.Field<string>("DESCRIPTION");
                        }
                        if (line.Field<string>("NAME").Length > 23)
                        {
                            name = line.Field<string>("NAME").Substring(0, 23);
                        }
                        else
                        {
                            name = line.Field<string>("NAME");
                        }
                        builder.Append(GetPadString(39, ' ', description + "-" + name, false));
                        builder.Append(GetRepeatedString(16, '0'));
                        builder.Append("R");
                        builder.Append(GetRepeatedString(35, '0'));
                        builder.Append(GetRepeatedString(112, ' '));
                        builder.Append("L");
                        builder.Append(GetRepeatedString(13, '0'));
                        // The literal 04 is the integer 4, so its digit sum is 4.
                        long individualSum = GetIndividualSum(04) + Convert.ToInt64(accountCode);
                        long sum = individualSum + Convert.ToInt64((total * 100).ToString("0"));
                        string sumString = sum.ToString();
                        if (sumString.Length > 16)
                        {
                            sumString = sumString.Substring(0, 16);
                        }
                        amountSum = amountSum + Convert.ToInt64(sumString);
                        builder.Append(GetPadString(16, '0', sumString, true));
                        builder.AppendLine();
                    }
                }
                #endregion
                #region Q4

                // Net-payable record: type code 04 against the branch's own account. It is the
                // only record that carries a generated account number.
                checkDigitIndex = checkDigits.FindIndex(item => item.CheckDigit.Substring(0, item.CheckDigit.Length - 1) == (isZOROCreation ? "98742" : "86903") + branchCode);

                checkDigitText = checkDigits[checkDigitIndex].CheckDigit;
                if (netAmountPayable > 0)
                {
                    if (isPostable)
                    {
                        counter++;
                        builder.Append("04");
                        accountCode = checkDigitText;
                        builder.Append(GetPadString(17, '0', accountCode, true));
                        builder.Append(GetPadString(16, '0', (netAmountPayable * 100).ToString("0"), true));
                        
                        if (line.Field<string>("DESCRIPTION").Length > 15)
                        {
                            description = line.Field<string>("DESCRIPTION").Substring(0, 15);
                        }
                        else
                        {
                            description = line.Field<string>("DESCRIPTION");
                        }
                        if (line.Field<string>("NAME").Length > 23)
                        {
                            name = line.Field<string>("NAME").Substring(0, 23);
                        }
                        else
                        {
                            name = line.Field<string>("NAME");
                        }
                        builder.Append(GetPadString(39, ' ', description + "-" + name, false));
                        builder.Append(GetRepeatedString(16, '0'));
                        builder.Append("R");
                        // 15 zeros plus the 20-character account number take the same 35
                        // characters as the zero filler in the other three record types.
                        builder.Append(GetRepeatedString(15, '0'));
                        // Incremented before use, so the first record of a new branch/month gets
                        // number 1. The number keeps rising across rows and across split files
                        // within one call.
                        incNo++;
                        // Built from: the last four characters of zoBranchcode, the transaction
                        // date as yyMMdd, the last four characters of branchCode, "88", and the
                        // running number padded to four digits. A branch code shorter than four
                        // characters throws here.
                        string accountNumber = zoBranchcode.Substring(zoBranchcode.Length - 4) + Common.ConvertToDateTime(txtTransDate.Text.Trim()).ToString("yyMMdd") + branchCode.Substring(branchCode.Length - 4) + "88" + GetPadString(4, '0', incNo.ToString(), true);
                        // The parts total 20 characters while the running number stays within four
                        // digits (for example 7 becomes "0007"); a fifth digit makes it 21,
                        // because padding never truncates.
                        builder.Append(GetPadString(20, '0', accountNumber, true));
                        builder.Append(GetRepeatedString(112, ' '));
                        builder.Append("L");
                        builder.Append(GetRepeatedString(13, '0'));
                        long individualSum = GetIndividualSum(04) + Convert.ToInt64(accountCode);
                        long sum = individualSum + Convert.ToInt64((netAmountPayable * 100).ToString("0"));
                        string sumString = sum.ToString();
                        if (sumString.Length > 16)
                        {
                            sumString = sumString.Substring(0, 16);
                        }
                        amountSum = amountSum + Convert.ToInt64(sumString);
                        builder.Append(GetPadString(16, '0', sumString, true));
                        builder.AppendLine();
                    }
                }
                #endregion

                // Checked after each row, never mid-row, so a row's records stay in one file. A
                // file closes once it passes 196 records and so holds at most 200, since one row
                // adds up to four.
                if (counter > 196)
                {
                    zipFilesCounter++;
                    builder.Append("H");
                    builder.Append(GetRepeatedString(29, '0'));
                    // Trailer: "H", 29 zeros, the checksum total cut to its first 18 digits and
                    // left-padded to 18, the record count padded to 9, 210 zeros and a closing
                    // "H".
                    string amountSumValue = amountSum.ToString("0");
                    if (amountSumValue.Length > 18)
                    {
                        amountSumValue = amountSumValue.Substring(0, 18);
                    }
                    builder.Append(GetPadString(18, '0', amountSumValue, true));
                    builder.Append(GetPadString(9, '0', counter.ToString(), true));
                    builder.Append(GetRepeatedString(210, '0'));
                    builder.Append("H");
                    counter = 0;
                    amountSum = 0;
                    // Parts are numbered from 1 as baseFilePath_1.txt, baseFilePath_2.txt and so
                    // on. A file of the same name is overwritten.
                    File.WriteAllText(baseFilePath + "_" + zipFilesCounter + ".txt", builder.ToString());
                    builder = new StringBuilder();
                    // Only the bare file name is returned; CreateZipFile matches these names
                    // against the .txt files in the FlatFile folder.
                    zipFiles.Add(new FileInfo(baseFilePath + "_" + zipFilesCounter + ".txt").Name);
                    
                }
            }



            if (isPostable == false)
            {
                // The line break comes first, so the skipped text starts with an empty line and
                // has no trailing one.
                skippedBuilder.AppendLine();

                // Fields are padded to fixed widths and joined with "^". Values longer than their
                // width are kept whole, so columns can shift.
                skippedBuilder.Append(GetPadString(7, ' ', line.Field<int>("SERIALNO").ToString(), false));
                skippedBuilder.Append(qDelimiter);
                skippedBuilder.Append(GetPadString(75, ' ', line.Field<string>("NAME"), false));
                skippedBuilder.Append(qDelimiter);
                skippedBuilder.Append(GetPadString(12, ' ', line.Field<string>("BGLCODE") + "-" + line.Field<string>("SECTIONNAME"), false));
                skippedBuilder.Append(qDelimiter);
                skippedBuilder.Append(GetPadString(16, ' ', line.Field<decimal>("PAYMENTMADE").ToString("0.00"), false));
                skippedBuilder.Append(qDelimiter);
                skippedBuilder.Append(line.Field<DateTime>("PAYMENTDATE").ToString("dd/MM/yyyy"));
                skippedBuilder.Append(qDelimiter);
                skippedBuilder.Append(GetPadString(7, ' ', line.Field<decimal>("INCOMETAXRATE").ToString("0.00"), false));
                skippedBuilder.Append(qDelimiter);
                skippedBuilder.Append(GetPadString(16, ' ', line.Field<decimal>("INCOMETAX").ToString("0.00"), false));
                skippedBuilder.Append(qDelimiter);
                skippedBuilder.Append(GetPadString(16, ' ', line.Field<decimal>("TOTALDEDUCTED").ToString("0.00"), false));
                skippedBuilder.Append(qDelimiter);
                skippedBuilder.Append(GetPadString(10, ' ', line.Field<string>("DEDUCTEDDATE"), false));
                skippedBuilder.Append(qDelimiter);
                skippedBuilder.Append(GetPadString(20, ' ', line.Field<string>("ACCOUNTNUMBER"), false));
                skippedBuilder.Append(qDelimiter);
                skippedBuilder.Append(GetPadString(20, ' ', line.Field<string>("IFSCCODE"), false));
                skippedBuilder.Append(qDelimiter);
                // When bank and branch names are both empty or null, the joined "/" is replaced
                // with an empty field.
                skippedBuilder.Append(GetPadString(72, ' ',
                    ((line.Field<string>("BANKNAME") + "/" + line.Field<string>("BRANCHNAME")) == @"/" ? string.Empty : (line.Field<string>("BANKNAME") + "/" + line.Field<string>("BRANCHNAME"))), false));
                skippedBuilder.Append(qDelimiter);
                skippedBuilder.Append(GetPadString(16, ' ', excludeServiceTax.ToString("0.00"), false));
                skippedBuilder.Append(qDelimiter);
                skippedBuilder.Append(GetPadString(16, ' ', st.ToString("0.00"), false));
                skippedBuilder.Append(qDelimiter);
                skippedBuilder.Append(GetPadString(16, ' ', netAmountPayable.ToString("0.00"), false));
                skippedBuilder.Append(qDelimiter);
                skippedBuilder.Append(GetPadString(15, ' ', line.Field<string>("STREGNO"), false));
            }




        }

        // Writes the last, partly filled file. After the loop, counter can only be 0 to 196, so no
        // records are lost and no empty file is written.
        if (counter > 0 && counter <= 196)
        {
            zipFilesCounter++;
            builder.Append("H");
            builder.Append(GetRepeatedString(29, '0'));
            string amountSumValue = amountSum.ToString("0");
            if (amountSumValue.Length > 18)
            {
                amountSumValue = amountSumValue.Substring(0, 18);
            }
            builder.Append(GetPadString(18, '0', amountSumValue, true));
            builder.Append(GetPadString(9, '0', counter.ToString(), true));
            builder.Append(GetRepeatedString(210, '0'));
            builder.Append("H");
            counter = 0;
            amountSum = 0;
            File.WriteAllText(baseFilePath + "_" + zipFilesCounter + ".txt", builder.ToString());
            builder = new StringBuilder();
            zipFiles.Add(new FileInfo(baseFilePath + "_" + zipFilesCounter + ".txt").Name);
        }
        // Stores the last running number used back into the row for this branch and month.
        foreach (DataRow row in dataTable.Rows)
        {
            // "monthid" resolves to the MonthID column, since DataTable column lookup ignores case
            // when only one column matches.
            if (row["branchid"].ToString() == SessionHelper.Current.SelectedBranchID.ToString() && row["monthid"].ToString() == month)
            {
                row["NextNo"] = incNo;
                break;
            }
        }
        // Saved even when no record was written, which leaves an existing NextNo unchanged.
        dataTable.WriteXml(autoincrementFilePath);
        // Generate status is updated only when at least one file was written. Every DEDUCTIONID of
        // a row that was not skipped is sent in one comma-joined string.
        if (zipFiles.Count() > 0)
        {
            string deductionIDs = string.Join(",",

                    postedIDs
                        .ConvertAll<string>(item => item.ToString())
                        .ToArray());

            DeductionFacade _dedFacade = new DeductionFacade();
            _dedFacade.UpdateGenerateStatus(deductionIDs);


        }
       
    }

    /// <summary>
    /// Replaces every character that is invalid in a file name with a space, so a branch name such
    /// as "North/East" becomes "North East".
    /// </summary>
    private string GetValidFileName(string fileName)
    {
        foreach (char invalidChar in Path.GetInvalidFileNameChars())
        {
            if (fileName.Contains(invalidChar))
            {
                fileName = fileName.Replace(invalidChar, ' ');
            }
        }
        return fileName;
    }

    /// <summary>
    /// Packs only the .txt files named in generatedFiles, then deletes them. destinaionFolder must
    /// end with a separator, because the delete step joins it to the file name directly. When the
    /// packing fails the streams are closed, the files are kept and the error goes to the caller.
    /// </summary>
    private void CreateZipFile(string fileName, string destinaionFolder, List<string> generatedFiles)
    {
        // With an empty list, no zip file is created and nothing is deleted.
        if (generatedFiles.Count > 0)
        {
            DirectoryInfo directoryInfo = new DirectoryInfo(destinaionFolder);
            FileInfo[] files = directoryInfo.GetFiles("*.txt");
            string reportFilePath = destinaionFolder + "\\" + fileName;
            FileStream fsOut = new FileStream(reportFilePath, FileMode.Create);
            ZipOutputStream zipStream = new ZipOutputStream(fsOut);
            Stream sourceStream = null;
            try
            {
                // Only the listed names are packed. Other .txt files in the folder stay out of the
                // zip and on disk.
                foreach (FileInfo fiFile in files)
                {
                    if (generatedFiles.Exists(item => item == fiFile.Name))
                    {
                        sourceStream = new FileStream(fiFile.FullName, FileMode.Open);
                        // Entries are stored under the bare file name, so the zip has no folder
                        // structure.
                        ZipEntry newEntry = new ZipEntry(fiFile.Name);

                        newEntry.IsCrypted = false;
                        newEntry.CompressionMethod = CompressionMethod.Deflated;
                        zipStream.PutNextEntry(newEntry);
                        CopyStream(sourceStream, zipStream);
                        sourceStream.Close();
                        zipStream.CloseEntry();
                    }
                }
                // Finish writes the zip's central directory. Close in the finally block then
                // closes the output file stream as well.
                zipStream.Finish();
            }
            finally
            {
                if (sourceStream != null)
                {
                    sourceStream.Close();
                }
                zipStream.Close();
            }
            // Deletion runs only after packing succeeds; an exception above skips this loop.
            foreach (string txtFilePath in generatedFiles)
            {
                if (File.Exists(destinaionFolder + txtFilePath))
                {
                    File.Delete(destinaionFolder + txtFilePath);
                }
            }
        }
    }

    /// <summary>
    /// Copies in 4096-byte blocks until Read returns 0. Neither stream is closed or rewound here.
    /// </summary>
    private void CopyStream(Stream source, Stream destination)
    {
        byte[] buffer = new byte[4096];
        int bytesRead;
        while ((bytesRead = source.Read(buffer, 0, buffer.Length)) > 0)
        {
            destination.Write(buffer, 0, bytesRead);
        }
    }

    /// <summary>
    /// Adds the decimal digits of the value's text form, so 54 gives 9 and 4 gives 4. A sign or any
    /// other non-digit character makes Convert.ToInt64 throw.
    /// </summary>
    private long GetIndividualSum(object toSumup)
    {
        long individualSum = 0;
        string valueToSum = toSumup.ToString();
        foreach (char value in valueToSum)
        {
            individualSum = individualSum + Convert.ToInt64(value.ToString());
        }
        return individualSum;
    }

    /// <summary>
    /// Null and empty input become an empty string, which pads to count copies of toRepeat. Text
    /// already at or over count is returned unchanged, not cut.
    /// </summary>
    private string GetPadString(int count, char toRepeat, string toWhich, bool padLeft)
    {
        if (string.IsNullOrEmpty(toWhich))
        {
            toWhich = string.Empty;
        }

        if (!padLeft)
        {
            return toWhich.PadRight(count, toRepeat);
        }

        return toWhich.PadLeft(count, toRepeat);
    }

    /// <summary>
    /// Returns count copies of the character; a count of zero gives an empty string.
    /// </summary>
    private string GetRepeatedString(int count, char character)
    {
        return new string(character, count);
    }
    #endregion

    private void Display()
    {

        // The super-admin term adds nothing, since IsBranchZORO alone already decides this part.
        // Reports are shown only for ZORO branches on 26Q or 27Q pages that have a Print
        // licence.
        btnReport.Visible = (_formType == FormType.Form26 || _formType == FormType.Form27) && Jalsano.ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.Print] && ((SessionHelper.Current.AuthenticationService.AuthenticatedUser.IsSuperAdmin && IsBranchZORO) || IsBranchZORO);
        // The daily report follows the same rule as the report button.
        btnDailyReport.Visible = (_formType == FormType.Form26 || _formType == FormType.Form27) && Jalsano.ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.Print] && ((SessionHelper.Current.AuthenticationService.AuthenticatedUser.IsSuperAdmin && IsBranchZORO) || IsBranchZORO);
        var company = new CompanyFacade().GetCompanyBranch(SessionHelper.Current.SelectedBranchID).Code;
        // The CBS file button copies the daily report button's visibility, so it has to be set
        // after that button.
        btnCBSFile.Visible = btnDailyReport.Visible;


    }

}
