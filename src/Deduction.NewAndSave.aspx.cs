/*
 * Lets a user enter, edit and save deduction records for one branch, form type (Form24, Form26,
 * Form27 or Form27E) and quarter. CheckeReturnStatus works out the branch and puts the page into
 * view-only or edit mode, depending on whether an e-return already exists. btnNew_Click resets the
 * form through ClearAllFieldsForNewRecordEntry. btnSave_Click runs a long chain of checks, each of
 * which shows an alert and returns early, then saves, reloads the grid, writes audit entries and
 * clears the form. State is carried between postbacks in hidden fields, which use "-1" or "0" to
 * mean nothing is selected, and in ViewState keys that keep the values of the record loaded for
 * editing.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Jalsano.Framework;
using Jalsano.TDS.BusinessLayer.Facade;
using Jalsano.TDS.BusinessObjects;
using Jalsano.WebLicense;
using System.Data;
using ApplicationHelper = Jalsano.ApplicationHelper;
using System.Web.SessionState;
using System.ComponentModel;
using AjaxControlToolkit;

public partial class Deduction_Deduction : BasePage, IRequiresSessionState, ICallbackEventHandler
{
    #region Properties

    /// <summary>
    /// Typed access to the page's master as SaralTDS; the cast throws InvalidCastException if
    /// MasterPage holds another type.
    /// </summary>
    public SaralTDS Master
    {
        get { return ((SaralTDS)(this.MasterPage)); }
    }
    #endregion
    /// <summary>
    /// Picks the branch to test, with later rules overriding earlier ones: the parent branch, then
    /// the HO branch, then the vendor branch, then ST27QBranchID for Form27. For example, on Form27
    /// with ST27QBranchID 12, branch 12 is used even if the A/B rule chose the parent branch. The
    /// method then switches the page between read-only and editable.
    /// </summary>
    private void CheckeReturnStatus()
    {
        int iBranchID = Convert.ToInt32(SessionHelper.Current.SelectedBranchID);
        // Under the A/B concept, a branch that is not IsBranchZORO and has no HO branch id reads
        // its data through its parent branch.
        if (ABConcept && !IsBranchZORO && hoBranchID == 0) { iBranchID = Convert.ToInt32(SessionHelper.Current.ParentBranchID);}
        // Following else if is added to Handle HO branch code selected data in case of A/B Concept
        else if (hoBranchID > 0 && hoBranchID != SessionHelper.Current.SelectedBranchID && _formType == FormType.Form24)
        {
            // FindIndex returns -1 when no branch has HoBranchCode, and indexing the list with -1
            // throws ArgumentOutOfRangeException.
            iBranchID = branch[branch.FindIndex(item => item.Code == HoBranchCode)].ID;
        }

        if (ABConcept && isVendorClick && _formType == FormType.Form26)
        {
            iBranchID = VendorBranchID;
        }
        if (ST27QBranchID != 0 && _formType == FormType.Form27)
        {
            iBranchID = ST27QBranchID;
        }
        CommonFacade _commonfacade = new CommonFacade();
        // If a regular or correction return exists for this branch, form and quarter, every entry
        // button is disabled and a view-only note is shown.
        if (_commonfacade.IsEReturnGenerated(iBranchID, ((int)_formType), ((int)_quarter)))
        {

            lblNote.Visible = true;
            lblNote.Text = "Note : Regular / Correction return filed . Data can only be viewed.";
            btnNew.Enabled = false;
            btnSave.Enabled = false;
            btnPPNew.Enabled = false;
            btnPPSave.Enabled = false;
            btnBranchInput.Enabled = false;
            // btnSave_Click reads this "Y" at its end to keep Save disabled after a postback.
            hdnIsEReturnGenerated.Value = "Y";
        }
        else
        {
            lblNote.Visible = false;
            lblNote.Text = "";

            btnNew.Enabled = true;
            btnPPNew.Enabled = true;
            btnPPSave.Enabled = true;

            // Branch input is allowed only when the value GetQuarter returns is at least the
            // integer value of _quarter.
            btnBranchInput.Enabled = GetQuarter() >= ((int)_quarter);
            hdnIsEReturnGenerated.Value = "N";

            LoadDefaultSetting();
        }


    }
    protected void btnNew_Click(object sender, EventArgs e)
    {
        // A new record is just the form reset to its blank state.
        ClearAllFieldsForNewRecordEntry();
    }
    /// <summary>
    /// Resets the form to a blank new entry. "-1" in the id fields means no record is selected, and
    /// btnSave_Click treats hdnDeductionID "-1" as a new deduction and hdnPartPaymentID "-1" as not
    /// a part payment.
    /// </summary>
    private void ClearAllFieldsForNewRecordEntry()
    {
            hdnSearch.Value = "0";
            hdnIsSearchActive.Value = "0";
            hdnIsPartPaymentActive.Value = "0";
            hdnIsInvolvedInPP.Value = "-1";
            hdnEntryType.Value = "0";
            hdnDeductionID.Value = "-1";
            hdnDeducteeID.Value = "-1";
            hdnIsValidPAN.Value = "-1";
            hdnPartPaymentID.Value = "-1";
            hdnChallanID.Value = "-1";
            hdnLinkID.Value = "-1";
            // The entry type ends as "1", which btnSave_Click's forceSave treats as a normal entry
            // for branches that are not IsBranchZORO.
            hdnEntryType.Value = "1";

            txtSerialNo.Text = string.Empty;
            txtName.Text = string.Empty;

        ddlSection.Enabled = true;
        ddlSection.SelectedIndex = -1;
        txtAmountOfPayment.Text = string.Empty;
        txtAmtCashDrawn.Text = string.Empty;
        txtCreditedDate.Text = string.Empty;

        // For Form24 the IT rate, tax deducted rate and book entry values are kept across new
        // entries.
        if (_formType != FormType.Form24)
        {
            txtITRate.Text = string.Empty;
            txtTaxDeductedRate.Text = string.Empty;
            chkBookEntry.Checked = false;
        }
        txtIncomeTaxAmount.Text = string.Empty;
        txtPaymentMade.Text = string.Empty;

        txtSurchargeRate.Text = string.Empty;
        txtSurchargeAmount.Text = string.Empty;
        txtEduCessRate.Text = string.Empty;
        txtEduCessAmount.Text = string.Empty;
        chkEdit.Checked = false;
        chkSecEdit.Checked = false;
        txtTaxDeducted.Text = string.Empty;
        txtTaxDedDate.Text = string.Empty;
        txtTaxDedDate.BackColor = System.Drawing.Color.White;
        ddlQuarter.SelectedIndex = -1;
        ddlQuarter.Enabled = false;
        txtChallanSlNo.Text = string.Empty;
        txtChallanSlNo.Enabled = false;
        txtChallanNo.Text = string.Empty;
        txtChallanDate.Text = string.Empty;
        txtTotalAmount.Text = string.Empty;
        ddlNonDeductionReason.SelectedIndex = 0;

        ddlDedNonRes.SelectedIndex = 0;
        ddlDedPerEstaIndia.SelectedIndex = 0;

        //Clear Search fields
        txtSearchName.Text = string.Empty;
        txtSearchAccNo.Text = string.Empty;
        txtSearchUniqueRefNo.Text = string.Empty;
        txtSearchPaidDateFrom.Text = string.Empty;
        txtSearchPaidDateTo.Text = string.Empty;
        txtSearchAmountFrom.Text = string.Empty;
        txtSearchAmountTo.Text = string.Empty;
        txtSrchTaxDeductedFrom.Text = string.Empty;
        txtSrchTaxDeductedTo.Text = string.Empty;
        txtSrchTaxDateFrom.Text = string.Empty;
        txtSrchTaxDateTo.Text = string.Empty;
        ddlSearchSection.SelectedIndex = -1;

        //Cleanup Part Payment
        chkPartPayment.Checked = false;
        chkPartPayment.Enabled = false;

        btnPartPayment.Enabled = false;

        txtName.Enabled = true;

        ddlSection.Enabled = true;
        txtAmountOfPayment.Enabled = true;
        txtCreditedDate.Enabled = true;
        txtIncomeTaxAmount.Enabled = true;
        txtSurchargeRate.Enabled = true;
        txtSurchargeAmount.Enabled = true;
        txtEduCessRate.Enabled = true;
        txtEduCessAmount.Enabled = true;
        chkEdit.Enabled = true;

        // When IsSYNORO is true the IT rate field keeps whatever enabled state it already had.
        if(!IsSYNORO) txtITRate.Enabled = true;

        txtTaxDeductedRate.Enabled = false;
        chkBookEntry.Enabled = true;

        txtTaxDeducted.Enabled = false;
        // The tax deducted date can be edited only when hdnIsVALLARA is "0".
        txtTaxDedDate.Enabled = (hdnIsVALLARA.Value == "0") ? true : false;

        txtEduCessAmount.Enabled = true;
        txtIncomeTaxAmount.Enabled = true;

        ddlQuarter.Enabled = true;
        txtChallanSlNo.Enabled = true;
        txtChallanNo.Enabled = false;
        txtChallanDate.Enabled = false;
        txtTotalAmount.Enabled = false;
        txtChallanSlNo.Enabled = true;

        btnPartPayment.Enabled = true;
        chkPartPayment.Enabled = true;


        ddlNonDeductionReason.Enabled = true;

        // Save is enabled according to the user's "Save" access on the module key for each form. A
        // formType that matches none of the four leaves btnSave as it was.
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

        ClearAllControls();
        // Branch input controls are reset only for forms other than Form24 and Form27E, and only
        // for IsBranchZORO branches that hold the branch input license.
        if (_formType != FormType.Form24 && _formType != FormType.Form27E && CheckLIcenseForBranchInput() && IsBranchZORO)
        {
            ClearBranchInputControls();
        }

        CheckLicenseForIB();
        // These keys hold the values of a record loaded for edit. btnSave_Click compares "name"
        // and logs "serialno" for audits, so clearing them stops a new entry from being audited
        // against an old record.
        ViewState["name"] = null;
        ViewState["pan"] = null;
        ViewState["serialno"] = null;
        ViewState["paidamt"] = null;
        ViewState["paiddate"] = null;
        ViewState["tdsamt"] = null;
        ViewState["tdsdate"] = null;
        // btnSave_Click compares this value with ddlQuarter's selected index to detect that a
        // challan was unlinked.
        hdnChallanQuarter.Value = "0";
        rwNote.Visible = false;

        AdditionalAcInfo.Visible = false;
        SubAdditionalAcInfo.Visible = false;
        rowAccNo.Visible = false;
        rowCorrRequest.Visible = false;
        trAmtCashDrawn.Visible = false;
    }
    /// <summary>
    /// Validates and saves one deduction. Every failed check alerts and returns before anything is
    /// saved, and those returns skip the form clearing at the end, so the user's input stays on the
    /// page.
    /// </summary>
    protected void btnSave_Click(object sender, EventArgs e)
    {
        int intBranchID = Convert.ToInt32(SessionHelper.Current.SelectedBranchID); // Do not change refer to save click code for more info
        // A vendor record under IsSYNORO is saved against the vendor's branch, and ST27QBranchID
        // then overrides both for Form27.
        if(IsSYNORO && isVendorClick) { intBranchID = VendorBranchID; }
        if (ST27QBranchID != 0 && _formType == FormType.Form27)
        {
            intBranchID = ST27QBranchID;
        }
        // Vendor data can be changed only while the selected branch is the vendor's own branch.
        if(IsSYNORO && isVendorClick && Convert.ToInt32(SessionHelper.Current.SelectedBranchID) != VendorBranchID) { ShowAlertMessage("Modification is not allowed for Vendor Data."); return;}

        // Non-super-admins cannot change records of entry type "4" when the
        // Advanced_28AS_Reconciliation feature is licensed for the current financial year.
        if (!SessionHelper.Current.AuthenticationService.AuthenticatedUser.IsSuperAdmin && hdnEntryType.Value == "4" && ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.Advanced_28AS_Reconciliation])
        {
            ShowAlertMessage("Modification is not allowed for HO imported data.");
            return;
        }


        //General Validations
        if (ddlQuarter.SelectedValue != "-1")
        {
            // The challan checks in this block run only when a challan quarter is selected, that
            // is, any value other than "-1".
            if (!SessionHelper.Current.AuthenticationService.AuthenticatedUser.IsSuperAdmin)
            {
                if (hdnIsAutoGenChallan.Value == "1")
                {
                    //This will generate when user link deduction with
                    // these Challan to add Challan Entries.

                    ShowAlertMessage("Since the Selected Challan is AutoGenerated.\\nUser cannot Save it Manually.");
                    return;
                }
            }

            // An empty Tax Deducted field counts as 0 in this comparison with the challan total.
            if ((Convert.ToDouble(txtTaxDeducted.Text == string.Empty ? "0" : txtTaxDeducted.Text)) > Convert.ToDouble(txtTotalAmount.Text))
            {
                ShowAlertMessage("Tax Deducted is more than the Challan amount \\nfor Linking. So cannot Link deductions.");
                return;
            }

            // After LoadChallanAmount runs, hdnAvlChallanAmt is subtracted from the challan total
            // and replaced by the difference. For example, a total of 10000 and 6000 gives 4000.
            LoadChallanAmount();
            hdnAvlChallanAmt.Value = (Convert.ToDouble(txtTotalAmount.Text) - Convert.ToDouble(hdnAvlChallanAmt.Value)).ToString();

            if (hdnDeductionID.Value != "-1" && hdnTaxDeducted.Value != string.Empty)
            {
                // When an existing record is edited, its previously saved tax is added back so it
                // does not count against itself. For example, 4000 + 1500 = 5500, so a new tax of
                // up to 5500 passes.
                hdnAvlChallanAmt.Value = (Convert.ToDouble(hdnTaxDeducted.Value) + Convert.ToDouble(hdnAvlChallanAmt.Value)).ToString();
            }

            if ((Convert.ToDouble((txtTaxDeducted.Text == string.Empty ? "0" : txtTaxDeducted.Text))) > Convert.ToDouble(hdnAvlChallanAmt.Value))
            {
                ShowAlertMessage("Tax Deducted is more than the Challan amount \\nfor Linking. So cannot Link deductions.");
                return;
            }
        }
        if (_formType == FormType.Form24)
        {
            //Validated credited date against
            // EmploymentFrom & EmploymentTo.
            DataTable dt = null;
            bool isActive = false;

            // Fetches employment dates for the deductee. The first ten characters of each value
            // are parsed with Convert.ToDateTime, which uses the current culture, and a value
            // shorter than ten characters throws.
            dt = new DeductionFacade().GetEmployeeDetails(intBranchID, Convert.ToInt32(hdnDeducteeID.Value), isActive);
            if (dt.Rows.Count > 0)
            {
                string employmentFromText = dt.Rows[0]["EMPLOYMENTFROM"].ToString();
                employmentFromText = employmentFromText.Substring(0, 10);
                DateTime dtEmploymentFrom = Convert.ToDateTime(employmentFromText);

                string employmentToText = dt.Rows[0]["EMPLOYMENTTO"].ToString();
                employmentToText = employmentToText.Substring(0, 10);
                DateTime dtEmploymentTo = Convert.ToDateTime(employmentToText);

                // The range is inclusive, so a credited date equal to the employment from or to
                // date passes.
                if (Convert.ToDateTime(txtCreditedDate.Text) < dtEmploymentFrom || Convert.ToDateTime(txtCreditedDate.Text) > dtEmploymentTo)
                {
                    ShowAlertMessage("Tax Paid/Credited Date should be within Employement From Date and Employement To Date.");
                    return;
                }
            }

        }

        // The section's rate is the baseline for the rate checks below, and it may be lowered to 1
        // for section value "8".
        double sectionRate = new DeductionFacade().GetTaxRate(Convert.ToInt16(ddlSection.SelectedValue));

        string lockedMonths = string.Empty;
        // The return value of IsQuarterLocked is not used, and hdnIsQuarterLocked is checked
        // further down.
        IsQuarterLocked();
        if (hdnIsDRAROVIO.Value == "1" && !SessionHelper.Current.AuthenticationService.AuthenticatedUser.IsSuperAdmin)
        {
            // Locked months are looked up only for non-super-admins when hdnIsDRAROVIO is "1".
            // Otherwise lockedMonths stays empty, the Contains test below is false, and the save
            // goes on.
            lockedMonths=IsMonthLocked();
        }
        // Formatting with "MMM/dd/yyyy" and keeping the first three characters gives the month
        // abbreviation, such as "Apr" for a date in April. That abbreviation is looked for as a
        // substring of lockedMonths.
        if (!lockedMonths.Contains(Convert.ToDateTime(txtCreditedDate.Text).ToString("MMM/dd/yyyy").Substring(0, 3)))
        {
            if (hdnIsQuarterLocked.Value != "1")
            {
                //Validating the autogenerated deduction of TDS Challan Upload
                if (new DeductionFacade().IsAutoGeneratedDeduction(intBranchID, (int)_formType, (int)_quarter, Jalsano.Framework.Common.ConvertToInt(hdnPartPaymentID.Value)) && !SessionHelper.Current.AuthenticationService.AuthenticatedUser.IsSuperAdmin && e != null)
                {
                    //Send confirmation for the modification attempt
                    if (ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.Advanced_27EQ_13A_Form])
                    {
                        // With the 27EQ 13A feature, the browser is asked to confirm through
                        // ConfirmEdit and nothing is saved now. If neither challan feature is
                        // licensed, the edit is refused. If either one is licensed, the save goes
                        // on.
                        ScriptManager.RegisterClientScriptBlock(this, GetType(), "", "ConfirmEdit();", true);
                        return;
                    }
                    else if (!(ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.Advanced_TDSChallan] || ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.Advanced_IncomeTaxChallan]))
                    {
                        ShowAlertMessage("Since the Deduction is linked with Auto-generated Challan.\\n Cannot Edit Record");
                        return;
                    }
                }
                if (!SessionHelper.Current.AuthenticationService.AuthenticatedUser.IsSuperAdmin )
                {
                    // This check applies to non-super-admins even when no challan quarter is
                    // selected, but only under the Advanced_AutoGenChallan license.
                    if (hdnIsAutoGenChallan.Value == "1" && ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.Advanced_AutoGenChallan])
                    {
                        //This will generate when user link deduction with
                        // these Challan to add Challan Entries.

                        ShowAlertMessage("Since the Selected Challan is AutoGenerated.\\nUser cannot Save it Manually.");
                        return;
                    }
                }

                //Validating the modification of Part-Payment
                if (chkPartPayment.Checked)
                {
                    // A part payment's tax parts cannot go below what is already allocated. For
                    // example, with 500 income tax already allocated, entering 400 is rejected.
                    PartPaymentAmount _partpayamount = new DeductionFacade().GetPartPaymentAmountTotals(intBranchID, (int)_formType, (int)_quarter, Jalsano.Framework.Common.ConvertToInt(hdnPartPaymentID.Value));
                    if (Jalsano.Framework.Common.ConvertToDouble(txtIncomeTaxAmount.Text) < _partpayamount.IncomeTax)
                    {
                        ShowAlertMessage("Income Tax cannot be less than " + _partpayamount.IncomeTax);
                        return;
                    }
                    if (Jalsano.Framework.Common.ConvertToDouble(txtSurchargeAmount.Text) < _partpayamount.Surcharge)
                    {
                        ShowAlertMessage("Surcharge cannot be less than " + _partpayamount.Surcharge);
                        return;
                    }
                    if (Jalsano.Framework.Common.ConvertToDouble(txtEduCessAmount.Text) < _partpayamount.EducationCess)
                    {
                        ShowAlertMessage("Education Cess cannot be less than " + _partpayamount.EducationCess);
                        return;
                    }
                }

                // Section 194LC is accepted only when the deductor's category code is "M" or "K".
                if (ddlSection.SelectedItem.Text.Contains("194LC"))
                {
                    string category;
                    category = new DeductorFacade().GetDeductorDetail(intBranchID, (int)_formType, _quarter).CategoryCode;
                    if (category != "M" && category != "K")
                    {
                        ShowAlertMessage("Section code 194LC is allowed only for deductor category \"Company\" and  \"Branch/Division of company\".");
                        return;
                    }
                }

                if (_formType != FormType.Form24 && IsSYNORO)
                {
                    // For section value "8", the status letter is read four characters after the
                    // first '-'. For "X-ABCP...", IndexOf gives 1, so index 5 holds "P" and the
                    // rate drops to 1. With no '-', index 3 is read.
                    if (ddlSection.SelectedValue == "8" && txtName.Text != string.Empty)
                    {
                        if (txtSerialNo.Text == string.Empty)
                        {
                            string panStatus = txtName.Text.Substring(txtName.Text.IndexOf('-') + 4, 1);
                            if (panStatus == "P" || panStatus == "H")
                            {
                                sectionRate = 1;
                            }
                        }
                        else if (hdnPAN.Value != string.Empty && hdnIsValidPAN.Value == "1")
                        {
                            string panStatus = hdnPAN.Value.Substring(hdnPAN.Value.IndexOf('-') + 4, 1);
                            if (panStatus == "P" || panStatus == "H")
                            {
                                sectionRate = 1;
                            }
                        }
                    }

                    // With an invalid ("0") or unchecked ("-1") PAN, a rate below the section rate
                    // needs a non-deduction reason other than "0".
                    if (hdnIsValidPAN.Value == "0" || hdnIsValidPAN.Value == "-1")
                    {
                        if (Jalsano.Framework.Common.ConvertToDouble(txtITRate.Text) < sectionRate && ddlNonDeductionReason.SelectedValue == "0")
                        {
                            ShowAlertMessage("Since specified Income tax rate is less than the actual rate to be deducted.\\n Specify Remarks for Deduction");
                            return;
                        }
                    }

                    // With an invalid PAN, the rate must reach the higher of the section rate and
                    // 20. For example, section rate 10 with an entered 15 gives the 20% alert, and
                    // section rate 30 with an entered 25 gives the rate alert.
                    if (hdnIsValidPAN.Value == "0")
                    {
                        if (sectionRate > 20)
                        {
                            if (Jalsano.Framework.Common.ConvertToDouble(txtITRate.Text) < sectionRate)
                            {
                                ShowAlertMessage("Since specified Income tax rate is less than the actual rate to be deducted.\\n Specify Remarks for Deduction");
                                return;
                            }
                        }
                        else if (Jalsano.Framework.Common.ConvertToDouble(txtITRate.Text) < 20)
                        {
                            ShowAlertMessage("Since Deductee is having invalid PAN structure,TDS has to be deducted at the rate of 20% and above.");
                            return;
                        }
                    }
                }

                // Reasons "1" and "2" cannot be used for a deductee whose PAN is invalid, whatever
                // the form.
                if (hdnIsValidPAN.Value == "0")
                {
                    if (ddlNonDeductionReason.SelectedValue == "1" || ddlNonDeductionReason.SelectedValue == "2")
                    {
                        ShowAlertMessage("Deductee is not having Valid PAN. \\'" + ddlNonDeductionReason.SelectedItem.Text + "\\' cannot be set.");
                        return;
                    }
                }

                // && binds tighter than ||, so this is true for FY 2015 quarters after Quarter2 or
                // for any later year.
                if (Jalsano.Framework.Common.ConvertToInt(SessionHelper.Current.FinYear) == 2015 && (int)_quarter > (int)Jalsano.Framework.Quarter.Quarter2 || Jalsano.Framework.Common.ConvertToInt(SessionHelper.Current.FinYear) > 2015)
                {
                    if (txtCertNo.Text.Trim().Length > 0 && ddlNonDeductionReason.SelectedValue == "2" && _formType == FormType.Form26)
                    {

                        // The PAN is taken as the last ten characters of txtName, and an empty
                        // serial is sent as 0. The final argument is 3 for late FY 2015 quarters
                        // and 1 for later years.
                        int uinCheck = new DeductionFacade().CheckFor15Gor15HUnique(intBranchID, txtCertNo.Text, txtName.Text.Substring(txtName.Text.Length - 10, 10), txtSerialNo.Text.Trim() != string.Empty ? Jalsano.Framework.Common.ConvertToInt(txtSerialNo.Text.Trim()) : 0, Jalsano.Framework.Common.ConvertToInt(SessionHelper.Current.FinYear) == 2015 && (int)_quarter > (int)Jalsano.Framework.Quarter.Quarter2 ? 3 : Jalsano.Framework.Common.ConvertToInt(SessionHelper.Current.FinYear) > 2015 ? 1 : 0);

                        // Only -1 and -2 stop the save; any other result lets it continue.
                        if (uinCheck < 0)
                        {
                            if (uinCheck == -1)
                            {
                                ShowAlertMessage("UIN already exists for this Deductee/Vendor.\\nUse \"Get UIN\" for fetching the number.");
                                return;
                            }
                            if (uinCheck == -2)
                            {

                                ShowAlertMessage("Given 15G/15H UIN is already assigned for different Deductee Master.");
                                return;
                            }
                        }
                    }
                }
                else
                {
                    // Before that period, a UIN with reason "2" on Form26 is rejected.
                    if (txtCertNo.Text.Trim().Length > 0 && ddlNonDeductionReason.SelectedValue == "2" && _formType == FormType.Form26)
                    {
                        ShowAlertMessage("For \"NO DEDUCTION U/S 197A\", 15G/15H UIN is not required.\\nIt is applicable from FY 2015-16 Q3.");
                        return;
                    }
                }

                // Under Budgeting, a non-admin cannot add a new record for a month that already
                // has challan deductions. The month is the second '/' part of the credited date,
                // so "15/04/2016" gives 4.
                if (ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.Budgeting])
                {
                    //Added for development on date 10-06-2016
                    bool _Isadmin = SessionHelper.Current.AuthenticationService.AuthenticatedUser.IsSuperAdmin;
                    if (_Isadmin == false && hdnDeductionID.Value == "-1")
                    {
                        string[] dateParts = txtCreditedDate.Text.Split('/');
                        int _returnvalue = new DeductionFacade().GetChallanDeductionsMadeforMonth(Convert.ToInt32(dateParts[1]));
                        if (_returnvalue > 0)
                        {
                            ShowAlertMessage("Challan payment has been done for the month payment is being entered.\\nNew details cannot be entered.\\nContact your Tax Cell in this regard.");
                            return;
                        }
                    }

                }



                // Under the 27EQ 13A feature, non-admins cannot manually create new 15G/15H
                // (reason "2") Form26 entries.
                if (ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.Advanced_27EQ_13A_Form] && !(SessionHelper.Current.AuthenticationService.AuthenticatedUser.IsSuperAdmin) && hdnDeductionID.Value == "-1" && ddlNonDeductionReason.SelectedValue == "2" && _formType == FormType.Form26)
                {
                    ShowAlertMessage("Manual entry of 15G/15H entry is not allowed as it is uploaded centrally");
                    return;
                }



                bool forceSave = !CheckLIcenseForBranchInput() || // As at HO, it is already done
                        (!IsBranchZORO && (hdnEntryType.Value == "1" || hdnEntryType.Value == "4")) || // In normal case
                        IsExcludeChallan;
                // SaveDeductionDetail returns "-2" or "-1" on failure. Any other value is treated
                // as success and passed to ShowReport. The grid reloads before these results are
                // checked.
                string returnValue = SaveDeductionDetail(forceSave);
                // The search is cleared only for whole deductions, not for part payments.
                if (hdnPartPaymentID.Value == "-1")
                {
                    hdnSearch.Value = "0";
                    hdnIsSearchActive.Value = "0";
                    ClearSearch();
                }
                // The grid reloads at the page index and page size kept in hidden fields, so the
                // user stays on the same page.
                int pageIndex = Convert.ToInt32(selectedPageIndex.Value);
                int pageSize = Convert.ToInt32(selectedPageSize.Value);
                LoadDeductions(pageIndex, pageSize);
                UpdateStatus(pageIndex, totalRowCount, pageSize);

                CheckLicenseForIB();
                if (returnValue == "-2")
                {
                    ShowAlertMessage("Selected Report Payment record is deleted by Branch.\\nCannot save the record."); return;
                }
                else if (returnValue == "-1")
                {
                    ShowAlertMessage("Saving Failed.");
                    return;
                }
                else if (FindString("µDEDNAMEUPDµ") && hdnPartPaymentID.Value != "-1")
                {
                    if (ABConcept && ddlNonDeductionReason.SelectedValue != "1")
                    {
                        // Under A/B, unless the reason is "1", the record is read from
                        // hdnNewBranchIDAB when that is not "0", and from the save branch
                        // otherwise.
                        Deduction deduction = new DeductionFacade().GetDeductionDetailOnPartPaymentID(hdnNewBranchIDAB.Value != "0" ? Convert.ToInt32(hdnNewBranchIDAB.Value) : intBranchID, ((int)_formType), (int)_quarter, Jalsano.Framework.Common.ConvertToInt(hdnPartPaymentID.Value));
                        if (Convert.ToString(ViewState["name"]) != deduction.DeducteeName && ViewState["name"] != null)
                        {
                            new DeductorFacade().SaveDataAudit("DEDNAMEUPD", SessionHelper.Current.AuthenticationService.AuthenticatedUser.UserID, "Deduction name changed from " + ViewState["name"].ToString() + " to " + txtName.Text + ",Serial No:" + ViewState["serialno"].ToString() + ",Form Id:" + (int)_formType + ",Quarter:" + (int)_quarter, intBranchID);
                        }
                    }
                    else
                    {
                        Deduction deduction = new DeductionFacade().GetDeductionDetailOnPartPaymentID(intBranchID, ((int)_formType), (int)_quarter, Jalsano.Framework.Common.ConvertToInt(hdnPartPaymentID.Value));
                        if (Convert.ToString(ViewState["name"]) != deduction.DeducteeName && ViewState["name"] != null)
                        {
                            new DeductorFacade().SaveDataAudit("DEDNAMEUPD", SessionHelper.Current.AuthenticationService.AuthenticatedUser.UserID, "Deduction name changed from " + ViewState["name"].ToString() + " to " + txtName.Text + ",Serial No:" + ViewState["serialno"].ToString() + ",Form Id:" + (int)_formType + ",Quarter:" + (int)_quarter, intBranchID);
                        }
                    }
                }
                // A detail-change audit is written only when a record had been loaded, shown by
                // serialno being set.
                if (FindString("µDEDDETAILUPDµ") && ViewState["serialno"] != null)
                {
                    new DeductorFacade().SaveDataAudit("DEDDETAILUPD", SessionHelper.Current.AuthenticationService.AuthenticatedUser.UserID, "Deduction Detail Changed, Serial No:" + ViewState["serialno"].ToString() + ",Form Id:" + (int)_formType + ",Quarter:" + (int)_quarter, intBranchID);
                }
                // A changed challan quarter, compared as the selected index against
                // hdnChallanQuarter, is logged as an unlink.
                if (hdnChallanQuarter.Value != ddlQuarter.SelectedIndex.ToString() && FindString("µDEDCHADELµ") && ViewState["serialno"] != null)
                {
                    new DeductorFacade().SaveDataAudit("DEDCHADEL", SessionHelper.Current.AuthenticationService.AuthenticatedUser.UserID, "Deduction Challan Unlinked., Serial No:" + ViewState["serialno"].ToString() + ",Form Id:" + (int)_formType + ",Quarter:" + (int)_quarter, intBranchID);
                }
                ShowAlertMessage("Record Saved successfully.");
                // Resetting the id makes the next save create a new record.
                hdnDeductionID.Value = "-1";
                if (_formType != FormType.Form24 && CheckLIcenseForBranchInput() && IsBranchZORO && _formType != FormType.Form27E)
                {
                    // Branch input forms show the report for the saved result before their inputs
                    // are cleared.
                    ShowReport(returnValue, true);
                    ClearBranchInputControls();
                }

            }
            else
            {
                CheckLicenseForIB();
                ShowAlertMessage("Quarter is locked. Cannot save deduction.");
            }
        }
        else if (lockedMonths.Contains(Convert.ToDateTime(txtCreditedDate.Text).ToString("MMM/dd/yyyy").Substring(0, 3)))
        {
            // The credited date's month is in the locked list.
            ShowAlertMessage("Month is locked.\\nCannot save deduction.\\n\\nContact administrator to modify records.");
        }
        // The flag set by CheckeReturnStatus keeps Save off for periods that already have a
        // return.
        if (hdnIsEReturnGenerated.Value == "Y")
        {
            btnSave.Enabled = false;
        }
        // This cleanup runs after a save and after a quarter or month lock, but not after any of
        // the early returns above.
        ClearAllControls();
        ClearBranchInputControls();
        ViewState["name"] = null;
        ViewState["pan"] = null;
        ViewState["serialno"] = null;
        ViewState["paidamt"] = null;
        ViewState["paiddate"] = null;
        ViewState["tdsamt"] = null;
        ViewState["tdsdate"] = null;
        rwNote.Visible = false;

        AdditionalAcInfo.Visible = false;
        SubAdditionalAcInfo.Visible = false;
        rowAccNo.Visible = false;
    }
}
