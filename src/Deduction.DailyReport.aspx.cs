/*
 * Builds a branch's payment report for the date in txtDate in one of two forms, chosen by
 * hdnReportType. Both forms work under UserFiles\<financial year range>\<branch id> below the site
 * root. Type 2 writes a caret-separated text file with a fixed-width header and splits the fetched
 * rows by their ISZORO flag. It passes each part to GenerateCBSFiles, appends any text that
 * returns to the text file, zips the generated files and shows encrypted download links. Any other
 * type fills a copy of an Excel template through two WriteExcel calls and streams it back as an
 * attachment.
 */
#region Using Directives

using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Web.SessionState;
using System.Web.UI;

using Jalsano.Framework;
using Jalsano.TDS.BusinessObjects;
using Jalsano.TDS.BusinessLayer.Facade;
using ICSharpCode.SharpZipLib.Zip;
using System.Data.OleDb;


#endregion Using Directives

#region Page Level XML Header
#endregion Page Level XML Header

public partial class Deduction_Deduction : BasePage, IRequiresSessionState, ICallbackEventHandler
{
    private void CreateDailyReport()
    {
        int iFinYear = Jalsano.Framework.Common.ConvertToInt(SessionHelper.Current.FinYear);//     financialYear
        string codeBase = Server.MapPath("~");

        string targetFolderPath = string.Empty;
        // For iFinYear 2023 this gives "2023" + "-" + "2024".Substring(2), that is "2023-24";
        // Substring(2) throws if the following year has fewer than three digits.
        string stringFolderPath = Jalsano.Framework.Common.ConvertToString(iFinYear) + "-" + Jalsano.Framework.Common.ConvertToString(iFinYear + 1).Substring(2);
        targetFolderPath = codeBase + "\\" + "UserFiles";
        targetFolderPath = targetFolderPath + "\\" + stringFolderPath;
        targetFolderPath = targetFolderPath + "\\" + Convert.ToInt32(SessionHelper.Current.SelectedBranchID);

        // Branch name, branch code and the date as ddMMyyyy, cleaned by GetValidFileName; it
        // serves as the base name of the text file, not as a folder.
        string sFolderName = SessionHelper.Current.BranchName + "_" + (new CompanyFacade()).GetCompanyBranch(SessionHelper.Current.SelectedBranchID).Code + "_" + Jalsano.Framework.Common.ConvertToDateTime(txtDate.Text.Trim()).ToString("ddMMyyyy");
        sFolderName = GetValidFileName(sFolderName);
        string newpath = sFolderName;
        // Convert.ToInt16 throws if the hidden field is empty or not numeric.
        Int16 reportType = Convert.ToInt16(hdnReportType.Value);
        string zipFilePath;
        string fileName;
        if (reportType == 2)
        {
            targetFolderPath += @"\FlatFile\";
            CreateFolder(targetFolderPath);
            // The FileInfo is only used to take the Name; the zip path is worked out again further
            // down from the same parts.
            FileInfo fiZipFile = new FileInfo(SessionHelper.Current.BranchName + "_" + (new CompanyFacade()).GetCompanyBranch(SessionHelper.Current.SelectedBranchID).Code + "_" + Jalsano.Framework.Common.ConvertToDateTime(txtDate.Text.Trim()).ToString("ddMMyyyy") + ".zip");
            fileName = fiZipFile.Name;
            zipFilePath = targetFolderPath + GetValidFileName(fileName);
            newpath = targetFolderPath + newpath;
            // The writer below opens in append mode, so an old file from an earlier run is deleted
            // first to keep the header from being appended after old content.
            if (File.Exists(newpath + "_NoCheckDigit.txt"))
            {
                File.Delete(newpath + "_NoCheckDigit.txt");
            }
            // Each header column is padded to a fixed width and followed by a caret, except the
            // last one, and no line break is written after it.
            string UnitSplitter = "^";
            StringBuilder sb = new StringBuilder();
            sb.Append(GetPadString(7, ' ', "Sl No", false)); sb.Append(UnitSplitter);
            sb.Append(GetPadString(75, ' ', "Name", false)); sb.Append(UnitSplitter);
            sb.Append(GetPadString(12, ' ', "BGL-Section", false)); sb.Append(UnitSplitter);
            sb.Append(GetPadString(16, ' ', "Payment Made", false)); sb.Append(UnitSplitter);
            sb.Append(GetPadString(10, ' ', "Paid Date", false)); sb.Append(UnitSplitter);
            sb.Append(GetPadString(7, ' ', "IT Rate", false)); sb.Append(UnitSplitter);
            sb.Append(GetPadString(16, ' ', "Income Tax", false)); sb.Append(UnitSplitter);
            sb.Append(GetPadString(16, ' ', "Tax Deducted", false)); sb.Append(UnitSplitter);
            sb.Append(GetPadString(10, ' ', "Tax Date", false)); sb.Append(UnitSplitter);
            sb.Append(GetPadString(20, ' ', "Account Number", false)); sb.Append(UnitSplitter);
            sb.Append(GetPadString(20, ' ', "IFSC Code", false)); sb.Append(UnitSplitter);
            sb.Append(GetPadString(72, ' ', "Bank Name / Branch Name", false)); sb.Append(UnitSplitter);
            sb.Append(GetPadString(16, ' ', "Exclude ST", false)); sb.Append(UnitSplitter);
            sb.Append(GetPadString(16, ' ', "Service TAX", false)); sb.Append(UnitSplitter);
            sb.Append(GetPadString(16, ' ', "Net Payable", false)); sb.Append(UnitSplitter);
            sb.Append(GetPadString(15, ' ', "S.T. Reg No.", false));

            // The writer stays open while every table is processed and is closed either after the
            // loop or in the no-rows branch.
            StreamWriter sw = new StreamWriter(newpath + "_NoCheckDigit.txt", true);
            sw.Write(sb.ToString());

            DataSet dsBranchData = new DataSet();
            // This uses the same call and arguments as the Excel path; only reportType differs.
            DataSet dsData = (new DeductionFacade()).GetDailyReportOnPayment(Convert.ToInt32(SessionHelper.Current.SelectedBranchID), (int)_formType, (int)_quarter, Convert.ToDateTime(txtDate.Text), reportType);
            DataTable dt = dsData.Tables[0];
            if (dt.Rows.Count > 0)
            {
                // Rows whose ISZORO is neither 1 nor 0 go into neither table; the ISZORO=1 table
                // is added first, so it is processed before the ISZORO=0 table.
                if (dt.Select("ISZORO=1").Count() > 0)
                {
                    DataTable zeroDT = dt.Select("ISZORO=1").CopyToDataTable();
                    zeroDT.TableName = "TABLEZORO";
                    dsBranchData.Tables.Add(zeroDT);
                }
                if (dt.Select("ISZORO=0").Count() > 0)
                {
                    DataTable branchDT = dt.Select("ISZORO=0").CopyToDataTable();
                    branchDT.TableName = "TABLEBRANCH";
                    dsBranchData.Tables.Add(branchDT);
                }


                List<string> zipFiles = new List<string>();

                // This rebuilds the zip name from the same branch, code and date as before.
                string branchCode = (new CompanyFacade()).GetCompanyBranch(SessionHelper.Current.SelectedBranchID).Code;
                fiZipFile = new FileInfo(SessionHelper.Current.BranchName + "_" + branchCode + "_" + Jalsano.Framework.Common.ConvertToDateTime(txtDate.Text.Trim()).ToString("ddMMyyyy") + ".zip");
                fileName = fiZipFile.Name;
                zipFilePath = targetFolderPath + GetValidFileName(fileName);
                // Any earlier zip at this path is deleted before the new one is built.
                if (System.IO.File.Exists(zipFilePath))
                {
                    System.IO.File.Delete(zipFilePath);
                }
                // This list gets one entry per non-empty table, true when GenerateCBSFiles
                // returned text for it.
                List<bool> hasData = new List<bool>();
                foreach (DataTable item in dsBranchData.Tables)
                {
                    if (item.Rows.Count > 0)
                    {
                        List<string> lstFileNames;
                        StringBuilder sbData;
                        // The lock serializes GenerateCBSFiles with any other code that locks the
                        // same object.
                        lock (CBSTransLock)
                        {
                            GenerateCBSFiles(item, out lstFileNames, out sbData, item.TableName == "TABLEZORO", branchCode);
                        }
                        // Only the bare file names are collected; the folder is given to
                        // CreateZipFile separately.
                        foreach (string fileN in lstFileNames)
                        {
                            FileInfo generatedFile = new FileInfo(fileN);
                            zipFiles.Add(generatedFile.Name);
                        }
                        // Returned text is appended straight after the header, or after text from
                        // the earlier table, with no separator added here.
                        if (sbData.Length > 0)
                        {
                            sw.Write(sbData.ToString());
                            hasData.Add(true);
                        }
                        else
                        {
                            hasData.Add(false);
                        }
                    }
                }
                if (sw != null)
                {
                    sw.Close();
                    sw.Dispose();
                    sw = null;
                }
                // The zip and its link are made only when at least one file was generated;
                // otherwise the link is hidden and cleared.
                if (zipFiles.Count > 0)
                {
                    CreateZipFile(new FileInfo(zipFilePath).Name, targetFolderPath, zipFiles);
                BasePage.ShowAlertMessage("CBS Transaction file generated successfully.\\nClick on DownLoad CBS file to download file");
                    SecureRandom random = new SecureRandom();
                    string randomKey = random.GetRandomKey();
                    // The full server path of the zip is encrypted with a freshly generated key
                    // before it is placed in the download page query string.
                    hlinkDownloadFile.NavigateUrl = "..\\Download\\Download.aspx?URL=" + BasePage.Encrypt_Query_String_Others(zipFilePath, randomKey, false);
                    hlinkDownloadFile.Visible = true;
                }
                else
                {
                    hlinkDownloadFile.NavigateUrl = string.Empty;
                    hlinkDownloadFile.Visible = false;
                }
                // The text file always holds the header, but its link is shown only when some
                // table contributed text.
                if (hasData.Any(item => item == true))
                {
                    SecureRandom random = new SecureRandom();
                    string randomKey = random.GetRandomKey();
                    hlinkDownloadSkippedFile.NavigateUrl = "..\\Download\\Download.aspx?URL=" + BasePage.Encrypt_Query_String_Others(newpath + "_NoCheckDigit.txt", randomKey, false);
                    hlinkDownloadSkippedFile.Visible = true;
                }
                else
                {
                    hlinkDownloadSkippedFile.NavigateUrl = string.Empty;
                    hlinkDownloadSkippedFile.Visible = false;
                }
            }
            else
            {
                // With no rows the file is left holding only the header, and the early return
                // skips CheckLicenseForIB.
                sw.Close();
                sw.Dispose();
                BasePage.ShowAlertMessage("No Record(s) found to generate transaction file.");
                return;
            }
        }
        else
        {
            CreateFolder(targetFolderPath);
            string destFile = string.Empty;
            destFile = targetFolderPath + "\\Daily Report.xls";
            // The template is copied over any existing Daily Report.xls, because the overwrite
            // flag is true.
            File.Copy(codeBase + @"\Deduction\Daily Payments.xls", destFile, true);

            DataSet dsExcel = (new DeductionFacade()).GetDailyReportOnPayment(Convert.ToInt32(SessionHelper.Current.SelectedBranchID), (int)_formType, (int)_quarter, Convert.ToDateTime(txtDate.Text), reportType);

            // This one-row, one-column table holds text such as "Date :05/04/2023", which is
            // written above the data.
            DataTable dtDate = new DataTable();
            dtDate.Clear();
            dtDate.Columns.Add("Date");
            DataRow dr = dtDate.NewRow();
            dr["Date"] = "Date :" + Convert.ToDateTime(txtDate.Text).ToString("dd/MM/yyyy");
            dtDate.Rows.Add(dr);
            DataSet dsDate = new DataSet();
            dsDate.Tables.Add(dtDate);

            string strExcelData = string.Empty;
            StringBuilder sExcelData = new StringBuilder();

            // The date table is written with "Daily Report,2,0;" and the data with "Daily
            // Report,5,0;"; the two strings differ only in the middle number.
            sExcelData.Append("Daily Report,2,0;");
            strExcelData = sExcelData.ToString();
            FileInfo fInfo = new FileInfo(destFile);
            // File.Copy carries the source's attributes over, so a read-only template would leave
            // the copy read-only; the flag is cleared before writing.
            if (fInfo.IsReadOnly) { fInfo.IsReadOnly = false; }
            fInfo = null;
            // Only this first call passes true as the fourth argument, with the date table; the
            // second call passes false with the report data.
            WriteExcel(dsDate, destFile, strExcelData, true, string.Empty, false, 1, null);

            sExcelData = new StringBuilder();
            sExcelData.Append("Daily Report,5,0;");
            strExcelData = sExcelData.ToString();
            WriteExcel(dsExcel, destFile, strExcelData, false, string.Empty, false, 1, null);

            FileInfo fi = new FileInfo(destFile);
            if (fi.Exists)
            {
                // Buffered page content is cleared so that the response body is only the workbook,
                // and Response.End stops any further page output.
                Response.ClearContent();
                Response.ContentType = "application/ms-excel";
                Response.AddHeader("Content-Disposition", "attachment; filename=Daily_Report.xls");
                Response.TransmitFile(destFile);
                Response.End();
            }
        }
        // This line comes after both branches, so it is skipped only by the early return when type
        // 2 finds no rows.
        CheckLicenseForIB();
    }
}
