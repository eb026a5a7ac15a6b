/*
 * Handles the server-side events of a deduction page whose MultiView switches between deduction
 * entry, part payment, branch input (index 2) and report (index 3) views. The repeater binding
 * handlers shape each header and row from the form type, the e-return flag, per-form access rights
 * and the branch-input license state. The part-payment handlers pass a selected deduction, challan
 * and link to each other through hidden fields. Edit fills those fields, save reads them to store
 * and relink a deduction, and close resets them to "-1". The report buttons either open an
 * encrypted report URL or hand control to a client script.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using System.Web.UI;
using Jalsano;
using Jalsano.Framework;
using Jalsano.TDS.BusinessObjects;
using Jalsano.TDS.BusinessLayer.Facade;
using System.Data.SqlClient;
using System.Web.UI.HtmlControls;
using System.Web;
using AjaxControlToolkit;
using Jalsano.WebLicense;
using System.Data.SqlTypes;

public partial class Deduction_Deduction : BasePage, System.Web.SessionState.IRequiresSessionState
{
    #region PageEvents
    /// <summary>
    /// Runs once per repeater item: the header branch sets column visibility and caption text, and
    /// the row branch sets delete-link state, matching cell visibility and which action cells
    /// appear.
    /// </summary>
    protected void rptrDeduction_ItemDataBound(Object sender, RepeaterItemEventArgs e)
    {
        if (e.Item.ItemType == ListItemType.Header)
        {
            Label lblRemarks = (Label)e.Item.FindControl("lblNonDeductionReason");
            lblRemarks.Text = (hdnFinYear.Value != "2009") ? "Remarks for Deduction" : "Non Deduction Reason";
            HtmlTableCell td = (HtmlTableCell)e.Item.FindControl("headerITRate");
            // The IT rate, tax rate and book entry columns are hidden only for Form24, while
            // gross-up appears only for Form27E; the row branch below applies the same rules so
            // header and data cells line up.
            td.Visible = _formType != FormType.Form24 ? true:false;
            HtmlTableCell td1 = (HtmlTableCell)e.Item.FindControl("headerTaxRate"); 
            td1.Visible = _formType != FormType.Form24 ? true : false;
            HtmlTableCell td2 = (HtmlTableCell)e.Item.FindControl("headerBookEntry");
            td2.Visible = _formType != FormType.Form24 ? true : false;
            HtmlTableCell td3 = (HtmlTableCell)e.Item.FindControl("headerGrossUp");
            td3.Visible = _formType == FormType.Form27E ? true : false;
            // The action header stays visible unless the branch-input license check passes, the
            // challan is not excluded and the branch is ZORO, in which case it shows only for a
            // super admin; for example license on, not excluded, ZORO branch and an ordinary user
            // gives hidden.
            HtmlTableCell td4 = (HtmlTableCell)e.Item.FindControl("headerDeductionAction");
            //modified on 27-Mar-2020 to implement Core Branch Input code
            //modified on 29-Mar-2025 to implement Zoro Functionality
            td4.Visible = CheckLIcenseForBranchInput() ? (IsExcludeChallan?true:(IsBranchZORO? SessionHelper.Current.AuthenticationService.AuthenticatedUser.IsSuperAdmin : true)) : true;
            // The branch-input action header shows only when the license check passes, the branch
            // is ZORO and the user is not a super admin, whatever IsExcludeChallan holds.
            HtmlTableCell th = (HtmlTableCell)e.Item.FindControl("headerBranchInputAction");
            //modified on 29-Mar-2025 to implement Zoro Functionality
            th.Visible = CheckLIcenseForBranchInput() ? (IsBranchZORO ? !SessionHelper.Current.AuthenticationService.AuthenticatedUser.IsSuperAdmin : false) : false;

            // Form27E rows record collections rather than deductions, so the date and tax captions
            // switch to collection wording for that form only.
            Label lbl = (Label)e.Item.FindControl("lblDate");
            lbl.Text = _formType != FormType.Form27E ? "Paid/Credited Date" : "Received/Debited Date";
            
            Label lb2 = (Label)e.Item.FindControl("lblTaxDeducted");
            lb2.Text = _formType != FormType.Form27E ? "Tax Deducted" : "Tax Collected";
            
            Label lb3 = (Label)e.Item.FindControl("lblTaxDedDate");
            lb3.Text = _formType != FormType.Form27E ? "Tax Deducted Date" : "Tax Collected Date";

            Label lb4 = (Label)e.Item.FindControl("lblNonDeductionReason");
            lb4.Text = _formType != FormType.Form27E ? "Non Deduction Reason" : "Remarks for Collection";
            
            //added on 22/agu/2022 for ValueOfPurchase and CertificateDate against column heading 
            HtmlTableCell th1 = (HtmlTableCell)e.Item.FindControl("headerValueOfPur");
            // Value of purchase and certificate date columns exist only for Form27E, mirrored by
            // tdValueofPurchase and tdCertDate in each row.
            th1.Visible = _formType == FormType.Form27E ? true: false;

            HtmlTableCell th2 = (HtmlTableCell)e.Item.FindControl("headerTCSCertDate");
            th2.Visible = _formType == FormType.Form27E ? true : false;
        }
        // Data rows: the delete link is set from the e-return flag and access rights, and the
        // edit/delete and view/print cell pairs are chosen by the same expression used for the
        // header action column.
        if ((e.Item.ItemType == ListItemType.Item) || (e.Item.ItemType == ListItemType.AlternatingItem))
        {
            Label lbl = (Label)e.Item.FindControl("lblEntryType");
            LinkButton lb = (LinkButton)e.Item.FindControl("lnkDelete");
            // Once the e-return is generated ("Y") the delete link is disabled, and the access
            // check below then leaves it disabled.
            if (hdnIsEReturnGenerated.Value == "Y")
            {
                lb.Enabled = false;
            }
            else
            {
				// The confirmation prompt is attached only when the user holds Delete rights under
				// the form-specific access key; the string formType is compared here, not the
				// _formType enum.
				bool isAccessible=false;//added on 04-Dec-2024 to check user has rights to delete

                if (formType == "Form24")
                {
                    isAccessible = CheckAccessForControl("F24QDed", "Delete");
                }
                else if (formType == "Form26")
                {
                    isAccessible = CheckAccessForControl("F26QDed", "Delete");
                }
                else if (formType == "Form27")
                {
                    isAccessible = CheckAccessForControl("F27QDed", "Delete");
                }
                else if (formType == "Form27E")
                {
                    isAccessible = CheckAccessForControl("F27EQDed", "Delete");
                }
                // Without Delete rights no prompt is added, and the block below also disables the
                // link.
                if (isAccessible)
                { 
                    lb.Attributes.Add("onclick", "javascript:return confirm('Are you sure you want to delete the record ?')");
                }
            }
			//added on 04-Dec-2024 to check user has rights to Delete/Edit
            if (lb.Enabled == true)
            {
                // A link still enabled gets its state replaced by the Delete access check; a
                // formType outside the four listed values leaves it enabled.
                if (formType == "Form24")
                {
                    lb.Enabled =  CheckAccessForControl("F24QDed", "Delete");
                }
                else if (formType == "Form26")
                {
                    lb.Enabled = CheckAccessForControl("F26QDed", "Delete");
                }
                else if (formType == "Form27")
                {
                    lb.Enabled = CheckAccessForControl("F27QDed", "Delete");
                }
                else if (formType == "Form27E")
                {
                    lb.Enabled = CheckAccessForControl("F27EQDed", "Delete");
                }
            }
            HtmlTableCell td = (HtmlTableCell)e.Item.FindControl("dataITRate");
            td.Visible = _formType != FormType.Form24 ? true : false;
            HtmlTableCell td1 = (HtmlTableCell)e.Item.FindControl("dataTaxRate");
            td1.Visible = _formType != FormType.Form24 ? true : false;
            HtmlTableCell td2 = (HtmlTableCell)e.Item.FindControl("dataBookEntry");
            td2.Visible = _formType != FormType.Form24 ? true : false;
            HtmlTableCell td3 = (HtmlTableCell)e.Item.FindControl("dataGrossUp");
            td3.Visible = _formType == FormType.Form27E ? true : false;

            //added on 22/agu/2022 for ValueOfPurchase and CertificateDate against column heading 
            HtmlTableCell td4 = (HtmlTableCell)e.Item.FindControl("tdValueofPurchase");
            td4.Visible = _formType == FormType.Form27E ? true : false;

            HtmlTableCell td5 = (HtmlTableCell)e.Item.FindControl("tdCertDate");
            td5.Visible = _formType == FormType.Form27E ? true : false;

            //modified on 27-Mar-2020 to implement Core Branch Input code
            //Modified on 29-Mar-2025 to implement ZORO Functionality
            bool isSA = CheckLIcenseForBranchInput() ? (IsExcludeChallan ? true : (IsBranchZORO ? SessionHelper.Current.AuthenticationService.AuthenticatedUser.IsSuperAdmin : true)) : true;

            // isSA repeats the header action-column rule, so edit and delete cells show when it is
            // true and view and print cells show when it is false, giving each row one pair.
            HtmlTableCell th = (HtmlTableCell)e.Item.FindControl("edit");
            th.Visible = isSA;
            HtmlTableCell cs = (HtmlTableCell)e.Item.FindControl("coldelete");
			cs.Visible = isSA;

            HtmlTableCell th_col1 = (HtmlTableCell)e.Item.FindControl("view");
            th_col1.Visible = !isSA;
            HtmlTableCell th_col2 = (HtmlTableCell)e.Item.FindControl("print");
            th_col2.Visible = !isSA;
            // Rows whose entry type label is not the ManualEntry name lose the print link's client
            // onclick and, on the next lines, are disabled, so only manual entries can be printed.
            if (lbl.Text != deductionChallanLinkType.ManualEntry.ToString())
            {
                LinkButton printLink = (LinkButton)e.Item.FindControl("lnkPrint");
                printLink.Attributes.Remove("onclick");
            }
			LinkButton lnkPrint = (LinkButton)e.Item.FindControl("lnkPrint");
            lnkPrint.Enabled = lbl.Text == deductionChallanLinkType.ManualEntry.ToString();
        }
    }

    /// <summary>
    /// Switches to the part-payment view, then refreshes its grid, clears its inputs and rebuilds
    /// the autocomplete parameters for challan lookup.
    /// </summary>
    protected void btnPartPayment_Click(Object sender, EventArgs e)
    {
        mvDeduction.SetActiveView(vwPartPayment);

        LoadPartPaymentGrid();
        ClearPartPaymentControls();

        PrepareAutoCompleteParameterList();
    }
    protected void btnPPClose_Click(Object sender, EventArgs e)
    {
        //modified on 27-Mar-2020 to implement Core Branch Input code
        CheckLicenseForIB();
        // Leaving part payment resets the shared hidden IDs to "-1", the value the save and edit
        // handlers treat as nothing selected.
        mvDeduction.SetActiveView(vwDeduction);

        hdnDeductionID.Value = "-1";
        hdnChallanID.Value = "-1";
        hdnLinkID.Value = "-1";

        DeductionFacade df = new DeductionFacade();

        //modified on 03/May/2021 to get part payment detail for specific formtype and quarter.
        if (df.IsPartPaymentDetailAvailable(Convert.ToInt32(SessionHelper.Current.SelectedBranchID), (int)_formType, (int)_quarter, Common.ConvertToInt(hdnPartPaymentID.Value)))
        {
            // When part-payment detail exists for this branch, form, quarter and hdnPartPaymentID,
            // the checkbox is forced on and locked together with the section list; otherwise both
            // become editable again.
            chkPartPayment.Checked = true;
            chkPartPayment.Enabled = false;
            ddlSection.Enabled = false;
        }
        else
        {
            chkPartPayment.Checked = false;
            chkPartPayment.Enabled = true;
            ddlSection.Enabled = true;
        }
        // EnableDisablePP runs in the browser after the postback so the client-side state follows
        // the checkbox set here.
        ScriptManager.RegisterStartupScript(this, this.GetType(), "myScript", "EnableDisablePP();", true);
        //modified end
    }
    protected void vwDeduction_Activate(object sender, EventArgs e)
    {
        // hdnIsPartPaymentActive records which view was last activated: "0" for deduction entry
        // here, "1" for part payment below.
        hdnIsPartPaymentActive.Value = "0";
    }
    protected void vwPartPayment_Activate(object sender, EventArgs e)
    {
        hdnIsPartPaymentActive.Value = "1";
    }
    /// <summary>
    /// Saves a part-payment deduction and relinks it to a challan, only after ValidatePPAmounts
    /// passes.
    /// </summary>
    protected void btnPPSave_Click(object sender, EventArgs e)
    {
        if (ValidatePPAmounts())
        {
            // A challan is required either as a selected ID or as a chosen quarter plus a typed
            // challan serial number.
            if (hdnChallanID.Value != "-1" || (ddlPPQuarter.SelectedIndex > 0 && txtPPChallanSlNo.Text != string.Empty))
            {
                if (!SessionHelper.Current.AuthenticationService.AuthenticatedUser.IsSuperAdmin)
                {
                    if (hdnIsAutoGenChallan.Value == "1" && ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.ModuleWritetoAutoCplusdbf])
                    {
                        BasePage.ShowAlertMessage("Since the Selected Challan is AutoGenerated.\\nUser cannot Save it Manually.");
                        return;
                    }
                }
                
                Deduction ded = new Deduction();
                ded.BranchId = Convert.ToInt32(SessionHelper.Current.SelectedBranchID);
                ded.FormType = _formType;
                ded.Quarter = _quarter;
                ded.PaymentDate = DateTime.Now;
                // Mode and UTN are stored as empty strings for part-payment entries.
                ded.Mode = "";
                ded.UTN = "";
                ded.IncomeTax = Common.ConvertToDouble(txtPPIncomeTax.Text);
                ded.Surcharge = Common.ConvertToDouble(txtPPSurcharge.Text);
                ded.EducationCess = Common.ConvertToDouble(txtPPEduCess.Text);
                ded.TaxDeducted = Common.ConvertToDouble(txtPPTotal.Text);
                // PaymentMade scales the original payment by the share of tax this part covers;
                // for example total 250 against original tax 1000 gives 250*100/1000/100 = 0.25,
                // and with an original payment of 10000 that yields 2500.
                ded.PaymentMade = (Common.ConvertToDouble(txtPPTotal.Text) * 100 / Common.ConvertToDouble(hdnTaxDeducted.Value) / 100) * Common.ConvertToDouble(hdnPaymentMade.Value);
                // IsOriginalEntry 0 marks this row as a part entry, distinct from the original
                // deduction.
                ded.IsOriginalEntry = 0;
                ded.DeductionID = Common.ConvertToInt(hdnDeductionID.Value);
                ded.PartPaymentID = Common.ConvertToInt(hdnPartPaymentID.Value);

                DeductionFacade df = new DeductionFacade();
                // The ID returned by the save replaces the one read from hdnDeductionID, so the
                // link built below refers to the stored record.
                ded.DeductionID = df.SaveDeductionDetail(ded, false, Common.ConvertToInt(SessionHelper.Current.FinYear));

                // When editing an already linked entry, its old challan link is removed first so
                // the Link call below sets up a fresh association.
                if (hdnLinkID.Value != "-1")
                {
                    ChallanDeductionLinkFacade cdlf = new ChallanDeductionLinkFacade();
                    cdlf.UnLink(Convert.ToInt32(hdnLinkID.Value));
                }

                ChallanDeductionLinkFacade cdlfacade = new ChallanDeductionLinkFacade();

                Int32 PartPaymentID = -1;

                List<DeductionLink> AllLinkedDeds = new List<DeductionLink>();
                // DeductionLinkID -1 is passed for the single deduction being linked, as is
                // PartPaymentID -1 in the Link call.
                AllLinkedDeds.Add(new DeductionLink() { DeductionLinkID = -1, Deduction = ded });

                ChallanDeductionLink ChallanDedLink = new ChallanDeductionLink();
                ChallanDedLink.BranchID = Convert.ToInt32(SessionHelper.Current.SelectedBranchID);
                ChallanDedLink.Challan = new ChallanFacade().GetChallanDetail(Common.ConvertToInt(hdnChallanID.Value));
                ChallanDedLink.DeductionLinks = AllLinkedDeds;

                cdlfacade.Link(ChallanDedLink, PartPaymentID);
                LoadPartPaymentGrid();
                ClearPartPaymentControls();
            }
        }
    }
    /// <summary>
    /// Opens the branch input view with the search panel collapsed, loads the page given by the
    /// hidden page index and size, and updates the paging status with the total count.
    /// </summary>
    protected void btnBranchInput_Click(Object sender, EventArgs e)
    {
        ClearBranchInputControls();
        mvDeduction.ActiveViewIndex = 2;
        btnSearchBranchInput.Style.Add("display", "");
        pnlBranchInputSearch.Style.Add("display", "none");
        LoadBranchInputDetails(Convert.ToInt32(hdnBranchInputPageIndex.Value), Convert.ToInt32(hdnBranchInputPageSize.Value));
        UpdateBranchInputStatus(Convert.ToInt32(hdnBranchInputPageIndex.Value), GetBranchInputDetailsCount(), Convert.ToInt32(hdnBranchInputPageSize.Value));
    }
    protected void btnBack_Click(Object sender, EventArgs e)
    {
        // Going back resets branch-input paging to page 1 with 10 rows and collapses the search
        // panel.
        hdnBranchInputPageIndex.Value = "1";
        hdnBranchInputPageSize.Value = "10";
        pnlSearch.Style.Add("display", "none");
        btnOpenSearch.Style.Add("display", "");
        //modified on 04/May/2021 to clear payment serach data on general back button.
        ClearPaymentDetailsSearch();
        // Payment search is cleared and flagged inactive so the deduction view does not keep a
        // stale filter.
        hdnIsPaymentSearchActive.Value = "0";

        mvDeduction.ActiveViewIndex = 0;

        ClearAllControls();
        ClearBranchInputControls();

        //Show/Hide Data Entry Save Button as per Access Control Start
        if (formType == "Form24")
        {
            // The Save button is re-enabled only when the user holds Save rights under the
            // form-specific access key; other formType values leave its state unchanged.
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
        //Show/Hide Data Entry Save Button as per Access Control End
        //modified on 27-Mar-2020 to implement Core Branch Input code
        CheckLicenseForIB();
        Display();
    }

    protected void btnCancel_Click(Object sender, EventArgs e)
    {
        mvDeduction.ActiveViewIndex = 0;
    }

    protected void repeaterBranchInput_ItemCommand(object sender, RepeaterCommandEventArgs e)
    {
        // Section ID stays 0 when the row has no lblSectionID label; the label text must otherwise
        // be numeric for Convert.ToInt32.
        Int32 sectionID = 0;
        if (e.CommandArgument.ToString() != string.Empty && e.CommandName == "Select")
        {
            // Selecting a branch-input row stores its payment ID, returns to view 0, applies
            // defaults and loads that payment before redisplaying.
            hdnReportPaymentID.Value = e.CommandArgument.ToString();
            
            Label lblSectionID = (Label)e.Item.FindControl("lblSectionID");
            if (lblSectionID != null)
            {
                sectionID = Convert.ToInt32(lblSectionID.Text);
            }
            hdnSelectedSectionID.Value = sectionID.ToString();

            mvDeduction.ActiveViewIndex = 0;

            SetDefaultValues();
            LoadSelectPaymentID(Convert.ToInt32(hdnReportPaymentID.Value));
            Display();
        }
    }

    protected void rptrShowDeduction_ItemDataBound(Object sender, RepeaterItemEventArgs e)
    { }

    protected void rptrPartPayment_ItemCommand(Object source, RepeaterCommandEventArgs e)
    {
        // Commands with an empty or non-positive argument are ignored, which also covers rows
        // without a real deduction ID.
        if (e.CommandArgument.ToString() == string.Empty || Common.ConvertToInt(e.CommandArgument.ToString()) <= 0)
            return;

        hdnDeductionID.Value = e.CommandArgument.ToString();

        if (e.CommandName == deductionOperation.Edit.ToString())
        {
            DeductionFacade df = new DeductionFacade();
            // Edit copies the stored deduction and its challan into the part-payment inputs and
            // keeps its challan and link IDs in hidden fields for the next save.
            Deduction ded = df.GetDeductionDetail(Common.ConvertToInt(hdnDeductionID.Value));

            if (ded != null)
            {
                hdnChallanID.Value = Convert.ToString(ded.ChallanID);
                hdnLinkID.Value = Convert.ToString(ded.DedChallanLinkID);

                txtPPSlNo.Text = Convert.ToString(ded.DeductionSerialNo);
                txtPPIncomeTax.Text =Convert.ToString( ded.IncomeTax).FormatString();
                txtPPSurcharge.Text = Convert.ToString(ded.Surcharge).FormatString();
                txtPPEduCess.Text =Convert.ToString( ded.EducationCess).FormatString();
                txtPPTotal.Text = Convert.ToString(ded.TaxDeducted).FormatString();


                // Quarters 1 to 4 select the matching list index; any other value falls back to
                // index 0, the entry that keeps the challan serial box disabled.
                switch (ded.ChallanQuarter)
                {
                    case 1: ddlPPQuarter.SelectedIndex = 1; break;
                    case 2: ddlPPQuarter.SelectedIndex = 2; break;
                    case 3: ddlPPQuarter.SelectedIndex = 3; break;
                    case 4: ddlPPQuarter.SelectedIndex = 4; break;
                    default: ddlPPQuarter.SelectedIndex = 0; break;
                }

                // Zero serial numbers, the default date and a zero challan total are shown as
                // empty boxes instead of placeholder values.
                txtPPChallanSlNo.Text = ded.ChallanSerialNo == 0 ? string.Empty : Convert.ToString(ded.ChallanSerialNo);
                txtPPChallanNo.Text = ded.BankChallanNo;
                txtPPChallanDate.Text = ded.ChallanPaidDate == Common.DefaultDate.ToString("dd/MM/yyyy") ? string.Empty : ded.ChallanPaidDate;
                txtPPChallanIncomeTax.Text = Convert.ToString(ded.ChallanIncomeTax).FormatString();
                txtPPChallanSurcharge.Text = Convert.ToString(ded.ChallanSurcharge).FormatString();
                txtPPChallanEduCess.Text = Convert.ToString(ded.ChallanEduCess).FormatString();
              
                txtPPChallanTotalAmount.Text =  ded.ChallanTotal.ToString() == "0"?"" :Convert.ToString(ded.ChallanTotal);
            }
        }
        else if (e.CommandName == deductionOperation.Delete.ToString())
        {
            bool isUnlocked = false;
            DeductionFacade df = new DeductionFacade();
            // LockUnlock's result is negated, so a true result for this branch, form and quarter
            // blocks deletion.
            isUnlocked = !new ChallanFacade().LockUnlock(Convert.ToInt32(SessionHelper.Current.SelectedBranchID), (int)_formType, (int)_quarter);
            if (isUnlocked)
            {
                // On success the grid and inputs are refreshed; a false result only shows a
                // failure message.
                if (df.DeleteDeductionDetail(Common.ConvertToInt(hdnDeductionID.Value), true))
                {
                   
                    BasePage.ShowAlertMessage("Data deleted successfully.");                    
                    LoadPartPaymentGrid();
                    ClearPartPaymentControls();
                }
                else
                {                    
                    BasePage.ShowAlertMessage("Deletion failed.");                    
                }
            }
            else
            {
                BasePage.ShowAlertMessage("Respective Quarter has locked. Cannot Delete");                
            }
        }
    }

    /// <summary>
    /// Part-payment rows, normal and alternating alike, get a disabled delete link after e-return
    /// generation and a confirmation prompt otherwise; no access-right check is made here.
    /// </summary>
    protected void rptrPartPayment_ItemDataBound(Object sender, RepeaterItemEventArgs e)
    {
        switch (e.Item.ItemType)
        {
            case ListItemType.Item:
                {
                    LinkButton lb = (LinkButton)e.Item.FindControl("lnkDelete");
                    if (hdnIsEReturnGenerated.Value == "Y")
                    {
                        lb.Enabled = false;
                    }
                    else
                    {
                        lb.Attributes.Add("onclick", "javascript:return confirm('Are you sure you want to delete the record ?')");

                    }
                    break;
                }
            case ListItemType.AlternatingItem:
                {
                    LinkButton lb = (LinkButton)e.Item.FindControl("lnkDelete");
                    if (hdnIsEReturnGenerated.Value == "Y")
                    {
                        lb.Enabled = false;
                    }
                    else
                    {
                        lb.Attributes.Add("onclick", "javascript:return confirm('Are you sure you want to delete the record ?')");

                    }
                    break;
                }
        }
    }
    protected void ddlPPQuarter_SelectedIndexChanged(Object sender, EventArgs e)
    {
        // The challan serial box is usable only once a quarter other than the first entry is
        // chosen.
        txtPPChallanSlNo.Enabled = ddlPPQuarter.SelectedIndex > 0 ? true : false;
        PrepareAutoCompleteParameterList();
        // Changing the quarter clears the selected challan and every challan field, because the
        // earlier challan may belong to a different quarter.
        hdnChallanID.Value = "-1";
        txtPPChallanSlNo.Text = string.Empty;
        txtPPChallanNo.Text = string.Empty;
        txtPPChallanDate.Text = string.Empty;
        txtPPChallanIncomeTax.Text = string.Empty;
        txtPPChallanEduCess.Text = string.Empty;
        txtPPChallanSurcharge.Text = string.Empty;
        txtPPChallanTotalAmount.Text = string.Empty;
    }
    protected void btnReport_Click(object sender, EventArgs e)
    {
        // Opens the report view with both date filters blank.
        txtFromDate.Text = "";
        txtToDate.Text = "";
        mvDeduction.ActiveViewIndex = 3;
    }

    protected void btnPreview_Click(object sender, EventArgs e)
    {
        string reportArgs = "";

        if (this.Page != null)
        {
            // A fresh random key per preview encrypts the report name and each argument, so the
            // ReportViewer URL carries only encrypted values.
            SecureRandom rnd = new SecureRandom();
            string randomkey = rnd.GetRandomKey();

            reportArgs =
                    "formID=" + BasePage.Encrypt_Query_String_Others(((int)_formType).ToString(), randomkey, false) +
                   "&fromDate=" + BasePage.Encrypt_Query_String_Others(txtFromDate.Text.Trim(), randomkey, false) +
                    "&toDate=" + BasePage.Encrypt_Query_String_Others(txtToDate.Text.Trim(), randomkey, false);

            // The report opens in a browser window named 'Reports' through a startup script, so
            // the current page stays in place.
            ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "OpenReport",
                        "window.open('../ReportViewer/ReportViewer.aspx?rpt=" + BasePage.Encrypt_Query_String_Others("DeductionDetails", randomkey, false) + "&" + reportArgs + "','Reports');", true);
        }
    }


    protected void btnDailyReportPreview_Click(object sender, EventArgs e)
    {
        // For report type "2" the handler first asks whether a flat file was already generated for
        // this branch, form, quarter and date (txtDate parsed with Convert.ToDateTime).
        if (hdnReportType.Value == "2")
        {
            DeductionFacade df = new DeductionFacade();
            bool isGenerated = df.IsFlatFileGenerated(Convert.ToInt32(SessionHelper.Current.SelectedBranchID), (int)_formType, (int)_quarter, Convert.ToDateTime(txtDate.Text));
            if (isGenerated)
            {
                // If it was, the client script GenerateCBSFile runs instead of building the report
                // on the server; otherwise, and for every other report type, CreateDailyReport
                // runs directly.
                ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "confirm", "JavaScript:GenerateCBSFile();", true);
            }
            else
                CreateDailyReport();
        }
        else
            CreateDailyReport();
    }
    #endregion
}
