/*
 * Drives the deduction-entry page for one form type and quarter, both taken from encrypted
 * query-string values; a missing form or quarter sends the user home. Every request first reads
 * licence flags and configured special branch codes, resolves those codes to branch IDs, and then
 * decides which HO, ZO or branch search buttons appear. The first load also checks licences and
 * deductor existence, labels the fields for the chosen form, loads lookups and paging defaults,
 * and applies quarter locks and save permissions. Postbacks instead dispatch on __EVENTARGUMENT to
 * part-payment, save and report actions. Hidden fields carry the resulting flags to client script,
 * and a registered CallServer function reaches the page's callback handler.
 */
using System;
using System.Data;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Jalsano;
using Jalsano.Framework;
using Jalsano.TDS.BusinessLayer.Facade;
using Jalsano.TDS.BusinessObjects;
using System.Drawing;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.GZip;
using Jalsano.WebLicense;
using System.Data.OleDb;

public partial class Deduction_Deduction : BasePage, System.Web.SessionState.IRequiresSessionState, System.Web.UI.ICallbackEventHandler
{
    #region "Methods"
    protected void Page_Load(object sender, System.EventArgs e)
    {
        // The theme stylesheet link is rebuilt on every request from the session's SelectTheme
        // value and appended to the page header. The session entry must exist, because ToString is
        // called on it directly.
        System.Web.UI.WebControls.Literal css = new System.Web.UI.WebControls.Literal()
        {
            Text = "<link href=\"" + Page.ResolveUrl("~/App_Themes/Standard/" + Session["SelectTheme"].ToString()) +
            "\"  \r\n            type=\"text/css\" rel=\"stylesheet\" />"
        };
        Page.Header.Controls.Add(css);
        // Disabled first so it stays off whenever the form/quarter block below is skipped. Only
        // the quarter comparison further down can turn it back on.
        this.btnBranchInput.Enabled = false;
        // Computed on every request, postbacks included, because the ABConcept button labels below
        // depend on it. On first load it is computed again later.
        IsBranchZORO = new CompanyFacade().IsBranchZORO(Convert.ToInt32(SessionHelper.Current.SelectedBranchID));
        // Each branch code below is copied from configuration only when its key exists. Otherwise
        // the field is left as it was.
        if (ConfigurationManager.AppSettings["StaffBranchCode"] != null)
        {
            HoBranchCode = ConfigurationManager.AppSettings["StaffBranchCode"];
        }
        if (ConfigurationManager.AppSettings["OPBranchCode"] != null)
        {
            OPBranchCode = ConfigurationManager.AppSettings["OPBranchCode"];
        }
        // The SP, CG and other branch codes are read only under the IsACCMaintained licence. This
        // matches the later ID lookups, which also run only under that licence.
        if (ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.IsACCMaintained])
        {
            if (ConfigurationManager.AppSettings["SPBranchCode"] != null)
            {
                SPBranchCode = ConfigurationManager.AppSettings["SPBranchCode"];
            }
            if (ConfigurationManager.AppSettings["CGBranchCode"] != null)
            {
                CGBranchCode = ConfigurationManager.AppSettings["CGBranchCode"];
            }
            if (ConfigurationManager.AppSettings["OtherBranchCode"] != null)
            {
                // The comma-separated setting becomes an array. For example, "101,205" yields two
                // codes, and each is matched separately against the branch list below.
                OtherBranchCode = ConfigurationManager.AppSettings["OtherBranchCode"].Split(',');
            }
        }
        if (ConfigurationManager.AppSettings["VendorBranchcode"] != null)
        {
            VendorBranchCode = ConfigurationManager.AppSettings["VendorBranchcode"];
        }
        if (ConfigurationManager.AppSettings["ST27QBranchCode"] != null)
        {
            ST27QBranchCode = ConfigurationManager.AppSettings["ST27QBranchCode"];
        }
        //Fetch header row details.
        branch = new CompanyFacade().GetCompanyBranchesDetail();
        // Form, Quarter and ID arrive encrypted in the query string. The decrypted text is matched
        // against fixed strings, so any other value leaves the matching enum field untouched by
        // the switches below.
        formType = Decrypt_Query_String_Master(Request.QueryString["Form"]);
        string quarterName = Decrypt_Query_String_Master(Request.QueryString["Quarter"]);
        string BranchType = Decrypt_Query_String_Master(Request.QueryString["ID"]);
        if (formType != null && quarterName != null)
        {
            switch (formType)
            {
                case "Form24":
                    _formType = Jalsano.Framework.FormType.Form24;
                    break;
                case "Form26":
                    _formType = Jalsano.Framework.FormType.Form26;
                    break;
                case "Form27":
                    _formType = Jalsano.Framework.FormType.Form27;
                    break;
                case "Form27E":
                    _formType = Jalsano.Framework.FormType.Form27E;
                    break;
            }
            switch (quarterName)
            {
                case "Quarter1":
                    this._quarter = Jalsano.Framework.Quarter.Quarter1;
                    break;
                case "Quarter2":
                    this._quarter = Jalsano.Framework.Quarter.Quarter2;
                    break;
                case "Quarter3":
                    this._quarter = Jalsano.Framework.Quarter.Quarter3;
                    break;
                case "Quarter4":
                    this._quarter = Jalsano.Framework.Quarter.Quarter4;
                    break;
            }
            // Resident details are shown, with the establishment dropdown disabled, only for
            // Form27E when FinYear converts to 2017 or later.
            if (this._formType == Jalsano.Framework.FormType.Form27E && Convert.ToInt32(SessionHelper.Current.FinYear) >= 2017)
            {
                this.PnlResidentDetails.Visible = true;
                this.ddlDedPerEstaIndia.Enabled = false;
            }

            // Compares GetQuarter's result with the selected quarter's integer value. Branch input
            // therefore stays disabled for any quarter numbered above the one GetQuarter reports.
            this.btnBranchInput.Enabled = GetQuarter() >= (int)this._quarter;
            // Licence flags for the session's financial year are cached in two places. Hidden
            // fields carry them to client script, and page fields feed the branch and button logic
            // below.
            hdnIsVALLARA.Value = ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.IsVALLARA] ? "1" : "0";
            IsSYNORO = ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.IsUCOBANKCBS];
            hdnIsFENNORIX.Value = ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.IsFENNORIX] ? "1" : "0";
            this.isKB = (ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.GalvetroBank] ? true : false);
            this.isVB = (ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.QuavaroBank] ? true : false);
            this.isAB = (ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.IsABCBS] ? true : false);
            this.ABConcept = (ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.ABConcept] ? true : false);
            this.isCB = (ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.IsFENNORIXConcept] ? true : false);
            // Account numbers are shown when any one of the four licence flags is set.
            this.showAccNo = (ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.IsFENNORIXConcept]
                              || ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.IsACCMaintained]
                              || ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.ShowAccountNo]
                              || ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.IsFENNORIX]);
            this.rowNote.Visible = false;

            // SetST27QBranchCode runs only for Form27, and only when the ST27Q key is configured.
            if (ConfigurationManager.AppSettings["ST27QBranchCode"] != null && this._formType == Jalsano.Framework.FormType.Form27)
            {
                SetST27QBranchCode();
            }

            //added for 2018 and onwards
            if (Convert.ToInt32(SessionHelper.Current.FinYear) > 2018 && hdnIsFENNORIX.Value == "1" && this._formType == Jalsano.Framework.FormType.Form24)
            {
                // Each configured code is looked up by Code in the branch list. A code that is not
                // found leaves its ID field unchanged.
                if (branch.FindIndex(item => item.Code == HoBranchCode) != -1)
                {
                    staffBranchID = branch[branch.FindIndex(item => item.Code == HoBranchCode)].ID;
                }
                if (branch.FindIndex(item => item.Code == OPBranchCode) != -1)
                {
                    opBranchID = branch[branch.FindIndex(item => item.Code == OPBranchCode)].ID;
                }
                if (ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.IsACCMaintained])
                {
                    if (branch.FindIndex(item => item.Code == SPBranchCode) != -1)
                    {
                        spBranchID = branch[branch.FindIndex(item => item.Code == SPBranchCode)].ID;
                    }
                    if (branch.FindIndex(item => item.Code == CGBranchCode) != -1)
                    {
                        cgBranchID = branch[branch.FindIndex(item => item.Code == CGBranchCode)].ID;
                    }
                    // Walks the other-branch codes in order and stops at the first one whose ID
                    // equals the selected branch. If none matches, otherBranchID ends as the ID of
                    // the last code found. For example, with codes A and B both present, a
                    // selected branch equal to A's ID leaves A's ID; if neither matches, B's ID
                    // remains.
                    for (int codeIndex = 0; codeIndex < OtherBranchCode.Count(); codeIndex++)
                    {
                        if (branch.FindIndex(item => item.Code == OtherBranchCode[codeIndex]) != -1)
                        {
                            otherBranchID = branch[branch.FindIndex(item => item.Code == OtherBranchCode[codeIndex])].ID;
                            if (otherBranchID == SessionHelper.Current.SelectedBranchID)
                            {
                                break;
                            }
                        }
                    }
                }
                // The note row appears only when the selected branch is none of the five resolved
                // special branches.
                if (staffBranchID != SessionHelper.Current.SelectedBranchID && opBranchID != SessionHelper.Current.SelectedBranchID && spBranchID != SessionHelper.Current.SelectedBranchID && cgBranchID != SessionHelper.Current.SelectedBranchID && otherBranchID != SessionHelper.Current.SelectedBranchID)
                {
                    this.rowNote.Visible = true;
                }
            }
            //End 
            
            if (this.ABConcept && this._formType == Jalsano.Framework.FormType.Form24)
            {
                //Search by staff branch and other pensioner branch
                if (branch.FindIndex(item => item.Code == HoBranchCode) != -1)
                {
                    // Resolves the same special branch IDs as the block above, here for ABConcept
                    // on Form24. hoBranchID is then chosen from these IDs.
                    staffBranchID = branch[branch.FindIndex(item => item.Code == HoBranchCode)].ID;
                }
                if (branch.FindIndex(item => item.Code == OPBranchCode) != -1)
                {
                    opBranchID = branch[branch.FindIndex(item => item.Code == OPBranchCode)].ID;
                }
                if (ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.IsACCMaintained])
                {
                    if (branch.FindIndex(item => item.Code == SPBranchCode) != -1)
                    {
                        spBranchID = branch[branch.FindIndex(item => item.Code == SPBranchCode)].ID;
                    }
                    if (branch.FindIndex(item => item.Code == CGBranchCode) != -1)
                    {
                        cgBranchID = branch[branch.FindIndex(item => item.Code == CGBranchCode)].ID;
                    }
                    for (int codeIndex = 0; codeIndex < OtherBranchCode.Count(); codeIndex++)
                    {
                        if (branch.FindIndex(item => item.Code == OtherBranchCode[codeIndex]) != -1)
                        {
                            otherBranchID = branch[branch.FindIndex(item => item.Code == OtherBranchCode[codeIndex])].ID;
                            if (otherBranchID == SessionHelper.Current.SelectedBranchID)
                            {
                                break;
                            }
                        }
                    }
                }
                // ABConcept is switched off for the rest of the request when FinYear exceeds 2018,
                // FENNORIXConcept is licensed and the branch is ZORO. This changes the button
                // layout below, but hoBranchID is still set by the steps that follow.
                if (Convert.ToInt32(SessionHelper.Current.FinYear) > 2018 && 
                    ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.IsFENNORIXConcept] && 
                    IsBranchZORO)
                {
                    this.ABConcept = false;
                }
                // The decrypted ID picks which special branch acts as head office: "1" the staff
                // branch, "2" the OP branch and "3" the SP branch. Values "2" and "3" also replace
                // HoBranchCode, and any other value gives 0.
                if (BranchType == "1")
                {
                    this.hoBranchID = this.staffBranchID;
                }
                else if (BranchType == "2")
                {
                    HoBranchCode = OPBranchCode;
                    this.hoBranchID = this.opBranchID;
                }
                else if (BranchType == "3")
                {
                    HoBranchCode = SPBranchCode;
                    this.hoBranchID = this.spBranchID;
                }
                else
                {
                    this.hoBranchID = 0;
                }
                // If the user works in any special branch, that branch overrides the choice above.
                // hoBranchID then equals the selected branch, so the HO search labels can apply
                // further down.
                if (staffBranchID == SessionHelper.Current.SelectedBranchID || opBranchID == SessionHelper.Current.SelectedBranchID || spBranchID == SessionHelper.Current.SelectedBranchID || cgBranchID == SessionHelper.Current.SelectedBranchID || otherBranchID == SessionHelper.Current.SelectedBranchID)
                {
                    hoBranchID = SessionHelper.Current.SelectedBranchID;
                }


                
            }
            // With ABConcept, the layout depends on the form and on whether the selected branch is
            // the acting head office, the ST27Q branch or a ZORO branch. Without it, only plain
            // Search and Show All remain, and the branch-level rows are hidden.
            if (this.ABConcept)
            {
                // For Form27 with an ST27Q code that is neither blank nor "0", the matching branch
                // becomes hoBranchID once its ID is found and non-zero.
                if (this._formType == Jalsano.Framework.FormType.Form27 && ST27QBranchCode.Trim() != string.Empty && ST27QBranchCode.Trim() != "0")
                {
                    if (branch.FindIndex(item => item.Code == ST27QBranchCode.Trim()) != -1)
                    {
                        ST27QBranchID = branch[branch.FindIndex(item => item.Code == ST27QBranchCode.Trim())].ID;
                    }
                    if (ST27QBranchID != 0)
                    {
                        this.hoBranchID = ST27QBranchID;
                    }
                }
                // The vendor branch ID is resolved only for Form26 with the SYNORO licence and a
                // vendor code that is neither blank nor "0".
                if (IsSYNORO && VendorBranchCode != string.Empty && this._formType == Jalsano.Framework.FormType.Form26 && VendorBranchCode.Trim() != string.Empty && VendorBranchCode.Trim() != "0")
                {
                    if (branch.FindIndex(item => item.Code == VendorBranchCode.Trim()) != -1)
                    {
                        VendorBranchID = branch[branch.FindIndex(item => item.Code == VendorBranchCode.Trim())].ID;
                    }
                }
                if (IsSYNORO && _formType != Jalsano.Framework.FormType.Form24)//Added on 01-07-2019
                {
                    rowShowAllVendor.Visible = true;
                }
                rowSearchRTBranchCode.Visible = true;
                // For Form27 with a resolved ST27Q branch, users in that branch get HO search plus
                // branch search. Users in any other branch lose the HO buttons and search only at
                // branch level.
                if (this._formType == Jalsano.Framework.FormType.Form27 && ST27QBranchID != 0)
                {
                    if (ST27QBranchID == SessionHelper.Current.SelectedBranchID)
                    {
                        this.btnSearch.Text = "Search HO";
                        this.btnClear.Text = "Show All HO";
                        this.rowSearchBranch.Visible = true;
                        this.rowShowAllBranch.Visible = true;
                    }
                    else
                    {
                        this.btnSearch.Visible = false;
                        this.btnClear.Visible = false;
                        this.btnSearchBranch.Text = "Search";
                        this.btnShowAllBranch.Text = "Show All";
                        this.rowSearchBranch.Visible = true;
                        this.rowShowAllBranch.Visible = true;
                    }
                }
                else if (this._formType != Jalsano.Framework.FormType.Form24)  //Modified on 01-07-2019 for ABconcept
                {
                    // For forms other than Form24 and the ST27Q case, a ZORO branch gets
                    // ZO-labelled main buttons alongside branch search. Any other branch gets
                    // branch search only.
                    if (IsBranchZORO)
                    {
                        this.btnSearch.Text = "Search ZO";
                        this.btnClear.Text = "Show All ZO";
                        this.rowSearchBranch.Visible = true;
                        this.rowShowAllBranch.Visible = true;
                    }
                    else
                    {
                        this.btnSearch.Visible = false;
                        this.btnClear.Visible = false;
                        this.btnSearchBranch.Text = "Search";
                        this.btnShowAllBranch.Text = "Show All";
                        this.rowSearchBranch.Visible = true;
                        this.rowShowAllBranch.Visible = true;
                    }
                }
                else if (hoBranchID == SessionHelper.Current.SelectedBranchID)
                {
                    // This is the Form24 path: the acting head office gets HO buttons. Its branch
                    // buttons are relabelled as ZO unless VALLARA is licensed.
                    this.btnSearch.Text = "Search HO";
                    this.btnClear.Text = "Show All HO";
                    if (hdnIsVALLARA.Value != "1")
                    {
                        this.btnSearchBranch.Text = "Search ZO";
                        this.btnShowAllBranch.Text = "Show All ZO";
                    }
                    this.rowSearchBranch.Visible = true;
                    this.rowShowAllBranch.Visible = true;
                }
                else
                {
                    this.btnSearch.Visible = false;
                    this.btnClear.Visible = false;
                    this.btnSearchBranch.Text = "Search";
                    this.btnShowAllBranch.Text = "Show All";
                    this.rowSearchBranch.Visible = true;
                    this.rowShowAllBranch.Visible = true;
                }
            }
            else
            {
                // The RT branch code search row depends on isCB alone.
                this.rowSearchRTBranchCode.Visible = (this.isCB ? true : false);
                this.btnSearch.Text = "Search";
                this.btnClear.Text = "Show All";
                this.rowSearchBranch.Visible = false;
                this.rowShowAllBranch.Visible = false;

            }
        }
        else
        {
            // Without both a form and a quarter the page cannot be set up, so the user is sent
            // home. Response.Redirect with one argument ends the response at this point.
            this.Response.Redirect("~/Shared/Home.aspx");
        }
        // The details panel starts collapsed for every form except Form27.
        if (_formType != Jalsano.Framework.FormType.Form27)
        {
            this.pnlDetailsCollapsible.Collapsed = true;
        }
        // These hidden fields pass the year, form and quarter to client script on every request.
        hdnFinYear.Value = SessionHelper.Current.FinYear;
        hdnFormType.Value = Convert.ToString(_formType);
        hdnQuarter.Value = Convert.ToString(this._quarter);
        System.Web.UI.ClientScriptManager cs = Page.ClientScript;
        // GetCallbackEventReference builds the client-side call into this page's
        // ICallbackEventHandler implementation. The registered CallServer(returnValue, context)
        // function wraps that call, and the server's reply goes to the client function GetResult.
        string cbReference = cs.GetCallbackEventReference(this, "returnValue", "GetResult", "context");
        string callbackScript = "function CallServer(returnValue, context) {" + cbReference + "; }";
        cs.RegisterClientScriptBlock(this.GetType(), "CallServer", callbackScript, true);
        // PAN reference entry is enabled only while the PAN search dropdown's value is "1".
        txtPANRefNo.Enabled = ddlSearchPAN.SelectedValue == "1" ? true : false;


        // First load only: sets initial visibility, runs the licence and deductor checks, applies
        // form-specific labels, loads lookups and sets save permissions.
        if (!Page.IsPostBack)
        {
            rwNote.Visible = false;
            AdditionalAcInfo.Visible = false;
            hdnChallanQuarter.Value = "0";//added for KB challan validation purpose
            rowCreatedOn.Visible = true;
            lblCreatedOn.Visible = true;
            hdnIsVALLARA.Value = ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.IsVALLARA] ? "1" : "0";
            hdnIsSYNORO.Value = Convert.ToInt32(IsSYNORO).ToString();
            // For SYNORO users who are neither super admin nor branch admin, the IT rate field is
            // locked.
            if (IsSYNORO && !SessionHelper.Current.AuthenticationService.AuthenticatedUser.IsSuperAdmin &&
                !SessionHelper.Current.AuthenticationService.AuthenticatedUser.IsBranchAdmin)
            {
                txtITRate.Enabled = false;
            }
            // The tax deducted date is editable only when VALLARA is not licensed.
            txtTaxDedDate.Enabled = hdnIsVALLARA.Value == "0";
            rowSearchAccNo.Visible = ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.IsFENNORIX];
            lblSearchRefNo.Text = ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.IsFENNORIX] ? "Customer ID" : "Reference No.";
            // The child-branch flag requires the reporting-branch licence and a branch that is
            // neither ZORO nor excluded from challans. It is recomputed again at the end of
            // Page_Load on every request.
            IsExcludeChallan = new CompanyFacade().IsExcludeChallanBranch(Convert.ToInt32(SessionHelper.Current.SelectedBranchID));
            IsBranchZORO = new CompanyFacade().IsBranchZORO(Convert.ToInt32(SessionHelper.Current.SelectedBranchID));
            hdnIsChildBranch.Value = ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.IsReportingBranch] 
                                  && !IsBranchZORO
                                  && !IsExcludeChallan ? "1" : "0";
            CheckLicenseForIB();

            // Shown only for Form26 or Form27 with the reporting-branch licence. The inner ternary
            // yields IsBranchZORO when the user is not super admin or the branch is not ZORO, and
            // true otherwise, so the button is visible exactly when the branch is ZORO. For
            // example, a super admin in a non-ZORO branch takes the first arm and gets false.
            btnReport.Visible = _formType == Jalsano.Framework.FormType.Form27 || _formType == Jalsano.Framework.FormType.Form26 ? (ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.IsReportingBranch] ? !SessionHelper.Current.AuthenticationService.AuthenticatedUser.IsSuperAdmin || !IsBranchZORO ? IsBranchZORO : true : false) : false;
            // Uses the same rule as the report button, so both buttons are shown or hidden
            // together.
            btnDailyReport.Visible = _formType == Jalsano.Framework.FormType.Form27 || _formType == Jalsano.Framework.FormType.Form26 ? (ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.IsReportingBranch] ? !SessionHelper.Current.AuthenticationService.AuthenticatedUser.IsSuperAdmin || !IsBranchZORO ? IsBranchZORO : true : false) : false;
            DeleteExistingGeneratedFiles();
            hdnIsSuperAdmin.Value = SessionHelper.Current.AuthenticationService.AuthenticatedUser.IsSuperAdmin ? "1" : "0";
            hdnIsBranchAdmin.Value = SessionHelper.Current.AuthenticationService.AuthenticatedUser.IsBranchAdmin ? "1" : "0";
            this.pnlSearch.Style.Add("display", "");
            this.btnOpenSearch.Style.Add("display", "none");

            // Failing either the form licence or the database licence sends the user home. The
            // remaining setup is not reached, because the redirect ends the response.
            if (!CheckLicenseForForm(_formType))
            {
                this.Response.Redirect("~/Shared/Home.aspx");
            }
            else if (!CheckDatabaseLicence())
            {
                this.Response.Redirect("~/Shared/Home.aspx");
            }
            // Unless VALLARA is licensed, a branch with no deductor for this quarter is sent to
            // deductor entry first. The ABConcept licence flag is passed as the lumpsum option of
            // the count.
            if (!ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.IsVALLARA])
            {
                bool isLumpsum = Convert.ToBoolean(ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.ABConcept] ? true : false);
                if (new DeductorFacade().GetDeductorCount(Convert.ToInt32(SessionHelper.Current.SelectedBranchID), (int)this._quarter, isLumpsum) == 0)
                {
                    this.Response.Redirect("~/Deductor/Deductor.aspx");
                }
            }

            CheckeReturnStatus();
            string panelHeader = rowNote.Visible == true ? "  Deduction Details (Staff Pensioner)" : "  Deduction Details";
            // The header is built from the decrypted form and quarter names. Form27E always gets
            // Collection Details; otherwise ID "1" gives staff and "2" gives other pensioner, and
            // anything else uses the text chosen from rowNote. For example, Form24, Quarter1 and
            // ID "1" give "Form24Q -> Quarter1 ->  Staff Deduction Details".
            Master.PanelHeader = formType + "Q -> " + quarterName + " ->" + (_formType == Jalsano.Framework.FormType.Form27E ? " Collection Details" : (BranchType == "1" ? "  Staff Deduction Details" : (BranchType == "2" ? "  Other Pensioner Deduction Details" : panelHeader)));
            chkEdit.Attributes.Add("OnClick", "EnableDisableControls(1)");
            // Each form gets its own labels and enabled fields. Only Form27E shows the extra
            // collection date rows and uses received/collected wording, only Form27 shows the
            // grossing-up indicator, and only Form24 uses the employee autocomplete method.
            switch (_formType)
            {
                // Form24 hides the rate inputs, book entry option, UIN cell and section help, and
                // widens the amount boxes to 192.
                case Jalsano.Framework.FormType.Form24:
                    lblpaidDate.Text = "Paid/Credited Date";
                    rowForm27EDeductedDate.Style.Add("display", "none");
                    rowForm27ECertDate.Style.Add("display", "none");
                    lblTaxDeducted.Text = "Tax Deducted";
                    lblDeductedDate.Text = "Tax Deducted Date";
                    this.txtITRate.Visible = false;
                    tdGetUIN.Style.Add("display", "none");
                    txtTaxDeductedRate.Visible = false;
                    this.txtSurchargeRate.Enabled = false;
                    this.txtSurchargeAmount.Enabled = false;
                    this.txtEduCessAmount.Enabled = false;
                    this.txtIncomeTaxAmount.Width = 192;
                    this.txtTaxDeducted.Width = 192;
                    lblIncomeTaxPercAndAmnt.Text = "Income Tax";
                    this.chkBookEntry.Visible = false;
                    this.lblGrossingUpIndicator.Visible = false;
                    this.ddlGrossingUpIndicator.Visible = false;
                    this.autoCompleteExtender.ServiceMethod = "GetAllEmployeeBranch";
                    this.btnSectionHelp.Visible = false;
                    this.ddlSection.Width = 200;
                    break;
                case Jalsano.Framework.FormType.Form26:
                    this.tdGetUIN.Style.Add("display", "none");
                    lblpaidDate.Text = "Paid/Credited Date";
                    rowForm27EDeductedDate.Style.Add("display", "none");
                    rowForm27ECertDate.Style.Add("display", "none");
                    lblTaxDeducted.Text = "Tax Deducted";
                    lblDeductedDate.Text = "Tax Deducted Date";
                    this.txtITRate.Visible = true;
                    txtTaxDeductedRate.Visible = true;
                    this.txtIncomeTaxAmount.Enabled = false;
                    this.txtSurchargeRate.Enabled = true;
                    this.txtSurchargeAmount.Enabled = false;
                    this.txtEduCessAmount.Enabled = false;
                    this.lblGrossingUpIndicator.Visible = false;
                    this.ddlGrossingUpIndicator.Visible = false;
                    this.autoCompleteExtender.ServiceMethod = "GetAllNonEmployeeBranch";
                    break;
                case Jalsano.Framework.FormType.Form27:
                    this.tdGetUIN.Style.Add("display", "none");
                    lblpaidDate.Text = "Paid/Credited Date";
                    this.txtITRate.Visible = true;
                    lblTaxDeducted.Text = "Tax Deducted";
                    lblDeductedDate.Text = "Tax Deducted Date";
                    rowForm27EDeductedDate.Style.Add("display", "none");
                    rowForm27ECertDate.Style.Add("display", "none");
                    txtTaxDeductedRate.Visible = true;
                    this.txtIncomeTaxAmount.Enabled = false;
                    this.txtSurchargeRate.Enabled = true;
                    this.txtSurchargeAmount.Enabled = false;
                    this.txtEduCessAmount.Enabled = false;
                    this.lblGrossingUpIndicator.Visible = true;
                    this.ddlGrossingUpIndicator.Visible = true;
                    this.autoCompleteExtender.ServiceMethod = "GetAllNonEmployeeBranch";
                    break;
                case Jalsano.Framework.FormType.Form27E:
                    this.tdGetUIN.Style.Add("display", "none");
                    lblpaidDate.Text = "Received/Debited Date";
                    this.txtITRate.Visible = true;
                    lblTaxDeducted.Text = "Tax Collected";
                    lblDeductedDate.Text = "Tax Collected Date";
                    rowForm27EDeductedDate.Style.Add("display", "");
                    rowForm27ECertDate.Style.Add("display", "");
                    this.txtTaxDeductedRate.Visible = true;
                    this.txtIncomeTaxAmount.Enabled = false;
                    this.txtSurchargeRate.Enabled = true;
                    this.txtSurchargeAmount.Enabled = false;
                    this.txtEduCessAmount.Enabled = false;
                    this.lblGrossingUpIndicator.Visible = false;
                    this.ddlGrossingUpIndicator.Visible = false;
                    this.autoCompleteExtender.ServiceMethod = "GetAllNonEmployeeBranch";
                    break;
            }

            // FinYear "2009" keeps the "Non Deduction Reason" label. Other years use collection
            // remarks for Form27E and deduction remarks for all other forms.
            this.lblNonDedReason.Text = this.hdnFinYear.Value == "2009" ? "Non Deduction Reason" : (this._formType == Jalsano.Framework.FormType.Form27E ? "Remarks for Collection" : "Remarks for Deduction");

            // FENNORIX branches on Form26 or Form27 pick from BGL codes loaded for the form's
            // integer value, and the section labels are renamed to match. All other cases load the
            // standard sections.
            if (hdnIsFENNORIX.Value == "1" && (_formType == Jalsano.Framework.FormType.Form26 || _formType == Jalsano.Framework.FormType.Form27))
            {
                LoadBGLCodes((int)_formType);
                lblBGLCodeDescription.Text = "Description";
                lblSection.Text = "BGLCode";
            }
            else 
            {
                LoadSections();
            }
            this.LoadQuarters();
            LoadNonDeductionReason();
            // Paging starts at page 1 with 10 rows. The same values go to UpdateStatus together
            // with the current total row count.
            selectedPageIndex.Value = "1";
            selectedPageSize.Value = "10";
            PrepareAutoCompleteParameterList();
            LoadSection();
            UpdateStatus(1, totalRowCount, 10);
            ClearAllControls();
            // Round-off comes from the default settings when they exist. The reference number cell
            // is hidden when the settings are missing or references are disabled.
            DefaultSettings objDftSettings = new DefaultSettingsFacade().GetDefaultSettings();
            if (objDftSettings != null)
            {
                hdnRoundOff.Value = Convert.ToString(objDftSettings.RoundOff);
            }
            if (objDftSettings != null)
            {
                if (!objDftSettings.EnableReference)
                {
                    this.tdReferenceNo.Visible = false;
                }
            }
            else
            {
                this.tdReferenceNo.Visible = false;
            }

            // A quarter locked through bulk challan makes the page view-only by disabling both
            // save buttons. The main bulk note is set only while lblNote is not visible, but the
            // part-payment note is always set.
            if (new ChallanFacade().LockUnlock(Convert.ToInt32(SessionHelper.Current.SelectedBranchID), Convert.ToInt32(_formType), Convert.ToInt32(this._quarter)))
            {
                btnSave.Enabled = false;
                btnPPSave.Enabled = false;
                if (!lblNote.Visible)
                {
                    lblBulk.Visible = true;
                    lblBulk.Text = "Note:Data can only be viewed. Quarter has locked in Bulk challan";
                }
                lblPPNote.Visible = true;
                lblPPNote.Text = "Note:Data can only be viewed. Quarter has locked in Bulk challan";
            }
            // The deductor's StatusID for this branch, form and quarter is read straight from the
            // returned detail and kept for client script.
            hdnDeductorStatus.Value = new DeductorFacade().GetDeductorDetail(Convert.ToInt32(SessionHelper.Current.SelectedBranchID), (int)_formType, this._quarter).StatusID.ToString();
            this.IsQuarterLocked();
            // Country and remittance lookups load only when FinYear converts to a number above
            // 2012.
            if (Common.ConvertToInt(SessionHelper.Current.FinYear)>2012)
            {
                LoadCountries();
                LoadRemittances();
            }
            // Role-based save permission is checked only when the e-return flag is "N" and saving
            // is still enabled, so a lock applied above is never undone. Each form string maps to
            // its own access key.
            if (hdnIsEReturnGenerated.Value == "N" && btnSave.Enabled)
            {

                if (formType == "Form24")
                {

                    btnSave.Enabled = CheckAccessForControl("F24QDed", "Save");
                }
                else if (formType == "Form26")
                {
                    btnSave.Enabled = CheckAccessForControl("F26QDed", "Save");
                }
                else if (formType == "Form27")
                {
                    btnSave.Enabled = CheckAccessForControl("F27QDed", "Save");
                }
                else if (formType == "Form27E")
                {
                    btnSave.Enabled = CheckAccessForControl("F27EQDed", "Save");
                }
            }
        }
        else
        {
            // On postbacks, the download links are hidden while the CBS file button is visible.
            if (btnCBSFile.Visible == true)
            {
                hlinkDownloadFile.Visible = false;
                hlinkDownloadSkippedFile.Visible = false;
            }
            // Event arguments are handled only when part payment is inactive ("0"). Before that,
            // EnableDisableControls(0) is queued and the date box colour is restored from
            // hdnSetColor.
            if (hdnIsPartPaymentActive.Value == "0")
            {
                System.Web.UI.ScriptManager.RegisterStartupScript(this, this.GetType(), "", "EnableDisableControls(0);", true);
                txtTaxDedDate.BackColor = Color.FromName(hdnSetColor.Value);
                // __EVENTARGUMENT carries the action name raised by client script. Each known name
                // triggers one action, and any other value resets the unlink flag.
                string EventArgument = Request["__EVENTARGUMENT"];
                if (EventArgument == "DeductionDetail")
                {
                    //Along with deduction details save the challan data empty

                    hdnToBeUnlinked.Value = "1";
                    // Prepares the deduction to be saved with no challan. The challan ID becomes
                    // -1, the challan fields are cleared and locked, and part payment stays
                    // available.
                    hdnChallanID.Value = "-1";
                    txtChallanSlNo.Text = string.Empty;
                    txtChallanNo.Text = string.Empty;
                    txtChallanDate.Text = string.Empty;
                    txtTotalAmount.Text = string.Empty;
                    ddlQuarter.SelectedIndex = 0;
                    btnPartPayment.Enabled = true;
                    ddlQuarter.Enabled = false;
                    txtChallanSlNo.Enabled = false;
                    txtChallanNo.Enabled = false;
                    txtChallanDate.Enabled = false;
                    txtTotalAmount.Enabled = false;
                    btnPartPayment.Enabled = true;
                }
                else if (EventArgument == "Delete")
                {
                    // Deletes the part-payment deduction rows for ID 0, then resets the fields for
                    // a new entry.
                    DeleteDeductionDetailOnPartPaymentID(0);
                    ClearAllFieldsForNewRecordEntry();
                }
                else if (EventArgument == "Select")
                {
                    // Flags multiple payments before loading the payment selection.
                    this.hdnHasMultiplePayment.Value = "1";
                    LoadSelectPayment();
                }
                else if (EventArgument == "Edit")
                {
                    // Edit reuses the save handler directly, passing a null EventArgs.
                    btnSave_Click(btnSave, null);
                }
                else if (EventArgument == "CBSFileGen")
                {
                    CreateDailyReport();
                }
                else
                {
                    hdnToBeUnlinked.Value = "0";
                    // Part payment is enabled only when the record is marked as involved in part
                    // payment.
                    btnPartPayment.Enabled = hdnIsInvolvedInPP.Value == "1" ? true : false;
                }
            }
        }
        // Recomputed on every request, postbacks included. The child-branch flag therefore always
        // reflects the current exclusion status and the IsBranchZORO value from the top of
        // Page_Load.
        IsExcludeChallan = new CompanyFacade().IsExcludeChallanBranch(Convert.ToInt32(SessionHelper.Current.SelectedBranchID));
        hdnIsChildBranch.Value = ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.IsReportingBranch]
                              && !IsBranchZORO
                              && !IsExcludeChallan ? "1" : "0";
        hdnIsSBP.Value = ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.IsSPBMaintained] ? "1" : "0";
        CheckLicenseForIB(); //Added on 05-08-2019 for Old files to enable Search by Reference No. for Upload file and Branch Entry
        // Display runs last, after all flags and hidden fields are set. The startup script then
        // runs DisplayControls and SetNonDedReason in the browser after every load.
        this.Display();
        System.Web.UI.ScriptManager.RegisterStartupScript(Page, Page.GetType(), "DisplayControls", "DisplayControls();SetNonDedReason();", true);
    }
    #endregion
}
