/*
 * Produces the deduction page's report output and also drives its deduction list and part-payment
 * checks. ShowReport fetches deduction rows for the session branch, form type and quarter,
 * flattens them, and passes them to GenerateReport. GenerateReport writes them as XML under
 * UserFiles and opens the report viewer; DeleteExistingGeneratedFiles clears XML files from that
 * same folder. WriteToExcel fills a workbook through ConvertToRecordset and TranslateType and
 * streams it to the browser. The remaining methods bind the quarter lists, load a page of
 * deductions with search filters, set session autocomplete parameters and toggle the branch-input
 * controls, all reading SessionHelper and the page fields _formType and _quarter.
 */
using System;
using System.Web.UI.WebControls;
using Jalsano.Framework;
using Jalsano.TDS.BusinessLayer.Facade;
using Jalsano.TDS.BusinessObjects;
using Jalsano.Framework.Utils;
using Jalsano.WebLicense;
using System.Linq;
using System.Web.UI;
using System.Data;
using System.IO;
using ADODB;
using System.Reflection;
using ICSharpCode.SharpZipLib.Zip;
using Excel = Microsoft.Office.Interop.Excel;
using System.Data.OleDb;
using System.Web.UI.HtmlControls;

public partial class Deduction_Deduction : BasePage, System.Web.SessionState.IRequiresSessionState, ICallbackEventHandler
{

    /// <summary>
    /// Removes XML files from the UserFiles\{year}\{branch}\DeductionReport folder that ShowReport
    /// writes to. It returns quietly when UserFiles or the year folder is missing, but creates the
    /// branch and DeductionReport folders if only those are absent, so GetFiles never gets a
    /// missing directory.
    /// </summary>
    private void DeleteExistingGeneratedFiles()
    {
        int startYear = Convert.ToInt32(SessionHelper.Current.FinYear);
        int endYear = startYear + 1;
        // The year folder name is the session year, a dash, then the last two digits of the
        // following year; Substring(2) assumes a four-digit year.
        string finYear = startYear.ToString() + "-" + endYear.ToString().Substring(2);


        string mappedServerPath = Server.MapPath("~");
        if (System.IO.Directory.Exists(mappedServerPath + "\\" + "UserFiles") == false)
        {
            return;
        }
        mappedServerPath = mappedServerPath + "\\" + "UserFiles";
        CreateFolder(mappedServerPath);

        if (System.IO.Directory.Exists(mappedServerPath + "\\" + finYear) == false)
        {
            return;
        }
        mappedServerPath = mappedServerPath + "\\" + finYear;
        CreateFolder(mappedServerPath);

        mappedServerPath = mappedServerPath + "\\" + Convert.ToInt32(SessionHelper.Current.SelectedBranchID);
        CreateFolder(mappedServerPath);
        mappedServerPath = mappedServerPath + "\\" + "DeductionReport";
        CreateFolder(mappedServerPath);

        string[] inputfile = System.IO.Directory.GetFiles(mappedServerPath, "*.xml");
        Common.DeleteUploadedFiles(inputfile);



    }

