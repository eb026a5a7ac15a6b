/*
 * Drives a deduction search and entry page. The search-panel buttons set the vendor and zone click
 * flags in view state and reset the hidden paging fields to page 1 of 10 rows. They then call
 * LoadDeductions and UpdateStatus for that first page. A separate branch-input grid has its own
 * filter panel and pager, reloaded through LoadBranchInputDetails and labelled by
 * UpdateBranchInputStatus from GetBranchInputDetailsCount. A client callback looks up a challan
 * for the chosen quarter and section and returns its formatted details. Other handlers fetch a UIN
 * from the PAN at the end of the party name, post a caret-delimited message to the least busy
 * matching private queue, redirect a correction request with encrypted query values, and mark the
 * selected branch as a 27Q branch when its code is listed in a text file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalsano;
using Jalsano.TDS.BusinessLayer.Facade;
using Jalsano.TDS.BusinessObjects;
using Jalsano.Framework;
using System.Web.UI.WebControls;
using Jalsano.WebLicense;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Security.Policy;
using UiControls = System.Web.UI.WebControls;
using System.IO;
using ExcelData = Microsoft.Office.Interop.Excel;
using System.Text;
using System.Web.UI;
using System.Messaging;

public partial class Deduction_Deduction : BasePage, System.Web.UI.ICallbackEventHandler
{
    /// <summary>
    /// The static fields below are shared by every request and every user in the application
    /// domain, not held per page instance. The branch codes and ids that depend on the user are
    /// worked out on each load, and the click flags and the row count are kept in the page's view
    /// state.
    /// </summary>
    public String formType = string.Empty;
    static double ITRate = 0;
    /// <summary>
    /// IsSYNORO decides, in btnShowAllVendor_Click, whether the vendor branch replaces hoBranchID
    /// or turns on the zone flag instead.
    /// </summary>
    static bool IsSYNORO = false;
    /// <summary>
    /// Convert.ToBoolean(null) returns false, so before any handler stores a value this flag reads
    /// false.
    /// </summary>
    public bool isVendorClick { get { return Convert.ToBoolean(ViewState["isVendorClick"]); } set { ViewState["isVendorClick"] = value; } }
    /// <summary>
    /// Read the same way as isVendorClick, so an unset entry means false; the search, clear and
    /// show-all handlers each set it before loading deductions.
    /// </summary>
    private bool isZoClick { get { return Convert.ToBoolean(ViewState["isZoClick"]); } set { ViewState["isZoClick"] = value; } }

    private string HoBranchCode = "0";
    private static string OPBranchCode = "0";
    private static string SPBranchCode = "0";
    private static string CGBranchCode = "0";
    private static string[] OtherBranchCode = null;
    private static string VendorBranchCode = "0";
    private string ST27QBranchCode = "0";

    /// <summary>
    /// Unlike the static codes above, these ids start at 0 on every request; the show-all handlers
    /// compare hoBranchID against them.
    /// </summary>
    private int ST27QBranchID = 0;
    private int VendorBranchID = 0;

    /// <summary>
    /// Defaults until the page sets them; btnOpenSearch_Click switches its labels on _formType, and
    /// lnkGetUIN_Click compares the integer value of _quarter.
    /// </summary>
    FormType _formType = FormType.Form24;
    Quarter _quarter = Quarter.Quarter1;

    /// <summary>
    /// Total Row Count
    /// </summary>
    int totalRowCount { get { return Convert.ToInt32(ViewState["totalRowCount"]); } set { ViewState["totalRowCount"] = value; } }

    /// <summary>
    /// branch index from collection branch
    /// </summary>
    static int actualBranchIdInDeduction = 0;

    /// <summary>
    /// SetST27QBranchCode looks up the session's selected branch in this list, so the list must be
    /// filled before that call or no code is found.
    /// </summary>
    List<CompanyBranch> branch = new List<CompanyBranch>();

    private enum Transaction
    {
        DepositCredit = 1,
        DepositDebit = 51,
        BGLCredit = 4,
        BGLDebit = 54,
    }

    //* Paging Start *//
    private void UpdateBranchInputStatus(int currentPageIndex, int totalRowCount, int gridPageSize)
    {
        // First row shown on the page: page 3 with 10 rows per page starts at row 21.
        int startRowNumber = ((currentPageIndex - 1) * gridPageSize) + 1;
        // Last row is clamped to the total: page 3 of size 10 with 25 rows gives 30, cut to 25.
        int endRowNumber = (startRowNumber + gridPageSize - 1) > totalRowCount ? totalRowCount : (startRowNumber + gridPageSize - 1);
        // Whole pages plus one for any remainder: 25 rows at 10 per page gives (25 - 5) / 10 = 2,
        // plus 1, so 3 pages. gridPageSize must be nonzero or the modulo throws.
        int noOfPages = ((totalRowCount - (totalRowCount % gridPageSize)) / gridPageSize) + ((totalRowCount % gridPageSize) > 0 ? 1 : 0);

        // With no rows, every pager control is disabled and the method returns early, skipping the
        // button logic below.
        if (totalRowCount > 0)
        {
            ddlBranchInputGoTo.Enabled = true;
            // SelectedValue must match an item already in the page-size list, or the list control
            // throws.
            ddlBranchInputGoTo.SelectedValue = gridPageSize.ToString();
            txtBranchInputGoTo.Enabled = true;
            lblBranchInputStatus.Text = string.Format("Showing {0}-{1} of {2} [Page {3} of {4}]", startRowNumber, endRowNumber, totalRowCount, currentPageIndex, noOfPages);
        }
        else
        {
            lblBranchInputStatus.Text = "Showing 0-0 of 0 [Page 0 of 0]";
            btnBranchInputFirst.Enabled = false;
            btnBranchInputPrevious.Enabled = false;
            btnBranchInputNext.Enabled = false;
            btnBranchInputLast.Enabled = false;
            ddlBranchInputGoTo.Enabled = false;
            txtBranchInputGoTo.Enabled = false;
            txtBranchInputGoTo.Text = "0";
            return;
        }

        // On the first page, First and Previous are off; Next and Last are also off when it is the
        // only page, for example 7 rows at 10 per page.
        if (currentPageIndex == 1)
        {
            btnBranchInputFirst.Enabled = false;
            btnBranchInputPrevious.Enabled = false;

            if (currentPageIndex == noOfPages)
            {
                btnBranchInputNext.Enabled = false;
                btnBranchInputLast.Enabled = false;
            }
            else
            {
                btnBranchInputNext.Enabled = true;
                btnBranchInputLast.Enabled = true;
            }
        }
        else
        {
            btnBranchInputFirst.Enabled = true;
            btnBranchInputPrevious.Enabled = true;
            if (currentPageIndex == noOfPages)
            {
                btnBranchInputNext.Enabled = false;
                btnBranchInputLast.Enabled = false;
            }
            else
            {
                btnBranchInputNext.Enabled = true;
                btnBranchInputLast.Enabled = true;
            }
        }
        ddlBranchInputGoTo.Text = gridPageSize.ToString();
        txtBranchInputGoTo.Text = currentPageIndex.ToString();
    }
    //* Paging End *//

    protected void btnOpenSearch_Click(object sender, EventArgs e)
    {
        rwNote.Visible = false;
        AdditionalAcInfo.Visible = false;
        SubAdditionalAcInfo.Visible = false;
        rowAccNo.Visible = false;
        // Form27E uses collection wording for the three search labels; every other form uses
        // deduction wording.
        lblSearchPaidDate.Text = _formType == FormType.Form27E ? "Received/Debited Date" : "Paid/Credited Date";
        lblSearchDeducted.Text = _formType == FormType.Form27E ? "Tax Collected" : "Tax Deducted Amount";
        lblSearchDeductedDate.Text = _formType == FormType.Form27E ? "Tax Collected Date" : "Tax Deducted Date";
        CheckLicenseForIB();

        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "CalculateValues", "CalculateValues();", true);
        // The panel is shown by clearing its inline display style, not by the server Visible flag,
        // so it stays rendered and the client script can reach it.
        pnlSearch.Style.Add("display", "");
        btnOpenSearch.Style.Add("display", "none");
        LoadSection();

        // The account-number filter row appears only when the license for the session's financial
        // year grants the AccountNo access control.
        rowSearchAccNo.Visible = (ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.AccountNo]);
    }

    protected void btnSearch_Click(object sender, EventArgs e)
    {
        rwNote.Visible = false;
        AdditionalAcInfo.Visible = false;
        SubAdditionalAcInfo.Visible = false;
        rowAccNo.Visible = false;
        isVendorClick = false;
        // A plain search sets the zone flag and clears the vendor flag; btnSearchBranch_Click
        // differs by leaving both false.
        isZoClick = true;
        hdnIsSearchActive.Value = "1";
        CheckLicenseForIB();
        hdnSearch.Value = "1";
        selectedPageSize.Value = "10";
        selectedPageIndex.Value = "1";
        // The PAN reference text is kept only when the PAN filter's value is "1"; any other choice
        // empties it so a stale value is not searched.
        if (ddlSearchPAN.SelectedValue != "1")
        {
            txtPANRefNo.Text = string.Empty;
        }
        // Paging restarts at page 1 with 10 rows, matching the hidden fields set just above.
        LoadDeductions(1, 10);
        // totalRowCount is the value filled in by LoadDeductions, so this call must follow it.
        UpdateStatus(1, totalRowCount, 10);
        txtSearchName.Focus();
        // Marks the current filters as applied, so the client sees no pending change.
        hdnIsSearchParameterChanged.Value = "0";
        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "SetSection", "SetSection();", true);
    }

    protected void btnSearchBranch_Click(object sender, EventArgs e)
    {
        AdditionalAcInfo.Visible = false;
        SubAdditionalAcInfo.Visible = false;
        rwNote.Visible = false;
        rowAccNo.Visible = false;
        isVendorClick = false;
        // Same flow as btnSearch_Click, except the zone flag is false and the PAN reference text
        // is not cleared.
        isZoClick = false;
        hdnIsSearchActive.Value = "1";
        CheckLicenseForIB();
        
        hdnSearch.Value = "1";
        selectedPageSize.Value = "10";
        selectedPageIndex.Value = "1";
        LoadDeductions(1, 10);
        UpdateStatus(1, totalRowCount, 10);
        txtSearchName.Focus();
        hdnIsSearchParameterChanged.Value = "0";
        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "SetSection", "SetSection();", true);
    }

    protected void btnClear_Click(object sender, EventArgs e)
    {
        isVendorClick = false;
        // Clearing resets every filter and reloads the unfiltered list with the zone flag on; the
        // search is then marked inactive.
        isZoClick = true;
        CheckLicenseForIB();
        selectedPageSize.Value = "10";
        selectedPageIndex.Value = "1";
        ClearSearch();
        LoadDeductions(1, 10);
        UpdateStatus(1, totalRowCount, 10);
        txtSearchName.Focus();
        hdnIsSearchActive.Value = "0";
        hdnIsSearchParameterChanged.Value = "0";
        LoadSection();
        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "SetSection", "SetSection();", true);
    }

    protected void btnShowAllBranch_Click(object sender, EventArgs e)
    {
        rwNote.Visible = false;
        AdditionalAcInfo.Visible = false;
        SubAdditionalAcInfo.Visible = false;
        rowAccNo.Visible = false;
        isVendorClick = false;
        // Like btnClear_Click, but with the zone flag off, so the unfiltered list loads for all
        // branches.
        isZoClick = false;
        CheckLicenseForIB();
        selectedPageSize.Value = "10";
        selectedPageIndex.Value = "1";
        ClearSearch();
        LoadDeductions(1, 10);
        UpdateStatus(1, totalRowCount, 10);
        txtSearchName.Focus();
        hdnIsSearchActive.Value = "0";
        hdnIsSearchParameterChanged.Value = "0";
        LoadSection();
        // After the load, a Form27 page pointed at the 27Q branch is reset to no branch (0), and
        // its RT branch code box is emptied.
        if (_formType == FormType.Form27 && hoBranchID == ST27QBranchID)
        {
            hoBranchID = 0;
            txtSearchRTBranchCode.Text = "";
        }
        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "SetSection", "SetSection();", true);
    }
    protected void btnShowAllVendor_Click(object sender, EventArgs e)
    {
        rwNote.Visible = false;
        AdditionalAcInfo.Visible = false;
        SubAdditionalAcInfo.Visible = false;
        rowAccNo.Visible = false;
        isVendorClick = true;
        isZoClick = false;

        // With IsSYNORO set, a vendor branch other than the session's branch becomes hoBranchID
        // for this load; when it is the session's own branch, the zone flag is turned on instead.
        if (IsSYNORO && VendorBranchID != SessionHelper.Current.SelectedBranchID)
            hoBranchID = VendorBranchID;
        else if (IsSYNORO && VendorBranchID == SessionHelper.Current.SelectedBranchID)
            isZoClick = true;

        CheckLicenseForIB();
        selectedPageSize.Value = "10";
        selectedPageIndex.Value = "1";
        ClearSearch();
        LoadDeductions(1, 10);
        UpdateStatus(1, totalRowCount, 10);
        // Restores hoBranchID to 0 after the load whenever it equals the vendor branch id, whether
        // it was set just above or already held that value.
        if (hoBranchID == VendorBranchID)
            hoBranchID = 0;
        txtSearchName.Focus();
        hdnIsSearchActive.Value = "0";
        hdnIsSearchParameterChanged.Value = "0";
        LoadSection();
        // The zone flag set for the same-branch case stays on through LoadDeductions and
        // LoadSection, and is turned off afterwards, so the stored view-state value ends false.
        if(IsSYNORO && VendorBranchID == SessionHelper.Current.SelectedBranchID)
            isZoClick = false;
        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "SetSection", "SetSection();", true);
    }


    protected void btnClose_Click(object sender, EventArgs e)
    {
        CheckLicenseForIB();
        btnOpenSearch.Style.Add("display", "");
        pnlSearch.Style.Add("display", "none");
        // Closing clears the filters but does not reload the grid; the client script recalculates
        // values instead.
        ClearSearch();
        selectedPageSize.Value = "10";
        selectedPageIndex.Value = "1";
        hdnIsSearchActive.Value = "0";
        hdnIsSearchParameterChanged.Value = "0";
        LoadSection();
        ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "SetSection", "SetSection();CalculateValues();", true);
    }

    void ClearSearch()
    {
        txtSearchAccNo.Text = string.Empty;
        txtSearchUniqueRefNo.Text = string.Empty;
        txtSearchDedSerialNo.Text = string.Empty;
        txtSearchName.Text = string.Empty;
        txtSearchPaidDateFrom.Text = string.Empty;
        txtSearchPaidDateTo.Text = string.Empty;
        txtSearchAmountFrom.Text = string.Empty;
        txtSearchAmountTo.Text = string.Empty;
        txtSrchTaxDeductedFrom.Text = string.Empty;
        txtSrchTaxDeductedTo.Text = string.Empty;
        txtSrchTaxDateFrom.Text = string.Empty;
        txtSrchTaxDateTo.Text = string.Empty;
        txtSection.Text = string.Empty;
        txtSearchReferenceNo.Text = string.Empty;
        txtSearchRTBranchCode.Text = string.Empty;
        ddlSearchNonDedReason.SelectedIndex = 0;
        hdnSectionIDs.Value = string.Empty;
        txtPANRefNo.Text = string.Empty;
        // The section selection is cleared only for forms other than Form24; Form24 keeps its
        // current section.
        if (_formType != FormType.Form24)
        {
            ddlSearchSection.SelectedIndex = -1;
        }
        
        ddlSearchPAN.SelectedIndex = 0;

        // Unticks every section checkbox, so no section filter stays on after a clear.
        foreach (ListItem item in chkSections.Items)
        {
            item.Selected = false;
        }
    }

    /// <summary>
    /// Empties only the payment-detail filter boxes; callers reset the branch-input paging and
    /// reload the grid themselves.
    /// </summary>
    void ClearPaymentDetailsSearch()
    {
        txtSearchBranchCode.Text = "";
        txtSearchBranchName.Text = "";
        txtSearchVendorName.Text = "";
        txtSearchVendorPAN.Text = "";
        txtSearchBGLCode.Text = "";
        txtAmountEnteredFrom.Text = "";
        txtAmountEnteredTo.Text = "";
        txtCreationDate.Text = "";
    }

    protected void btnSearchBranchInput_Click(object sender, EventArgs e)
    {
        rwNote.Visible = false;
        AdditionalAcInfo.Visible = false;
        SubAdditionalAcInfo.Visible = false;
        rowAccNo.Visible = false;
        pnlBranchInputSearch.Style.Add("display", "");
        btnSearchBranchInput.Style.Add("display", "none");
        // Opening the panel shows the filter boxes but keeps filtering off ("0") until
        // btnSearchPaymentDetails_Click sets it to "1".
        hdnIsPaymentSearchActive.Value = "0";
    }

    protected void btnSearchPaymentDetails_Click(object sender, EventArgs e)
    {
        rwNote.Visible = false;
        AdditionalAcInfo.Visible = false;
        SubAdditionalAcInfo.Visible = false;
        rowAccNo.Visible = false;
        btnSearchBranchInput.Style.Add("display", "none");
        // Turns payment filtering on before the reload, so LoadBranchInputDetails and the count
        // see the new state.
        hdnIsPaymentSearchActive.Value = "1";

        hdnBranchInputPageIndex.Value = "1";
        hdnBranchInputPageSize.Value = "10";

        // Page index and size are read back from the hidden fields just set, so the load and the
        // status label use the same values.
        LoadBranchInputDetails(Convert.ToInt32(hdnBranchInputPageIndex.Value), Convert.ToInt32(hdnBranchInputPageSize.Value));
        UpdateBranchInputStatus(Convert.ToInt32(hdnBranchInputPageIndex.Value), GetBranchInputDetailsCount(), Convert.ToInt32(hdnBranchInputPageSize.Value));
    }

    protected void btnSearchBranchInputClose_Click(object sender, EventArgs e)
    {
        rwNote.Visible = false;
        AdditionalAcInfo.Visible = false;
        SubAdditionalAcInfo.Visible = false;
        rowAccNo.Visible = false;
        btnSearchBranchInput.Style.Add("display", "");
        // Filters are cleared and turned off before the reload, so the grid returns to the
        // unfiltered first page; the panel is hidden only after that.
        ClearPaymentDetailsSearch();
        hdnIsPaymentSearchActive.Value = "0";

        hdnBranchInputPageIndex.Value = "1";
        hdnBranchInputPageSize.Value = "10";

        LoadBranchInputDetails(Convert.ToInt32(hdnBranchInputPageIndex.Value), Convert.ToInt32(hdnBranchInputPageSize.Value));
        UpdateBranchInputStatus(Convert.ToInt32(hdnBranchInputPageIndex.Value), GetBranchInputDetailsCount(), Convert.ToInt32(hdnBranchInputPageSize.Value));

        pnlBranchInputSearch.Style.Add("display", "none");
    }

    protected void btnSearchBranchInputClear_Click(object sender, EventArgs e)
    {
        rwNote.Visible = false;
        AdditionalAcInfo.Visible = false;
        SubAdditionalAcInfo.Visible = false;
        rowAccNo.Visible = false;
        // Same reset as the close handler, but the filter panel stays open.
        ClearPaymentDetailsSearch();
        hdnIsPaymentSearchActive.Value = "0";

        hdnBranchInputPageIndex.Value = "1";
        hdnBranchInputPageSize.Value = "10";

        LoadBranchInputDetails(Convert.ToInt32(hdnBranchInputPageIndex.Value), Convert.ToInt32(hdnBranchInputPageSize.Value));
        UpdateBranchInputStatus(Convert.ToInt32(hdnBranchInputPageIndex.Value), GetBranchInputDetailsCount(), Convert.ToInt32(hdnBranchInputPageSize.Value));
    }

    #region ICallbackEventHandler Members

    /// <summary>
    /// ASP.NET calls RaiseCallbackEvent and then this method in the same callback, so the value
    /// returned here is the one that method stored.
    /// </summary>
    public string GetCallbackResult()
    {
        return returnValue;
    }

    public void RaiseCallbackEvent(string eventArgument)
    {
        // The part-payment quarter list is used when part payment is active ("1"); otherwise the
        // main quarter list is used.
        int quarter = hdnIsPartPaymentActive.Value == "1" ? Common.ConvertToInt(this.ddlPPQuarter.SelectedItem.Value) : Common.ConvertToInt(this.ddlQuarter.SelectedItem.Value);
        // The callback argument, converted to an integer, is the last lookup value, passed after
        // the selected branch, form type, quarter and section.
        Challan entityChallan = new ChallanFacade().GetChallanDetail(Convert.ToInt32(SessionHelper.Current.SelectedBranchID), (int)_formType, quarter, Common.ConvertToInt(this.ddlSection.SelectedItem.Value),Common.ConvertToInt(eventArgument));
        // When no challan is found, returnValue is not assigned, so the callback returns whatever
        // that field already holds.
        if (entityChallan != null)
        {
            returnValue = entityChallan.FormattedDetails;
        }
    }

    #endregion

    protected void btnBackTo_Click(object sender, EventArgs e)
    {
        CheckLicenseForIB();
        // Entry and branch-input controls are cleared before switching back to the first view and
        // redisplaying it.
        ClearAllControls();
        ClearBranchInputControls();
        mvDeduction.ActiveViewIndex = 0;
        Display();
    }

    protected void ddlNonDeductionReason_DataBound(object sender, EventArgs e)
    {
        DropDownList dropDownList = sender as DropDownList;
        if (dropDownList != null)
        {
            foreach (ListItem item in dropDownList.Items)
            {
                // Each option's text is copied into its title attribute, so the browser shows the
                // full reason as a tooltip when the list is too narrow.
                item.Attributes["title"] = item.Text;
            }
        }
    }

    protected void lnkGetUIN_Click(object sender, EventArgs e)
    {
        // The PAN is taken as the last 10 characters of the trimmed name, and only when the name
        // is longer than 10 characters; a 25-character name yields characters 15 to 24, and
        // anything shorter yields an empty PAN.
        hdnPAN.Value = txtName.Text.Trim().Length > 10 ? txtName.Text.Trim().Substring(txtName.Text.Trim().Length - 10, 10) : "";
        // These three placeholder values stand in for a real PAN, so the lookup stops with an
        // alert.
        if (hdnPAN.Value == "PANNOTAVBL" || hdnPAN.Value == "PANINVALID" || hdnPAN.Value == "PANAPPLIED")
        {
            ShowAlertMessage("Master Should contain valid PAN for this option");
            return;
        }

        if (hdnPAN.Value != "")
        {
            // The third argument is 3 for financial year 2015 when the quarter's integer value is
            // above 2, 1 for any year after 2015, and 0 otherwise; for example, 2016 gives 1 and
            // 2014 gives 0.
            txtCertNo.Text = new DeductionFacade().GetUIN(SessionHelper.Current.SelectedBranchID, hdnPAN.Value, Common.ConvertToInt(SessionHelper.Current.FinYear) == 2015 && (int)_quarter > 2 ? 3 : Common.ConvertToInt(SessionHelper.Current.FinYear) > 2015 ? 1 : 0);
        }
    }

    protected void ddlDedNonRes_SelectedIndexChanged(object sender, EventArgs e)
    {
        // The second option enables the establishment list; any other choice resets it to its
        // first item and disables it, so a stale answer is not kept.
        if (ddlDedNonRes.SelectedIndex == 1)
        {
            ddlDedPerEstaIndia.Enabled = true;
        }
        else
        {
            ddlDedPerEstaIndia.SelectedIndex = 0;
            ddlDedPerEstaIndia.Enabled = false;
        }        
    }

    /// <summary>
    /// Trims and doubles each apostrophe, so " O'Neil " becomes "O''Neil"; a null name throws on
    /// Trim.
    /// </summary>
    private string EscapeSingleQuotes(string name)
    {
        string modifiedName = name.Trim();

        if (name.Trim().IndexOf("'") > -1)
        {
            modifiedName = name.Trim().Replace("'", "''");
        }

        return modifiedName;
    }

    private void SendMessageToQueue(int branchID, int formType, int quarter,int partPaymentID, int saveRecordsToAuditTrail, int viewStateSerialno,  int userID,string recordDetails)
     {
         MessageQueue mesageQueue = null;
        Message myMessage = null;
        string connString = System.Configuration.ConfigurationManager.ConnectionStrings["System.Data.SqlClient"].ConnectionString;
        SqlConnectionStringBuilder sqlConnectionStringBuilder = new SqlConnectionStringBuilder(connString);
        // When the setting is "1", the password is Base64-decoded as ASCII, and the connection
        // string is rebuilt with only data source, pool size, user, password, MARS and catalog,
        // dropping any other keywords.
        if (System.Configuration.ConfigurationManager.AppSettings["ConnectionStringEncrypted"] != null)
        {
            string appSetting = System.Configuration.ConfigurationManager.AppSettings["ConnectionStringEncrypted"];
            if (appSetting == "1")
            {
                byte[] encodedDataAsBytes = System.Convert.FromBase64String(sqlConnectionStringBuilder.Password);
                sqlConnectionStringBuilder.Password = System.Text.Encoding.ASCII.GetString(encodedDataAsBytes);
                connString = "Data Source=" + sqlConnectionStringBuilder.DataSource + ";Max Pool Size=" + sqlConnectionStringBuilder.MaxPoolSize + ";User Id=" + sqlConnectionStringBuilder.UserID + ";Pwd=" + sqlConnectionStringBuilder.Password + ";MultipleActiveResultSets=TRUE;initial catalog=" + sqlConnectionStringBuilder.InitialCatalog;
            }
        }
        // Fields are joined with '^' in a fixed order. The financial year is appended straight
        // onto the connection string with no separator, so in the rebuilt string it joins the
        // catalog name.
        string message = branchID.ToString() + "^" + formType.ToString() + "^" + quarter.ToString() + "^" + partPaymentID.ToString() + "^" + connString + SessionHelper.Current.FinYear + "^" + saveRecordsToAuditTrail.ToString() + "^" + viewStateSerialno.ToString() + "^" + userID.ToString() + "^" + recordDetails;
        string queuepath = System.Configuration.ConfigurationManager.AppSettings["MSMQDedDelete"];

        myMessage = new Message(message);
        Dictionary<string, int> queueMessageCounts = new Dictionary<string, int>();
        try
        {
            #region New
            // Lists the private queues on the local machine and keeps those whose path contains
            // the setting, minus its first character, in any case; an empty setting matches none.
            var queues = MessageQueue.GetPrivateQueuesByMachine(".");
            var q = (from queue in queues.Where(queue => !string.IsNullOrEmpty(queuepath) && queue.Path.ToLower().Contains(queuepath.ToLower().Substring(1)))select new { queue.Path });
            // With no match, an alert is shown and nothing is sent.
            if (q.Count() == 0)
            {
                ShowAlertMessage("No Queues found.");
                return;
            }
            // Counts the pending messages in each matching queue by reading them all; a repeated
            // path makes Dictionary.Add throw, and that exception is caught below.
            foreach (var i in q)
            {
                mesageQueue = new MessageQueue(".\\" + i.Path.Substring(i.Path.IndexOf("\\") + 1));
                queueMessageCounts.Add(".\\" + i.Path.Substring(i.Path.IndexOf("\\") + 1), mesageQueue.GetAllMessages().Length);
            }
            // Keeps every queue tied at the lowest count, and the first of those gets the message;
            // counts of 5, 2 and 2 pick the first queue holding 2.
            var leastBusyQueues = queueMessageCounts.Where(item => item.Value == queueMessageCounts.Min(item1 => item1.Value));

            queuepath = leastBusyQueues.Select(item1 => item1.Key).First();
            mesageQueue = new MessageQueue(queuepath);
            mesageQueue.Send(myMessage);
            #endregion
        }
        catch (Exception e)
        {
            ShowAlertMessage(e.Message);
        }
    }

    protected void btnCorrRequest_Click(object sender, EventArgs e)
    {
        string queryString = string.Empty;
        // One random key is made for each request, and every query value below is encrypted with
        // it.
        SecureRandom rand = new SecureRandom();

        string key = rand.GetRandomKey();

        // "-1" means no correction type is chosen, so the redirect is refused.
        if (ddlGrievanceAddress.SelectedValue == "-1")
        {
            ShowAlertMessage("Select Correction Type.");
            return;
        }

        // The first encrypted value, "1", has no name of its own and becomes the value of the Gar
        // parameter in the redirect.
        queryString = Encrypt_Query_String_Others("1", key, false);
        queryString = queryString + "&formID=" + Encrypt_Query_String_Others(_formType.ToString(), key, false);
        queryString = queryString + "&grievanceAddressal=" + Encrypt_Query_String_Others(ddlGrievanceAddress.SelectedValue, key, false);
        queryString = queryString + "&custID=" + Encrypt_Query_String_Others(hdnCustReferenceNo.Value, key, false);
        queryString = queryString + "&custName=" + Encrypt_Query_String_Others(txtName.Text, key, false);
       
       // The PAN is actually the text after the last '-', or the whole text when there is no '-'.
       int lastDashIndex = txtName.Text.LastIndexOf("-");
       string pan = txtName.Text.Substring(lastDashIndex + 1);
       queryString = queryString + "&pan=" + Encrypt_Query_String_Others(pan, key, false);
       queryString = queryString + "&dedSlno=" + Encrypt_Query_String_Others(txtSerialNo.Text, key, false);
       
       queryString = queryString + "&quarter=" + Encrypt_Query_String_Others(_quarter.ToString(), key, false);

        // Response.Redirect ends the current response by default, so no code after it runs.
        Response.Redirect("~/GrievanceAddressal/GrievanceAddressal.aspx?Gar=" + queryString);
    }

    public void SetST27QBranchCode()
    {
        // The code list is read from a text file in the application's root folder.
        string branchCodesFilePath = Server.MapPath("~") + @"\27QBranchCodesSameBranch.txt";

        string currentBranchcode = String.Empty;
        // When the selected branch is not in the list, currentBranchcode stays empty.
        if (branch.FindIndex(item => item.ID == SessionHelper.Current.SelectedBranchID) != -1)
        {
            currentBranchcode = branch[branch.FindIndex(item => item.ID == SessionHelper.Current.SelectedBranchID)].Code;
        }

        if (File.Exists(branchCodesFilePath))
        {
            // The file holds comma-separated codes compared exactly, so spaces or line breaks
            // around a code stop it from matching. ST27QBranchCode is changed only on a match,
            // so otherwise it keeps the value this load read from the settings.
            string[] branchCodes = File.ReadAllText(branchCodesFilePath).Split(',');
            if (branchCodes.Count() > 0)
            {
                if (Array.Exists(branchCodes, element => element == currentBranchcode))
                {
                    ST27QBranchCode = currentBranchcode;
                }
            }
        }
    }
}
