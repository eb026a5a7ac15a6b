using System;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Jalsano;
using Jalsano.TDS.BusinessLayer.Facade;
using Jalsano.TDS.BusinessObjects;
using Jalsano.Framework;
using Jalsano.WebLicense;
using AjaxControlToolkit;
using System.Net.Mail;

public partial class Deduction_Deduction : BasePage, IRequiresSessionState, ICallbackEventHandler
{
    #region Events

    /// <summary>
    /// Handles the Edit, View, Delete and Print commands raised by rptrDeduction rows. The
    /// correction-request row and the first challan-panel decision are made before the argument is
    /// checked, so they apply even when the argument is empty or not a positive ID.
    /// </summary>
    protected void rptrDeduction_ItemCommand(object source, RepeaterCommandEventArgs e)
    {
        #region Disable Paste
        // Holds the CorrectionRequest app setting, or stays empty when the key is absent. The Edit
        // path checks the key for null again before fetching a customer reference number, so a
        // missing key never triggers that lookup.
        string correctionRequest = "";
        if (ConfigurationManager.AppSettings["CorrectionRequest"] != null)
        {
            correctionRequest = ConfigurationManager.AppSettings["CorrectionRequest"];
            // The correction-request row appears only for a user who is not a super admin, when
            // the setting is anything other than "0" and lblNote already has text. The stored
            // customer reference is cleared so a value from a previously opened row is not carried
            // over; the Edit path fills it again.
            if (correctionRequest != "0" && !SessionHelper.Current.AuthenticationService.AuthenticatedUser.IsSuperAdmin && lblNote.Text != "")
            {
                rowCorrRequest.Visible = true;
                hdnCustReferenceNo.Value = "";
            }
        }
        #endregion
        ////Added on 14/07/2015 to check whether the Button Save should be enabled or not when Validate is performed
        hdnEnable.Value = "0";
        // The challan panel is hidden for VALLARA, or for a ZORO branch holding the branch-input
        // licence that is entering a manual row without excluded challans. It is recomputed at the
        // end once hdnEntryType is known for the clicked row.
        divChallanDetail.Visible = !(hdnIsVALLARA.Value == "1" || (CheckLIcenseForBranchInput() && (CheckLIcenseForBranchInput() == false || IsBranchZORO) && (!IsExcludeChallan && hdnEntryType.Value == "1")));
        // An empty command argument skips all command handling; only the setup above takes effect.
        if (e.CommandArgument.ToString() != "")
        {
            // Only a positive part-payment ID goes on to the command branches. Zero or a negative
            // value leaves the form as it is.
            if (Common.ConvertToInt(e.CommandArgument) > 0)
            {
                hdnPartPaymentID.Value = e.CommandArgument.ToString();
                hdnPartPaymentID.Value = (hdnPartPaymentID.Value == "") ? "-1" : hdnPartPaymentID.Value;
                // The row's entry-type label text is compared with "ManualEntry" to tell manual
                // rows from imported ones. That test drives hdnEntryType, the isKB locks and the
                // delete restrictions below.
                Label lblEntryType = (Label)e.Item.FindControl("lblEntryType");
                if (e.CommandName == "Edit" || e.CommandName == "View")
                {
                    // The branch used for the lookup starts as the selected branch and is then
                    // overridden in order. Under ABConcept, for a non-ZORO branch with no HO
                    // branch, the parent branch is used. For Form24, when an HO branch differs
                    // from the selected one, the branch list entry whose code equals HoBranchCode
                    // is used. A vendor click on Form26 gives VendorBranchID, and a 27Q party
                    // gives ST27QBranchID. Later overrides win. The HO lookup requires
                    // HoBranchCode to be in branch, because FindIndex returns -1 otherwise and the
                    // indexer would then throw.
                    int branchid = Convert.ToInt32(SessionHelper.Current.SelectedBranchID);
                    // Clearing the edit box makes the amount-field enabling below start from the
                    // locked state. Only the Edit command checks it again near the end.
                    chkEdit.Checked = false;

                    ////Get Parent Branch ID
                    if (ABConcept && !IsBranchZORO && hoBranchID == 0)
                        branchid = Convert.ToInt32(SessionHelper.Current.ParentBranchID);
                    else if (hoBranchID > 0 && hoBranchID != SessionHelper.Current.SelectedBranchID && _formType == FormType.Form24)
                        branchid = branch[branch.FindIndex(item => item.Code == HoBranchCode)].ID;

                    ////Vendor is clicked
                    if (ABConcept && isVendorClick && _formType == FormType.Form26)
                        branchid = VendorBranchID;

                    ////Party is clicked in 27Q
                    if (ST27QBranchID != 0 && _formType == FormType.Form27)
                        branchid = ST27QBranchID;

                    ////Get Deduction Detail
                    Deduction deduction = new DeductionFacade().GetDeductionDetailOnPartPaymentID(branchid, (int)_formType, (int)_quarter, Common.ConvertToInt(hdnPartPaymentID.Value));
                    // When no deduction is found, the form keeps its old values. The vendor-branch
                    // save check and the final challan-panel visibility still run.
                    if (deduction != null)
                    {
                        // Replaces the ID from the command argument with the part-payment ID
                        // stored on the record, so later saves and deletes use the record's own
                        // value.
                        hdnPartPaymentID.Value = deduction.PartPaymentID.ToString();
                        if (correctionRequest != "0" && ConfigurationManager.AppSettings["CorrectionRequest"] != null)
                        {
                            // Fetched by deductee ID, so every deduction of the same deductee
                            // shares the reference shown for correction requests.
                            hdnCustReferenceNo.Value = new DeductionFacade().GetCustReferenceNo(deduction.DeducteeID);
                        }
                        // The check for a branch other than this one (GetRTBranchCode) runs only
                        // under ABConcept or when the DEDUCTION_AMENDMENT feature is licensed for
                        // the session's financial year.
                        if (ABConcept || ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.DEDUCTION_AMENDMENT]) // Condition for AB Concept or R7.9G License having E-Return
                        {
                            if (deduction != null)
                            {
                                // A non-empty branch code shows the note row. For a branch code B
                                // and a manual entry, the message reads "Deduction is under B
                                // branch and manually entered."; for any other entry type it ends
                                // with "imported record.".
                                string BranchCode = new DeductionFacade().GetRTBranchCode(deduction.DeductionID);
                                String BranchMessage = (deduction.EntryType == (int)EntryType.ManualEntry) ? "manually entered." : "imported record.";

                                if (BranchCode.Length > 0) // If Deduction Amendment is Made from RT, show alert and don't let user to make changes
                                {
                                    rwNote.Visible = true;
                                    lblmsg.Text = "Deduction is under " + BranchCode + " branch and " + BranchMessage;
                                    // With the CITI_BANK_CUSTOMIZATION feature, a record whose
                                    // ADDITIONALFIELD2 is "1" gets a second line added to the same
                                    // note.
                                    if (ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.CITI_BANK_CUSTOMIZATION] && deduction.ADDITIONALFIELD2 == "1")
                                    {
                                        lblmsg.Text += "\nDeduction belongs to Senior Citizen";
                                    }
                                }
                            }
                        }
                        // Keeps the loaded deductee, serial number, amounts and dates in ViewState
                        // across postbacks, separate from whatever the user later types into the
                        // text boxes.
                        ViewState["name"] = deduction.DeducteeName;
                        ViewState["pan"] = deduction.DeducteePAN;
                        ViewState["serialno"] = deduction.DeductionSerialNo;
                        ViewState["paidamt"] = deduction.OriginalPaymentMade;
                        ViewState["paiddate"] = deduction.PaymentDate;
                        ViewState["tdsamt"] = deduction.OriginalTaxDeducted;
                        ViewState["tdsdate"] = deduction.DeductedDate;
                    }
                    if (deduction != null)
                    {
                        // Registers the client ShowDate call to run at page startup while the
                        // loaded record is displayed.
                        ScriptManager.RegisterStartupScript(Page, Page.GetType(), "ShowDate", "ShowDate();", true); // added on 16longdate-11-2009 to show calender control for edit

                        hdnDeductionID.Value = deduction.DeductionID.ToString();
                        hdnDeducteeID.Value = deduction.DeducteeID.ToString();
                        // "1" marks a deduction split into part payments and "-1" one that is not.
                        // The link and challan hidden fields are written only for rows without
                        // part payments, with a zero ID stored as "-1". For part-payment rows,
                        // those two fields keep whatever values they already held.
                        hdnIsInvolvedInPP.Value = (deduction.HasPartPaymentDetail) ? "1" : "-1";
                        if (!deduction.HasPartPaymentDetail)
                        {
                            hdnLinkID.Value = (deduction.DedChallanLinkID != 0) ? deduction.DedChallanLinkID.ToString() : "-1";
                            hdnChallanID.Value = (deduction.ChallanID != 0) ? deduction.ChallanID.ToString() : "-1";
                        }
                        hdnSectionID.Value = deduction.SectionID.ToString();

                        // Deductee details are reloaded for every form except Form24.
                        if (deduction.FormType != FormType.Form24)
                            GetDeducteeDetail(Common.ConvertToInt(hdnDeducteeID.Value));

                        txtSerialNo.Text = Convert.ToString(deduction.DeductionSerialNo);
                        // The name box combines name, deductee serial number and PAN. For example,
                        // name N, serial 12 and PAN P display as "N (12)-P".
                        txtName.Text = deduction.DeducteeName + " (" + deduction.DeducteeSerialNo + ")" + "-" + deduction.DeducteePAN;

                        // With FENNORIX on 26Q or 27Q the section list holds BGL code IDs, so the
                        // row is matched on BGLCodeID instead of SectionID.
                        ddlSection.SelectedIndex = (hdnIsFENNORIX.Value == "1" && (_formType == FormType.Form26 || _formType == FormType.Form27)) ? ddlSection.Items.IndexOf(ddlSection.Items.FindByValue(deduction.BGLCodeID.ToString())) : ddlSection.Items.IndexOf(ddlSection.Items.FindByValue(deduction.SectionID.ToString()));
                        // Code added on 06 March,2014 to check whether the Section selected is 194N after edit for Advisory
                        if (ddlSection.SelectedItem.Text.Contains("194N"))
                        {
                            // Only a section whose display text contains 194N shows the cash-drawn
                            // row and fills its amount. Any other section hides the row and leaves
                            // that text box as it was.
                            trAmtCashDrawn.Visible = true;
                            txtAmtCashDrawn.Text = ExtMetClass.FormatString(Convert.ToString(deduction.AmtCashDrawn));
                        }
                        else
                        {
                            trAmtCashDrawn.Visible = false;
                        }
                        // Code end

                        txtAmountOfPayment.Text = ExtMetClass.FormatString(Convert.ToString(deduction.OriginalPaymentMade));
                        // Dates are written as dd/MM/yyyy, the same format used when comparing
                        // against Common.DefaultDate below.
                        txtCreditedDate.Text = deduction.PaymentDate.ToString("dd/MM/yyyy");

                        txtIncomeTaxAmount.Text = ExtMetClass.FormatString(Convert.ToString(deduction.OriginalIncomeTax));

                        // Hidden copies of the original amounts, formatted the same way as the
                        // visible boxes. They keep the loaded figures even after the user edits
                        // the text boxes.
                        hdnPaymentMade.Value = ExtMetClass.FormatString(Convert.ToString(deduction.OriginalPaymentMade));
                        hdnIT.Value = ExtMetClass.FormatString(Convert.ToString(deduction.OriginalIncomeTax));
                        hdnSur.Value = ExtMetClass.FormatString(Convert.ToString(deduction.OriginalSurcharge));
                        hdnEduCess.Value = ExtMetClass.FormatString(Convert.ToString(deduction.OriginalEducationCess));
                        hdnTaxDeducted.Value = ExtMetClass.FormatString(Convert.ToString(deduction.OriginalTaxDeducted));

                        txtSurchargeRate.Text = ExtMetClass.FormatString(Convert.ToString(deduction.SurchargeRate));
                        txtSurchargeAmount.Text = ExtMetClass.FormatString(Convert.ToString(deduction.OriginalSurcharge));
                        txtEduCessRate.Text = ExtMetClass.FormatString(Convert.ToString(deduction.EducationCessRate));
                        txtEduCessAmount.Text = ExtMetClass.FormatString(Convert.ToString(deduction.OriginalEducationCess));
                        chkEdit.Checked = false;
                        // A creation date equal to Common.DefaultDate is shown as blank instead of
                        // the placeholder date.
                        lblCreatedOn.Text = (deduction.CreatedOn == Common.DefaultDate) ? "" : deduction.CreatedOn.ToString("dd/MM/yyyy");
                        // The account-number header follows feature priority.
                        // CITI_BANK_CUSTOMIZATION shows "TDS BGL Code : ". Otherwise ADD_INFO
                        // shows "Addl.Info. : ", or hides the row when AdditionalField1 is empty.
                        // With neither feature, the header is "Acc No. : ".
                        if (showAccNo)
                        {
                            rowAccNo.Visible = true;
                            #region ID 45

                            if (ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.CITI_BANK_CUSTOMIZATION])
                            {
                                lblAccNoHeader.Text = "TDS BGL Code : ";
                            }
                            else if (ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.ADD_INFO])
                            {
                                if (deduction.AdditionalField1.ToString().Length > 0)
                                    lblAccNoHeader.Text = "Addl.Info. : ";
                                else
                                    rowAccNo.Visible = false;

                            }
                            else
                            {
                                lblAccNoHeader.Text = "Acc No. : ";
                            }

                            #endregion
                            // The label is filled even when the ADD_INFO branch has hidden the
                            // row, so its text matches the record either way.
                            lblAccNo.Text = deduction.AdditionalField1.ToString();

                            // When ADD_INFO_WITH_BANKADROLE is licensed, it takes precedence over
                            // CITI_BANK_CUSTOMIZATION for the additional account block. It shows
                            // both the customer ID and the transaction sequence number as URN.
                            if (ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.ADD_INFO_WITH_BANKADROLE])
                            {
                                #region Additional Info With BankAdrole

                                // Any exception while filling the block hides the block instead of
                                // aborting the page.
                                try
                                {
                                    // Form24 never shows the additional account block.
                                    if (_formType != FormType.Form24)
                                    {
                                        AdditionalAcInfo.Visible = true;
                                        SubAdditionalAcInfo.Visible = true;

                                        lblCustomerIDHead.Text = "Customer ID : ";
                                        lblCustomerID.Text = deduction.ReferenceNo.ToString();
                                        lblURN.Text = deduction.TRANSACTIONSEQNO.ToString();
                                    }
                                    else
                                        AdditionalAcInfo.Visible = false;
                                }
                                catch { AdditionalAcInfo.Visible = false; }

                                #endregion
                            }
                            else
                            {
                                // Without BANKADROLE, the CITI_BANK_CUSTOMIZATION feature shows
                                // only the transaction sequence number, labelled as the TDS
                                // account number, and keeps the sub-block hidden.
                                if (ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.CITI_BANK_CUSTOMIZATION])
                                {
                                    #region Bank Customization

                                    try
                                    {
                                        if (_formType != FormType.Form24)
                                        {
                                            AdditionalAcInfo.Visible = true;
                                            SubAdditionalAcInfo.Visible = false;

                                            lblCustomerIDHead.Text = "TDS Acc No. : ";
                                            lblCustomerID.Text = deduction.TRANSACTIONSEQNO.ToString();
                                        }
                                        else
                                            AdditionalAcInfo.Visible = false;
                                    }
                                    catch { AdditionalAcInfo.Visible = false; }

                                    #endregion
                                }
                            }
                        }

                        // Income-tax rate, tax-deducted rate and book entry exist only on
                        // non-Form24 forms, so Form24 leaves these boxes untouched.
                        if (deduction.FormType != FormType.Form24)
                        {
                            txtITRate.Text = ExtMetClass.FormatString(Convert.ToString(deduction.IncomeTaxRate));
                            txtTaxDeductedRate.Text = ExtMetClass.FormatString(Convert.ToString(deduction.TaxDeductedRate));
                            chkBookEntry.Checked = deduction.BookEntry;
                        }
                        // Form27E also loads the purchase value and certificate date; a zero value
                        // and the default date both display as blank.
                        if (_formType == FormType.Form27E)
                        {
                            txtTotalValueOfPurchase.Text = (deduction.ValueOfPurchase > 0) ? deduction.ValueOfPurchase.ToString() : "";
                            txtCertDate.Text = (deduction.CertDate == Common.DefaultDate) ? "" : Convert.ToDateTime(deduction.CertDate).ToString("dd/MM/yyyy");
                            #region AY2017_18
                            // The non-resident and permanent-establishment fields apply only from
                            // FinYear 2017 onward.
                            if (Convert.ToInt32(SessionHelper.Current.FinYear) >= 2017)
                            {
                                // FindByValue returns null for a value not in the list, and
                                // IndexOf then returns -1. Setting SelectedIndex to -1 clears the
                                // selection instead of throwing.
                                ddlDedNonRes.SelectedIndex = ddlDedNonRes.Items.IndexOf(ddlDedNonRes.Items.FindByValue(deduction.Remarks1.ToString()));
                                ddlDedPerEstaIndia.SelectedIndex = ddlDedPerEstaIndia.Items.IndexOf(ddlDedPerEstaIndia.Items.FindByValue(deduction.Remarks3.ToString()));
                                // The permanent-establishment list is disabled only when its first
                                // item is selected. A cleared selection (-1) leaves it enabled.
                                if (ddlDedPerEstaIndia.SelectedIndex == 0)
                                {
                                    ddlDedPerEstaIndia.Enabled = false;
                                }
                                else
                                {
                                    ddlDedPerEstaIndia.Enabled = true;
                                }
                            }
                            #endregion
                        }
                        txtTaxDeducted.Text = ExtMetClass.FormatString(Convert.ToString(deduction.OriginalTaxDeducted));
                        // The deducted date is compared as a dd/MM/yyyy string with the default
                        // date, and the default shows as an empty box.
                        txtTaxDedDate.Text = (deduction.DeductedDate.ToString("dd/MM/yyyy") == Common.DefaultDate.ToString("dd/MM/yyyy")) ? string.Empty : deduction.DeductedDate.ToString("dd/MM/yyyy");
                        // The deducted-date box turns grey whenever the tax-deducted box holds
                        // text, and white otherwise.
                        txtTaxDedDate.BackColor = (txtTaxDeducted.Text != string.Empty) ? System.Drawing.Color.FromName("#E5E5E5") : System.Drawing.Color.FromName("White");
                        // Runs the section-change handler with null event arguments so controls
                        // that depend on the section follow the loaded record. It must come after
                        // the section is selected above.
                        ddlSection_SelectedIndexChanged(ddlSection, null);
                        //Issue record followup ID 14
                        ddlNonDeductionReason.SelectedIndex = ddlNonDeductionReason.Items.IndexOf(ddlNonDeductionReason.Items.FindByValue(deduction.NonDeductionReason.ToString()));
                        // Mirrors the selected non-deduction reason into a hidden field for later
                        // reads.
                        hdnNonDedReason.Value = ddlNonDeductionReason.SelectedItem.Value;
                        txtCertNo.Text = deduction.CertNo;

                        // A blank character in TDSRateasPer selects the first rate type; any other
                        // value is matched by its string form.
                        ddlRateType.SelectedIndex = (deduction.TDSRateasPer != ' ') ? ddlRateType.Items.IndexOf(ddlRateType.Items.FindByValue(deduction.TDSRateasPer.ToString())) : 0;
                        txtAckNo.Text = deduction.AckNo;
                        ddlNatureofRemittance.SelectedIndex = ddlNatureofRemittance.Items.IndexOf(ddlNatureofRemittance.Items.FindByValue(deduction.RemittanceID.ToString()));
                        ddlCountries.SelectedIndex = ddlCountries.Items.IndexOf(ddlCountries.Items.FindByValue(deduction.CountryID.ToString()));

                        // The certificate-number box turns grey when the non-deduction reason
                        // value is "1", or "1" or "2" on Form24. It is white for every other
                        // reason.
                        txtCertNo.BackColor = (_formType == FormType.Form24) ? ((ddlNonDeductionReason.SelectedItem.Value == "1" || ddlNonDeductionReason.SelectedItem.Value == "2") ? System.Drawing.Color.FromName("#E5E5E5") : System.Drawing.Color.FromName("White")) : ((ddlNonDeductionReason.SelectedItem.Value == "1") ? System.Drawing.Color.FromName("#E5E5E5") : System.Drawing.Color.FromName("White"));
                        txtReferenceNo.Text = deduction.AdditionalField1;
                        // The amount boxes are opened or closed together based on the edit box.
                        // Form24 affects only the education cess amount, while Form26 and Form27
                        // also affect income tax and surcharge.
                        if (chkEdit.Checked)
                        {
                            if (deduction.FormType == FormType.Form24)
                                txtEduCessAmount.Enabled = true;
                            if (deduction.FormType == FormType.Form26 || deduction.FormType == FormType.Form27)
                            {
                                txtIncomeTaxAmount.Enabled = true;
                                txtSurchargeAmount.Enabled = true;
                                txtEduCessAmount.Enabled = true;
                            }
                        }
                        else
                        {
                            if (deduction.FormType == FormType.Form24)
                                txtEduCessAmount.Enabled = false;
                            if (deduction.FormType == FormType.Form26 || deduction.FormType == FormType.Form27)
                            {
                                txtIncomeTaxAmount.Enabled = false;
                                txtSurchargeAmount.Enabled = false;
                                txtEduCessAmount.Enabled = false;
                            }
                        }
                        #region Challan Info
                        if (!deduction.HasPartPaymentDetail)
                        {
                            // Challan quarters 1 to 4 select the same index in the quarter list
                            // and the same hidden value, so quarter 3 gives index 3 and "3". Any
                            // other value selects index 0 and stores "0".
                            switch (deduction.ChallanQuarter)
                            {
                                case 1:
                                    ddlQuarter.SelectedIndex = 1;
                                    hdnChallanQuarter.Value = "1";
                                    break;
                                case 2:
                                    ddlQuarter.SelectedIndex = 2;
                                    hdnChallanQuarter.Value = "2";
                                    break;
                                case 3:
                                    ddlQuarter.SelectedIndex = 3;
                                    hdnChallanQuarter.Value = "3";
                                    break;
                                case 4:
                                    ddlQuarter.SelectedIndex = 4;
                                    hdnChallanQuarter.Value = "4";
                                    break;
                                default:
                                    ddlQuarter.SelectedIndex = 0;
                                    hdnChallanQuarter.Value = "0";
                                    break;
                            }
                            // A zero challan serial number and a zero challan total are shown as
                            // blank. The paid date is blank when it equals the default date
                            // string.
                            txtChallanSlNo.Text = (deduction.ChallanSerialNo == 0) ? string.Empty : Convert.ToString(deduction.ChallanSerialNo);
                            txtChallanNo.Text = deduction.BankChallanNo;
                            txtChallanDate.Text = (deduction.ChallanPaidDate == Common.DefaultDate.ToString("dd/MM/yyyy")) ? string.Empty : deduction.ChallanPaidDate;
                            txtTotalAmount.Text = (deduction.ChallanTotal.ToString() == "0") ? "" : Convert.ToString(deduction.ChallanTotal);
                            ddlQuarter.Enabled = true;
                            // The challan serial number can be edited only when the deduction
                            // already has a challan link (DedChallanLinkID not zero).
                            txtChallanSlNo.Enabled = (deduction.DedChallanLinkID == 0) ? false : true;
                            btnPartPayment.Enabled = false;
                        }
                        else
                        {
                            // For a part-payment deduction the challan quarter follows the current
                            // return quarter. The HasPartPaymentDetail branch further down later resets
                            // it to index 0 for the same case, so that final value is what the user sees.
                            ddlQuarter.SelectedIndex = (_quarter == Quarter.Quarter1) ? 1 : (_quarter == Quarter.Quarter2) ? 2 : (_quarter == Quarter.Quarter3) ? 3 : (_quarter == Quarter.Quarter4) ? 4 : 0;
                            txtChallanSlNo.Text = string.Empty;
                            txtChallanNo.Text = string.Empty;
                            txtChallanDate.Text = string.Empty;
                            txtTotalAmount.Text = string.Empty;
                            ddlQuarter.Enabled = false;
                            btnPartPayment.Enabled = true;
                        }
                        #endregion
                        txtAccNum.Text = deduction.AccountNo;
                        txtCode.Text = deduction.IFSCCode;
                        #region added on 11-13-2010 Setting ST related control
                        txtExcludingTax.Text = deduction.ExcludeST.ToString();
                        txtServiceTax.Text = deduction.ServiceTax.ToString();
                        // Net payable equals the amount excluding service tax plus the service tax
                        // minus the tax deducted. For example, 10000 + 1500 − 1000 gives 10500.
                        txtNetPayable.Text = (deduction.ExcludeST + deduction.ServiceTax - deduction.OriginalTaxDeducted).ToString();
                        // Shows the BGL code and section name unless FENNORIX is on for Form26.
                        // The FENNORIX block further down may replace this label for Form26 and
                        // Form27.
                        if (!(hdnIsFENNORIX.Value == "1" && _formType == FormType.Form26))
                            lblBGLCode.Text = deduction.BGLCode + "-" + deduction.SectionName;
                        txtRegNo.Text = deduction.STRegNo;
                        #endregion
                        hdnPAN.Value = deduction.DeducteePAN;
                        // The placeholder PANs PANAPPLIED, PANNOTAVBL and PANINVALID, in any
                        // letter case, mark the PAN as invalid ("0"); every other PAN is treated
                        // as valid ("1").
                        hdnIsValidPAN.Value = (deduction.DeducteePAN.ToUpper() == "PANAPPLIED" || deduction.DeducteePAN.ToUpper() == "PANNOTAVBL" || deduction.DeducteePAN.ToUpper() == "PANINVALID") ? "0" : "1";

                        #region Bank and Branch Name Cleaning
                        // Bank and branch names are joined only when both are present. Bank A with
                        // branch M gives "A / M", a single name is shown alone, and two empty
                        // names give an empty box.
                        if (deduction.DeducteeBranch == "" && deduction.BankName == "")
                            txtBankBranchName.Text = string.Empty;
                        else if (deduction.DeducteeBranch == "" && deduction.BankName != "")
                            txtBankBranchName.Text = deduction.BankName;
                        else if (deduction.DeducteeBranch != "" && deduction.BankName == "")
                            txtBankBranchName.Text = deduction.DeducteeBranch;
                        else
                            txtBankBranchName.Text = deduction.BankName + " / " + deduction.DeducteeBranch;
                        #endregion

                        #region AY2016-17
                        // Grossing-up and the deductee contact fields apply only to Form27. True
                        // grossing-up selects index 0 and false selects index 1.
                        if (deduction.FormType == FormType.Form27)
                        {
                            ddlGrossingUpIndicator.SelectedIndex = (deduction.GrossingUp == true) ? 0 : 1;
                            txtEmailDed.Text = deduction.emailDed;
                            txtContactNoDed.Text = deduction.contactNoDed;
                            txtAddressDed.Text = deduction.addressDed;
                            txtIdentNumDed.Text = deduction.identNumDed;
                        }
                        #endregion
                        // A deduction with part payments keeps its section and part-payment
                        // checkbox locked and enables the part-payment button; a deduction without
                        // them does the opposite.
                        btnPartPayment.Enabled = deduction.HasPartPaymentDetail;
                        chkPartPayment.Checked = deduction.HasPartPaymentDetail;
                        ddlSection.Enabled = !deduction.HasPartPaymentDetail;
                        chkPartPayment.Enabled = !deduction.HasPartPaymentDetail;
                        if (!deduction.HasPartPaymentDetail)
                        {
                            // Non-employee and challan codes are copied only for rows without part
                            // payments. Part-payment rows keep the previous hidden values.
                            hdnNonEmployeeCode.Value = Convert.ToString(deduction.NonEmployeeCode);
                            hdnChallanCode.Value = Convert.ToString(deduction.ChallanCode);
                        }
                        else
                        {
                            ddlQuarter.SelectedIndex = 0;
                        }
                        // btnSave still holds its state from before this command, since View and
                        // Edit set it further down. A save button left disabled also disables the
                        // part-payment checkbox.
                        if (!btnSave.Enabled)
                        {
                            chkPartPayment.Enabled = btnSave.Enabled;
                        }

                        // Called after the deductee, branch and section fields for the record are
                        // filled.
                        PrepareAutoCompleteParameterList();

                        #region Added on 16-04-2013 to Lock autogenerated deduction. Conditions applied Update To make this feature applicable to Advisory
                        if ((ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.SENIOR_CITIZEN]) || (ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.INTUIT_FEATURE]))
                        {
                            var IsSuperAdmin = SessionHelper.Current.AuthenticationService.AuthenticatedUser.IsSuperAdmin;
                            var IsBranchAdmin = SessionHelper.Current.AuthenticationService.AuthenticatedUser.IsBranchAdmin;

                            hdnEnable.Value = (IsSuperAdmin) ? "0" : "1";
                            Boolean IsAutoGeneratedExist = deduction.IsAutoGenerated; //Added on 22-03-2013
                            if (isKB && (lblEntryType.Text != "ManualEntry"))
                                deduction.IsAutoGenerated = true;

                            if (deduction.IsAutoGenerated)
                            {
                                // Under isKB only the super admin may change the deductee.
                                // Otherwise a super admin or a branch admin may.
                                txtName.Enabled = (isKB) ? IsSuperAdmin : (IsSuperAdmin) ? true : IsBranchAdmin;
                                ddlSection.Enabled = IsSuperAdmin;
                                txtAmountOfPayment.Enabled = IsSuperAdmin;
                                txtCreditedDate.Enabled = IsSuperAdmin;
                                txtIncomeTaxAmount.Enabled = IsSuperAdmin;
                                txtSurchargeRate.Enabled = IsSuperAdmin;
                                txtSurchargeAmount.Enabled = IsSuperAdmin;
                                txtEduCessRate.Enabled = IsSuperAdmin;
                                txtEduCessAmount.Enabled = IsSuperAdmin;
                                chkEdit.Enabled = IsSuperAdmin;
                                chkSecEdit.Enabled = IsSuperAdmin;
                                // SYNORO leaves the income-tax rate box unchanged in both the
                                // locked and unlocked branches.
                                if (!IsSYNORO)
                                    txtITRate.Enabled = IsSuperAdmin;
                                txtTaxDeductedRate.Enabled = false;
                                chkBookEntry.Enabled = IsSuperAdmin;
                                txtTaxDeducted.Enabled = false;
                                txtTaxDedDate.Enabled = IsSuperAdmin;
                                txtEduCessAmount.Enabled = IsSuperAdmin;
                                txtIncomeTaxAmount.Enabled = IsSuperAdmin;
                                ddlQuarter.Enabled = IsSuperAdmin;
                                txtChallanSlNo.Enabled = IsSuperAdmin;
                                txtChallanNo.Enabled = IsSuperAdmin;
                                txtChallanDate.Enabled = IsSuperAdmin;
                                txtTotalAmount.Enabled = IsSuperAdmin;
                                txtChallanSlNo.Enabled = IsSuperAdmin;
                                btnPartPayment.Enabled = IsSuperAdmin;
                                chkPartPayment.Enabled = IsSuperAdmin;
                                ddlNonDeductionReason.Enabled = (isKB) ? IsSuperAdmin : (IsSuperAdmin) ? true : IsBranchAdmin;
                                // Under isKB the certificate number stays editable for every user.
                                // Otherwise it follows the same super-admin or branch-admin rule
                                // as the deductee name.
                                txtCertNo.Enabled = (isKB) ? true : (IsSuperAdmin) ? true : IsBranchAdmin;

                                deduction.IsAutoGenerated = IsAutoGeneratedExist;
                            }
                            else
                            {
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
                                if (!IsSYNORO)
                                    txtITRate.Enabled = true;
                                txtTaxDeductedRate.Enabled = false;
                                chkBookEntry.Enabled = true;
                                txtTaxDeducted.Enabled = false;
                                txtTaxDedDate.Enabled = true;
                                txtEduCessAmount.Enabled = true;
                                txtIncomeTaxAmount.Enabled = true;
                                ddlQuarter.Enabled = true;
                                txtChallanSlNo.Enabled = true;
                                txtChallanNo.Enabled = false;
                                txtChallanDate.Enabled = false;
                                txtTotalAmount.Enabled = false;
                                txtChallanSlNo.Enabled = true;
                                btnPartPayment.Enabled = false;
                                chkPartPayment.Enabled = true;
                                ddlNonDeductionReason.Enabled = true;
                            }
                        }
                        if (ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.DEDUCTION_AMENDMENT] && SessionHelper.Current.AuthenticationService.AuthenticatedUser.IsSuperAdmin == false)
                        {
                            if (deduction.IsAutoGenerated)
                            {
                                chkEdit.Enabled = false;
                                txtIncomeTaxAmount.Enabled = false;
                            }
                            else
                            {
                                chkEdit.Enabled = true;
                            }
                            txtTaxDedDate.Enabled = false;
                        }
                        #endregion

                        // "4" marks an imported row and "1" a manual row. This value drives the
                        // panel choice just below and the challan-panel formula at the end of the
                        // handler.
                        hdnEntryType.Value = (lblEntryType.Text != "ManualEntry") ? "4" : "1"; //Hard Coded to hide challan detail

                        //Code change for advisory 
                        if (hdnEntryType.Value == "1")
                        {
                            // Manual rows show the branch-input panel in place of the challan
                            // details, and imported rows show the challan details.
                            divBranchInput.Visible = true;
                            divChallanDetail.Visible = false;
                        }
                        else
                        {
                            divBranchInput.Visible = false;
                            divChallanDetail.Visible = true;
                        }

                        // For VALLARA the challan details stay hidden whatever the entry type.
                        if (hdnIsVALLARA.Value == "1")
                        {
                            divChallanDetail.Visible = false;
                        }

                        // View makes the form read-only by disabling save. Edit checks the edit
                        // box and enables save according to the page access for the form type,
                        // using the keys F24QDed, F26QDed, F27QDed or F27EQDed. A form type
                        // outside these four leaves the save button as it was.
                        if (e.CommandName == "View")
                        {
                            btnSave.Enabled = false;
                        }
                        else if (e.CommandName == "Edit")
                        {
                            chkEdit.Checked = true;
                            if (formType == "Form24")
                                btnSave.Enabled = CheckAccessForControl("F24QDed", "Save");

                            else if (formType == "Form26")
                                btnSave.Enabled = CheckAccessForControl("F26QDed", "Save");

                            else if (formType == "Form27")
                                btnSave.Enabled = CheckAccessForControl("F27QDed", "Save");

                            else if (formType == "Form27E")
                                btnSave.Enabled = CheckAccessForControl("F27EQDed", "Save");
                        }
                        // Once an e-return has been generated ("Y"), save is allowed only for a
                        // deduction with ChallanID -1 and zero tax deducted, subject to the same
                        // page access check. This runs for View as well as Edit, so it sets the
                        // final save state whenever an e-return exists.
                        if (hdnIsEReturnGenerated.Value == "Y")
                        {
                            if (deduction.ChallanID == -1 && deduction.OriginalTaxDeducted == 0)
                            {
                                if (formType == "Form24")
                                    btnSave.Enabled = CheckAccessForControl("F24QDed", "Save");

                                else if (formType == "Form26")
                                    btnSave.Enabled = CheckAccessForControl("F26QDed", "Save");

                                else if (formType == "Form27")
                                    btnSave.Enabled = CheckAccessForControl("F27QDed", "Save");

                                else if (formType == "Form27E")
                                    btnSave.Enabled = CheckAccessForControl("F27EQDed", "Save");
                            }
                            else
                            {
                                btnSave.Enabled = false;
                            }
                        }

                        #region ID 22
                        // With FENNORIX on Form26 or Form27, a record that was not imported keeps
                        // its section editable. Its label shows the description of its BGL code
                        // ID, which is also saved in hdnBGLCodeID. An imported record locks the
                        // section and shows its section name instead.
                        Jalsano.TDS.BusinessObjects.TaxSections bglSection = new Jalsano.TDS.BusinessObjects.TaxSections();
                        if (hdnIsFENNORIX.Value == "1")
                        {
                            if (_formType == FormType.Form26 || _formType == FormType.Form27)
                            {
                                if (deduction.EntryType != (int)EntryType.Import)
                                {
                                    ddlSection.Enabled = true;
                                    bglSection = new TDSRateFacade().GetSectionNameFENNORIX(Common.ConvertToInt(deduction.BGLCodeID.ToString()));

                                    lblBGLCodeDescription.Text = "Description"; //Added on 24-11-2012
                                    lblBGLCode.Text = bglSection.Description;
                                    hdnBGLCodeID.Value = deduction.BGLCodeID.ToString();
                                }
                                else
                                {
                                    ddlSection.Enabled = false;
                                    lblBGLCode.Text = deduction.SectionName;
                                }
                            }
                        }
                        #endregion

                        #region Id 43 Part Payment Disabling
                        if ((!SessionHelper.Current.AuthenticationService.AuthenticatedUser.IsSuperAdmin && deduction.IsAutoGenerated) && ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.UPLOAD_SERVER_XLS])
                        {
                            chkPartPayment.Enabled = false;
                            btnPartPayment.Enabled = false;
                            ddlQuarter.Enabled = false;
                            txtChallanSlNo.Enabled = false;
                            txtChallanNo.Enabled = false;
                            txtChallanDate.Enabled = false;
                        }
                        #endregion
                    }

                    ////Vendor is clicked
                    if (IsSYNORO && isVendorClick && Convert.ToInt32(SessionHelper.Current.SelectedBranchID) != VendorBranchID)
                    {
                        // A SYNORO vendor row opened from a branch other than the vendor's own is
                        // read-only, whichever command was used.
                        btnSave.Enabled = false;
                    }
                }
                else if (e.CommandName == "Delete")
                {
                    #region Added on 08-07-2013 to protect accidental delete of manual entry data (aka. entry data)
                    // Imported rows ("4") cannot be deleted by non-super-admins when
                    // PREVENT_ACCD_DELETION is licensed; the handler stops after the alert.
                    hdnEntryType.Value = (lblEntryType.Text != "ManualEntry") ? "4" : "1";
                    if (!SessionHelper.Current.AuthenticationService.AuthenticatedUser.IsSuperAdmin && hdnEntryType.Value == "4" && ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.PREVENT_ACCD_DELETION])
                    {
                        BasePage.ShowAlertMessage("Deletion is not allowed for HO imported data.");
                        return;
                    }
                    #endregion

                    // The HO ownership check is skipped only under ABConcept for a non-ZORO branch
                    // with no HO branch. Otherwise a record under an HO branch other than the
                    // selected one cannot be deleted here.
                    if (!ABConcept || IsBranchZORO || hoBranchID != 0)
                    {
                        if (hoBranchID > 0 && hoBranchID != SessionHelper.Current.SelectedBranchID)
                        {
                            // The escaped backslash puts the two characters \n into the message
                            // text at each line break.
                            BasePage.ShowAlertMessage("Deduction is under HO." + "\\" + "nRecord cannot be delete." + "\\" + "nContact HO to delete the record.");
                            return;
                        }
                    }

                    // Resolves the branch in the same order as the Edit path, so the delete
                    // targets the same branch the record was loaded from.
                    int branchid = Convert.ToInt32(SessionHelper.Current.SelectedBranchID);

                    chkEdit.Checked = false;
                    ////Get Parent Branch ID
                    if (ABConcept && !IsBranchZORO && hoBranchID == 0)
                        branchid = Convert.ToInt32(SessionHelper.Current.ParentBranchID);
                    else if (hoBranchID > 0 && hoBranchID != SessionHelper.Current.SelectedBranchID && _formType == FormType.Form24)
                        branchid = branch[branch.FindIndex(item => item.Code == HoBranchCode)].ID;

                    ////Vendor is clicked
                    if (ABConcept && isVendorClick && _formType == FormType.Form26)
                        branchid = VendorBranchID;

                    ////Party is clicked in 27Q
                    if (ST27QBranchID != 0 && _formType == FormType.Form27)
                        branchid = ST27QBranchID;

                    #region Added on 15-07-2013 to prevent deletion of imported records
                    // Under isKB only a super admin may delete a row that was not entered
                    // manually.
                    if (isKB)
                    {
                        if (lblEntryType.Text != "ManualEntry" && !SessionHelper.Current.AuthenticationService.AuthenticatedUser.IsSuperAdmin)
                        {
                            BasePage.ShowAlertMessage("Imported record cannot be deleted.");
                            return;
                        }
                    }
                    #endregion

                    // IsQuarterLocked sets hdnIsQuarterLocked, which must be read after this call;
                    // "1" blocks deletion.
                    IsQuarterLocked();
                    if (hdnIsQuarterLocked.Value != "1")
                    {
                        #region To Restrict Given Deduction Delete If That Deduction has Auto-Generated Challan so that TDS Amount Entered in Deduction Remain Same for Auto-Generated Challan Amount and Tax Amount in Auto-Generated Challan
                        if (new DeductionFacade().IsAutoGeneratedDeduction(branchid, (int)_formType, (int)_quarter, Common.ConvertToInt(hdnPartPaymentID.Value)))
                        {
                            if (SessionHelper.Current.AuthenticationService.AuthenticatedUser.IsSuperAdmin)
                                ScriptManager.RegisterClientScriptBlock(this, GetType(), "", "ConfirmDelete();", true);
                            else if (ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.DEDUCTION_AMENDMENT])// CondiionUpdated 12-08-2014 to allow branchlevel user to delete
                                if (SessionHelper.Current.AuthenticationService.AuthenticatedUser.IsBranchAdmin)
                                    ScriptManager.RegisterClientScriptBlock(this, GetType(), "", "ConfirmDelete();", true);
                                else
                                    BasePage.ShowAlertMessage("Since the Deduction is linked with Auto-generated Challan." + "\\n Cannot Delete");
                            else
                                BasePage.ShowAlertMessage("Since the Deduction is linked with Auto-generated Challan." + "\\n Cannot Delete");
                            return;
                        }
                        // TDS Amount in Deductions if that is involved in Part Payment and challans are auto-generated are restricted to delete so as to tally TDS and Part Payment amount
                        else if (hdnPartPaymentID.Value != "-1" && new DeductionFacade().IsAutoGeneratedDeduction(branchid, (int)_formType, (int)_quarter, Common.ConvertToInt(hdnPartPaymentID.Value)))
                        {
                            BasePage.ShowAlertMessage("Since the Deduction is linked with Auto-generated Challan." + "\\n Cannot Delete");
                            return;
                        }
                        #endregion
                        // The deletion uses the resolved branch and the part-payment ID stored in
                        // the hidden field; the form is then cleared for a new entry.
                        DeleteDeductionDetailOnPartPaymentID(branchid);
                        ClearAllFieldsForNewRecordEntry();
                    }
                    else
                    {
                        // The message says "Collection." for Form27E and "Deduction." for every
                        // other form.
                        BasePage.ShowAlertMessage("Quarter is locked. Cannot delete " + ((_formType == FormType.Form27E) ? "Collection." : "Deduction."));
                    }
                }
                else if (e.CommandName == "Print")
                {
                    // Print sends the raw command argument, the part-payment ID, to ShowReport
                    // with false as its second argument.
                    ShowReport(Convert.ToString(e.CommandArgument), false);
                }

                // Reached by Edit, View, Print and by deletes that completed or hit the quarter
                // lock. Deletes that stop with an early return skip this and the challan-panel
                // update.
                CheckLicenseForIB();
                // Repeats the opening challan-panel formula now that hdnEntryType reflects the
                // clicked row. Its result replaces the panel choice made in the Edit and View
                // branch.
                divChallanDetail.Visible = !(hdnIsVALLARA.Value == "1" || (CheckLIcenseForBranchInput() && (CheckLIcenseForBranchInput() == false || IsBranchZORO) && (!IsExcludeChallan && hdnEntryType.Value == "1")));
            }
        }
    }

    #endregion
} //EOC