    /// <summary>
    /// Writes the date label and the sorted report rows into the "Daily Report" sheet of the
    /// existing workbook at exportedFilepath, saves it in place, shuts Excel down, then streams the
    /// file as DailyReport.xls. The file must already exist at that path.
    /// </summary>
    private void WriteToExcel(string exportedFilepath, DataTable reportTable)
    {
        System.IO.FileInfo file = new System.IO.FileInfo(exportedFilepath);
        // The read-only flag is cleared first so the Save at the end can overwrite the file.
        if (file.IsReadOnly)
        {
            file.IsReadOnly = false;
        }
        file = null;

        Excel.ApplicationClass excelApp = null;

        excelApp = new Excel.ApplicationClass();

        Excel.Workbook excelBook = null;

        Excel.Worksheet excelSheet = null;
        try
        {
            // The third argument, false, opens the workbook for writing rather than read-only.
            excelBook = excelApp.Workbooks.Open(exportedFilepath,
                        0, false, 5, "", "", true, Excel.XlPlatform.xlWindows,
                        "\t", false, false, 0, true, 1, 0);

            excelSheet = (Excel.Worksheet)excelBook.Sheets["Daily Report"];

            // The sheet must exist under the exact name "Daily Report" in the template workbook,
            // otherwise the Sheets lookup throws.
            excelSheet.Select(Type.Missing); //allows sheet to be written to
            // Row 2, column 1 holds the date label; data rows start lower, at A5.
            excelSheet.Cells[2, 1] = "Date :" + txtDate.Text;

            var reportRange = excelSheet.get_Range("A5", Type.Missing);

            var defaultView = reportTable.DefaultView;
            // Sorting needs a SerialNo column in the table; DefaultView.Sort throws if no column
            // of that name exists.
            defaultView.Sort = "SerialNo ASC";
            DataTable sortedReportTable = defaultView.ToTable();
            // CopyFromRecordset is passed the unsorted table's row and column counts; this matches
            // the sorted copy because ToTable keeps every row and column of the view. A failure of
            // the copy or of the save goes to the caller once Excel is released below, so no
            // workbook is sent that was not written.
            reportRange.CopyFromRecordset(ConvertToRecordset(sortedReportTable),
                                                        reportTable.Rows.Count, reportTable.Columns.Count);

            // Borders are set on every row of the sheet, not only on the filled range.
            excelSheet.Rows.Borders.Weight = Excel.XlBorderWeight.xlThin;
            excelSheet.Rows.Borders.LineStyle = Excel.XlLineStyle.xlContinuous;
            excelSheet.Rows.Borders.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
            excelBook.Save();
        }
        finally
        {
            // Cleanup runs in the order sheet, workbook, then application, and releases each
            // object only if it was created.
            if (excelSheet != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(excelSheet);
            }
            if (excelBook != null)
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(excelBook);
            }
            excelBook = null;
            if (excelApp != null)
            {
                // Quit is called through late binding before the application object itself is
                // released.
                excelApp.GetType().InvokeMember("Quit", BindingFlags.InvokeMethod, null, excelApp, null);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(excelApp);
            }
            excelApp = null;

            // Collecting and waiting for finalizers clears COM wrappers that were never released
            // by hand, such as the range and border objects used above.
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }


        System.Threading.Thread.Sleep(1000);
        FileInfo finfo = new FileInfo(exportedFilepath);
        // If the file no longer exists, nothing is written to the response and the method just
        // returns.
        if (finfo.Exists)
        {
            Response.ClearContent();
            Response.ContentType = "application/ms-excel";
            Response.AddHeader("Content-Disposition", "attachment; filename=DailyReport.xls");
            Response.TransmitFile(exportedFilepath);
            // Response.End stops the page right after the file is transmitted, so no page markup
            // follows the workbook.
            Response.End();
        }
    }

    /// <summary>
    /// Maps a DataColumn type to the ADODB field type used by ConvertToRecordset, comparing full
    /// type names. For example, a Decimal column becomes adCurrency and an Int64 column becomes
    /// adBigInt. String, and any type not listed such as Guid, gets adVarChar.
    /// </summary>
    private static ADODB.DataTypeEnum TranslateType(System.Type columnType)
    {
        switch (columnType.UnderlyingSystemType.ToString())
        {
            case "System.Boolean":
                return ADODB.DataTypeEnum.adBoolean;

            case "System.Byte":
                return ADODB.DataTypeEnum.adUnsignedTinyInt;

            case "System.Char":
                return ADODB.DataTypeEnum.adChar;

            case "System.DateTime":
                return ADODB.DataTypeEnum.adDate;

            case "System.Decimal":
                return ADODB.DataTypeEnum.adCurrency;

            case "System.Double":
                return ADODB.DataTypeEnum.adDouble;

            case "System.Int16":
                return ADODB.DataTypeEnum.adSmallInt;

            case "System.Int32":
                return ADODB.DataTypeEnum.adInteger;

            case "System.Int64":
                return ADODB.DataTypeEnum.adBigInt;

            case "System.SByte":
                return ADODB.DataTypeEnum.adTinyInt;

            case "System.Single":
                return ADODB.DataTypeEnum.adSingle;

            case "System.UInt16":
                return ADODB.DataTypeEnum.adUnsignedSmallInt;

            case "System.UInt32":
                return ADODB.DataTypeEnum.adUnsignedInt;

            case "System.UInt64":
                return ADODB.DataTypeEnum.adUnsignedBigInt;

            // String has no return of its own and falls through to the default case.
            case "System.String":

            default:
                return ADODB.DataTypeEnum.adVarChar;
        }
    }

    /// <summary>
    /// Sets the visibility of the branch-input controls from CheckLIcenseForBranchInput,
    /// IsBranchZORO, IsExcludeChallan and the hidden fields, then registers client script whose
    /// arguments match that state.
    /// </summary>
    private void CheckLicenseForIB()
    {
        btnBranchInput.Visible = (CheckLIcenseForBranchInput() && IsBranchZORO && !IsExcludeChallan);
        // hdnIsValid ignores IsExcludeChallan, so the license check and IsBranchZORO alone give
        // "1", even while the branch input button stays hidden.
        hdnIsValid.Value = (CheckLIcenseForBranchInput() && IsBranchZORO ? "1" : "0");
        // Writing L for the license check, L && (!L || IsBranchZORO) reduces to L && IsBranchZORO.
        // The challan panel is therefore hidden when hdnIsUBI is "1" or when L, IsBranchZORO and
        // !IsExcludeChallan all hold, and shown otherwise. For example, L and IsBranchZORO true
        // with IsExcludeChallan false hides it; the same case with IsExcludeChallan true shows it.
        divChallanDetail.Visible = (hdnIsUBI.Value == "1" ? false : (CheckLIcenseForBranchInput() && (!CheckLIcenseForBranchInput() || IsBranchZORO) && !IsExcludeChallan ? false : true));
        // The branch input panel needs the same three conditions as the button, plus hdnEntryType
        // equal to "1".
        divBranchInput.Visible = (CheckLIcenseForBranchInput() && IsBranchZORO && !IsExcludeChallan && hdnEntryType.Value == "1" ? true : false);
        // Typing in the payment amount triggers CalculateTDS only while the button is shown.
        if (btnBranchInput.Visible)
        { txtAmountOfPayment.Attributes.Add("onkeyup", "CalculateTDS();"); }

        // EnableDisable receives 1 when hdnIsValid is "1", else 3. HideControls receives 2 only
        // when hdnIsValid and hdnEntryType are both "1", else 1.
        ScriptManager.RegisterStartupScript(Page, Page.GetType(), "EnableDisable", "EnableDisable(" + (this.hdnIsValid.Value == "1" ? "1" : "3") + ");HideControls(" + (this.hdnIsValid.Value == "1" && this.hdnEntryType.Value == "1" ? "2" : "1") + ");", true);
    }

    /// <summary>
    /// Builds an in-memory ADODB recordset that mirrors a DataTable, so Excel's CopyFromRecordset
    /// can read it: one field per column, then one record per row.
    /// </summary>
    public static ADODB.Recordset ConvertToRecordset(DataTable inTable)
    {
        ADODB.Recordset result = new ADODB.Recordset();
        // A client-side cursor, with no source or connection passed to Open below, gives a
        // recordset that needs no database.
        result.CursorLocation = ADODB.CursorLocationEnum.adUseClient;

        ADODB.Fields resultFields = result.Fields;
        System.Data.DataColumnCollection inColumns = inTable.Columns;

        foreach (DataColumn inColumn in inColumns)
        {
            // MaxLength passes through unchanged, and DataColumn reports -1 for columns without a
            // length limit. Columns allowing DBNull are marked adFldIsNullable so null values can
            // be stored.
            resultFields.Append(inColumn.ColumnName
                , TranslateType(inColumn.DataType)
                , inColumn.MaxLength
                , inColumn.AllowDBNull ? ADODB.FieldAttributeEnum.adFldIsNullable :
                                         ADODB.FieldAttributeEnum.adFldUnspecified
                , null);
        }

        result.Open(System.Reflection.Missing.Value,
                     System.Reflection.Missing.Value,
                     ADODB.CursorTypeEnum.adOpenStatic,
                     ADODB.LockTypeEnum.adLockOptimistic, 0);

        foreach (DataRow inRow in inTable.Rows)
        {
            result.AddNew(System.Reflection.Missing.Value,
                          System.Reflection.Missing.Value);

            // Values are copied by index, so field order equals the DataTable's column order.
            for (int columnIndex = 0; columnIndex < inColumns.Count; columnIndex++)
            {
                resultFields[columnIndex].Value = inRow[columnIndex];
            }
        }

        return result;
    }

    /// <summary>
    /// Fetches deduction details for the session branch, form type and quarter, filtered by IDs
    /// (read as deduction IDs when IsDeductionID is true), flattens them, and hands them to
    /// GenerateReport. Each folder under UserFiles is created if missing, unlike
    /// DeleteExistingGeneratedFiles, which returns early.
    /// </summary>
    private void ShowReport(string IDs, bool IsDeductionID)
    {
        int startYear = Convert.ToInt32(SessionHelper.Current.FinYear);
        int endYear = startYear + 1;
        string finYear = startYear.ToString() + "-" + endYear.ToString().Substring(2);

        string mappedServerPath = Server.MapPath("~");
        mappedServerPath = mappedServerPath + "\\" + "UserFiles";
        CreateFolder(mappedServerPath);
        mappedServerPath = mappedServerPath + "\\" + finYear;
        CreateFolder(mappedServerPath);

        mappedServerPath = mappedServerPath + "\\" + Convert.ToInt32(SessionHelper.Current.SelectedBranchID);
        CreateFolder(mappedServerPath);
        mappedServerPath = mappedServerPath + "\\" + "DeductionReport";
        CreateFolder(mappedServerPath);


        #region new_implementation
        var tdsRateFacade = new TDSRateFacade();
        var deductions = tdsRateFacade.GetDeductionDetailForReport(Convert.ToInt32(SessionHelper.Current.SelectedBranchID), (int)_formType, (int)_quarter, IDs, IsDeductionID);

        // Zero rates and zero tax become empty strings, and the default date gives an empty
        // DeductedDate, so the report shows blanks instead of 0 or the placeholder date.
        // PaymentDate is formatted dd/MM/yyyy in every row.
        var reportRows = deductions
                              .Select(ded => new
                              {
                                  ParentBranch = ded.ParentBranchName,
                                  Branch = ded.BranchName,
                                  SerialNo = ded.SerialNo,
                                  DeducteeName = ded.DeducteeName,
                                  DeducteePAN = ded.DeducteePAN,
                                  SectionName = ded.SectionName,
                                  SectionDescription = ded.Description,
                                  PaymentMade = ded.PaymentMade,
                                  PaymentDate = ded.PaymentDate.ToString("dd/MM/yyyy"),
                                  DeductionRate = ded.TaxDeductedRate == 0 ? string.Empty : ded.TaxDeductedRate.ToString(),
                                  TaxDeducted = ded.TaxDeducted == 0 ? string.Empty : ded.TaxDeducted.ToString(),
                                  DeductedDate = ded.DeductedDate == Common.DefaultDate ? string.Empty : ded.DeductedDate.ToString("dd/MM/yyyy"),
                                  AccountNumber = ded.AccountNo,
                                  IFSCCode = ded.IFSCCode,
                                  ExcludeST = ded.ExcludeST,
                                  ServiceTax = ded.ServiceTax,
                                  TotalAmount = ded.TotalAmount,
                                  BankName = ded.BankName,
                                  BankBranch = ded.DeducteeBranch ,
                                  DeducteeActNo = ded.STRegNo
                                  
                              }).ToList();


        // The anonymous element type has no name to pass, so it is read from the list's generic
        // argument through reflection.
        DataSet reportSet = ListConvertor.ConvertToDataSet(reportRows.GetType().GetGenericArguments()[0], reportRows);
        DataSet deductionSet = new DataSet();
        // The first table is copied before renaming it "Deduction", because a DataTable cannot
        // belong to two DataSets at once.
        DataTable table = reportSet.Tables[0].Copy();
        table.TableName = "Deduction";
        deductionSet.Tables.Add(table);

        GenerateReport(deductionSet, mappedServerPath, IDs);
        #endregion
    }

    private void CreateFolder(string serverFolder)
    {
        if (System.IO.Directory.Exists(serverFolder) == false)
        {
            System.IO.Directory.CreateDirectory(serverFolder);
        }
    }

    /// <summary>
    /// Writes the report DataSet as XML into path and registers a script that opens the report
    /// viewer for it. The file name and the encrypted ID both drop everything from the last comma
    /// on. For example, "12,15," gives 12,15.xml and "12,15" gives 12.xml, while an ID without
    /// commas is used whole.
    /// </summary>
    private void GenerateReport(DataSet deductionSet,
  string path, string reportPaymentID)
    {
        // DataSetName and the table name set in ShowReport become the XML root and row element
        // names.
        deductionSet.DataSetName = "DocumentElement";
        string strOutPath = "";
        if (reportPaymentID.LastIndexOf(',') == -1)
        {
            strOutPath = path + "\\" + reportPaymentID;
        }
        else
        {

            strOutPath = path + "\\" + reportPaymentID.Substring(0, reportPaymentID.LastIndexOf(','));
        }
        deductionSet.WriteXml(strOutPath + ".xml");

        // The viewer script is registered only when the current handler is a BasePage; the XML
        // file is written either way.
        BasePage currentPage = System.Web.HttpContext.Current.Handler as BasePage;
        if (currentPage != null)
        {
            SecureRandom srandom = new SecureRandom();
            // A single random key encrypts both the report name and the ID in the viewer URL.
            string randomString = srandom.GetRandomKey();

            string qstring = "ID=" + BasePage.Encrypt_Query_String_Others(reportPaymentID.LastIndexOf(',') == -1 ? reportPaymentID : reportPaymentID.Substring(0, reportPaymentID.LastIndexOf(',')), randomString, false);
            ScriptManager.RegisterStartupScript(currentPage, currentPage.GetType(), "OpenReport", "window.open('../ReportViewer/ReportViewer.aspx?rpt=" + BasePage.Encrypt_Query_String_Others("DeductionReport", randomString, false) + "&" + qstring + "','Reports');", true);
        }
    }


    /// <summary>
    /// Compares the typed part-payment amounts against the amounts returned for the current
    /// deduction and part payment. It stops at the first amount above its limit, checking income
    /// tax, surcharge, then education cess; it then alerts with the limit and focuses that box.
    /// Equal values pass.
    /// </summary>
    private bool ValidatePPAmounts()
    {
        PartPaymentAmount ppAmount = new Jalsano.TDS.BusinessLayer.Facade.DeductionFacade().GetPartPaymentAmount(Convert.ToInt32(SessionHelper.Current.SelectedBranchID), (int)_formType, (int)_quarter, Common.ConvertToInt(hdnDeductionID.Value), Common.ConvertToInt(hdnPartPaymentID.Value));
        if (Common.ConvertToDouble(txtPPIncomeTax.Text) > ppAmount.IncomeTax)
        {
            ShowAlertMessage("Income Tax cannot be greater than " + ppAmount.IncomeTax);
            txtPPIncomeTax.Focus();
            return false;
        }
        if (Common.ConvertToDouble(txtPPSurcharge.Text) > ppAmount.Surcharge)
        {
            ShowAlertMessage("Surcharge cannot be greater than " + ppAmount.Surcharge);
            txtPPSurcharge.Focus();
            return false;
        }
        if (Common.ConvertToDouble(txtPPEduCess.Text) > ppAmount.EducationCess)
        {
            ShowAlertMessage("Education Cess cannot be greater than " + ppAmount.EducationCess);
            txtPPEduCess.Focus();
            return false;
        }
        return true;
    }

    /// <summary>
    /// Replaces the session's autocomplete parameters with three entries: the form type code, the
    /// quarter and the section.
    /// </summary>
    private void PrepareAutoCompleteParameterList()
    {
        SessionHelper.Current.AutoCompleteParameterList.Clear();
        // Form26 maps to "1", Form27 to "2", Form27E to "3", and any other form type to "4".
        SessionHelper.Current.AutoCompleteParameterList.Add(new AutoCompleteParameter() { DisplayName = AutoCompleteParameterEnum.TDSTDSTypeID, Value = _formType == FormType.Form26 ? "1" : (_formType == FormType.Form27 ? "2" : (_formType == FormType.Form27E ? "3" : "4")) });
        // The part-payment quarter list is read when hdnIsPartPaymentActive is "1", otherwise the
        // main list; "-1" stands for no selection.
        SessionHelper.Current.AutoCompleteParameterList.Add(new AutoCompleteParameter() { DisplayName = AutoCompleteParameterEnum.TDSQuarterID, Value = this.hdnIsPartPaymentActive.Value == "1" ? (ddlPPQuarter.SelectedItem == null ? "-1" : ddlPPQuarter.SelectedItem.Value) : (ddlQuarter.SelectedItem == null ? "-1" : ddlQuarter.SelectedItem.Value) });
        // When the section list is disabled, the section comes from hdnSectionID instead.
        SessionHelper.Current.AutoCompleteParameterList.Add(new AutoCompleteParameter() { DisplayName = AutoCompleteParameterEnum.TDSSectionID, Value = this.ddlSection.Enabled ? (ddlSection.SelectedItem == null ? "-1" : ddlSection.SelectedItem.Value) : hdnSectionID.Value });
    }

    /// <summary>
    /// Binds the Quarter enum, as Name/Value rows, to both quarter dropdowns from one table.
    /// </summary>
    private void LoadQuarters()
    {
        using (var table = EnumConvertor.ToDataTable(typeof(Quarter), typeof(HumanReadableAttribute)))
        {
            ddlQuarter.DataSource = table;
            ddlQuarter.DataTextField = "Name";
            ddlQuarter.DataValueField = "Value";
            ddlQuarter.DataBind();
            // The "Select" item is inserted after DataBind, which replaces the list items, so it
            // stays at the top.
            ddlQuarter.Items.Insert(0, new ListItem("Select", "-1"));
            ddlPPQuarter.DataSource = table;
            ddlPPQuarter.DataTextField = "Name";
            ddlPPQuarter.DataValueField = "Value";
            ddlPPQuarter.DataBind();
            ddlPPQuarter.Items.Insert(0, new ListItem("Select", "-1"));
        }
    }

    /// <summary>
    /// Loads one page of deductions into rptrDeduction. When hdnIsSearchActive is "0", every search
    /// filter takes a neutral value (empty text, -1, 0 or Common.DefaultDate). Otherwise the
    /// filters come from the search boxes.
    /// </summary>
    private void LoadDeductions(int pageIndex, int pageSize)
    {
        var sections = hdnIsSearchActive.Value == "0" ? string.Empty : txtSection.Text.Trim();
        // Only one trailing comma is removed: "A,B," becomes "A,B".
        sections = sections.EndsWith(",") ? sections.Substring(0, sections.LastIndexOf(',')) : sections;
        int deductionSerialNo = hdnIsSearchActive.Value == "0" ? -1 : (txtSearchDedSerialNo.Text.Trim() == string.Empty ? -1 : Common.ConvertToInt(txtSearchDedSerialNo.Text.Trim()));
        var deducteeName = hdnIsSearchActive.Value == "0" ? string.Empty : EscapeSingleQuotes(txtSearchName.Text.Trim());

        double amountPaidFrom = hdnIsSearchActive.Value == "0" ? 0 : Common.ConvertToDouble(txtSearchAmountFrom.Text);
        double amountPaidTo = hdnIsSearchActive.Value == "0" ? 0 : Common.ConvertToDouble(txtSearchAmountTo.Text);
        DateTime datePaidFrom = hdnIsSearchActive.Value == "0" ? Common.DefaultDate : Common.ConvertToDateTime(txtSearchPaidDateFrom.Text);
        DateTime datePaidTo = hdnIsSearchActive.Value == "0" ? Common.DefaultDate : Common.ConvertToDateTime(txtSearchPaidDateTo.Text);
        double taxDeductedFrom = hdnIsSearchActive.Value == "0" ? 0 : Common.ConvertToDouble(txtSrchTaxDeductedFrom.Text);
        double taxDeductedTo = hdnIsSearchActive.Value == "0" ? 0 : Common.ConvertToDouble(txtSrchTaxDeductedTo.Text);
        DateTime taxDeductedDateFrom = hdnIsSearchActive.Value == "0" ? Common.DefaultDate : Common.ConvertToDateTime(txtSrchTaxDateFrom.Text);
        DateTime taxDeductedDateTo = hdnIsSearchActive.Value == "0" ? Common.DefaultDate : Common.ConvertToDateTime(txtSrchTaxDateTo.Text);
        int ndReason = hdnIsSearchActive.Value == "0" ? -1 : Common.ConvertToInt(ddlSearchNonDedReason.SelectedItem.Value);
        // The sort direction is empty when isVB is set, otherwise "DESC".
        string direction = this.isVB ? "" : "DESC";
        // With the ViewLowerHierarchy feature licensed, lower branches are shown only to super
        // admins or branch admins; without it they are always shown.
        bool showLowerBranches = Jalsano.ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.ViewLowerHierarchy]
                                                ? (SessionHelper.Current.AuthenticationService.AuthenticatedUser.IsSuperAdmin || SessionHelper.Current.AuthenticationService.AuthenticatedUser.IsBranchAdmin)
                                                : true;

        // ddlSearchPAN and the reference, branch code, account and PAN reference boxes are passed
        // even when search is inactive.
        var deductions = new DeductionFacade().GetDeductionDetails(pageIndex, pageSize, Convert.ToInt32(SessionHelper.Current.SelectedBranchID), (int)_formType, (int)_quarter, showLowerBranches, deductionSerialNo, deducteeName, Convert.ToInt32(ddlSearchPAN.SelectedItem.Value), sections, amountPaidFrom, amountPaidTo, datePaidFrom, datePaidTo, taxDeductedFrom, taxDeductedTo, taxDeductedDateFrom, taxDeductedDateTo, false, ndReason, txtSearchReferenceNo.Text.Trim(), -1, direction, ABConcept, hoBranchID, isZoClick, txtSearchRTBranchCode.Text.Trim(), txtSearchAccNo.Text, txtSearchUniqueRefNo.Text, txtPANRefNo.Text);

        if (deductions.Count > 0)
        { totalRowCount = Convert.ToInt32(deductions[0].RecordCount); actualBranchIdInDeduction = Convert.ToInt32(deductions[0].BranchId); }
        else
        { totalRowCount = 0; actualBranchIdInDeduction = 0; }


        // ChallanPaidDate, TaxDeductionDate and CertificateDate show empty text for the default
        // date. An EntryType of 0 gives an empty Source; other values show their EntryType name.
        var result = deductions.Select(dedDet => new
        {
            SLNo = dedDet.DeductionSerialNo,
            DedID = dedDet.DeductionID,
            DedPartID = dedDet.PartPaymentID,
            DeducteeName = dedDet.DeducteeName,
            DeducteePAN = dedDet.DeducteePAN,
            SectionID = dedDet.SectionID,
            SectionName = dedDet.SectionName,
            ChallanNo = dedDet.BankChallanNo,
            ChallanPaidDate = Common.ConvertToDateTime(dedDet.ChallanPaidDate) == Common.DefaultDate ? string.Empty : Common.ConvertToDateTime(dedDet.ChallanPaidDate).ToString("dd/MM/yyyy"),
            BSR = dedDet.BSRCode,
            PaymentAmount = dedDet.OriginalPaymentMade,
            PaymentDate = dedDet.PaymentDate.ToString("dd/MM/yyyy"),
            IncomeTaxRate = dedDet.IncomeTaxRate,
            IncomeTax = dedDet.OriginalIncomeTax,
            SurChargeRate = dedDet.SurchargeRate,
            SurCharge = dedDet.OriginalSurcharge,
            EducationCessRate = dedDet.EducationCessRate,
            EducationCess = dedDet.OriginalEducationCess,
            TaxDeductionRate = dedDet.TaxDeductedRate,
            TaxDeducted = dedDet.TaxDeducted,
            TaxDeductionDate = dedDet.DeductedDate == Common.DefaultDate ? "" : dedDet.DeductedDate.ToString("dd/MM/yyyy"),
            BookEntry = dedDet.BookEntry ? "Yes" : "No",
            NonDeductedReason = GetNonDeductionReason(dedDet.NonDeductionReason, dedDet.SectionID),
            GrossedUp = dedDet.GrossingUp ? "Yes" : "No",
            Source = dedDet.EntryType == 0 ? "" : ((EntryType)dedDet.EntryType).ToString(),
            PurchaseValue = dedDet.ValueOfPurchase,
            CertificateDate = dedDet.CertDate == Common.DefaultDate ? "" : dedDet.CertDate.ToString("dd/MM/yyyy")
        }).ToList();

        if (Jalsano.ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.ZORoAllTransaction])
        {
            result.OrderBy(item => item.SLNo);
        }
        else
        {
            result.OrderByDescending(item => item.SLNo);
        }
        rptrDeduction.DataSource = result;
        rptrDeduction.DataBind();
        // The total sums TaxDeducted over this page's rows only, prefixed "Rs. ", or reads "NIL"
        // when the page is empty.
        lblDeductionTotal.Text = "DeductionTotal : " + (result.Count() > 0 ? "Rs. " + result.Sum(item => item.TaxDeducted) : "NIL");
        // Fewer than five rows sets the panel height to 250. The panel and pagination are made
        // visible only when at least one row exists, and are not hidden here otherwise.
        if (result.Count() < 5)
            navPanel.Height = 250;
        if (result.Count() > 0)
        {
            navPanel.Visible = true;
            tblPagination.Style.Add("display", "");
        }
    }

}
