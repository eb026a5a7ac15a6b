/*
 * Handles saving and deleting deduction entries for the selected form type and quarter. It builds
 * a Deduction from the page's text boxes, drop-downs and hidden fields, saves it through
 * DeductionFacade, then creates or removes its challan link. Deletes go either by deduction ID or
 * by part-payment ID, and the second path runs checks for use, quarter lock, month lock and
 * transfer before it deletes directly or sends a message to a queue. Hidden fields such as
 * hdnDeductionID and hdnPartPaymentID carry record IDs between postbacks, with "-1" meaning none;
 * the clear methods reset them to that value. ViewState holds a summary of the record being
 * deleted, which feeds the audit text, and the paging fields are corrected after each successful
 * delete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Jalsano;
using Jalsano.Framework;
using Jalsano.TDS.BusinessObjects;
using Jalsano.TDS.BusinessLayer.Facade;
using System.Web.Services;
using System.Configuration;
using System.Messaging;
using ICSharpCode.SharpZipLib.Zip;
using Excel = Microsoft.Office.Interop.Excel;
using AjaxControlToolkit;
using System.Web.Security;
using Jalsano.WebLicense;
using System.Data.SqlClient;

public partial class Deduction_Deduction : Jalsano.TDS.Web.BasePage, IRequiresSessionState, System.Web.UI.ICallbackEventHandler
{
    #region PrivateFunctions

    /// <summary>
    /// Function to save deduction
    /// </summary>
    /// <param name="IsChallanAvailable"></param>
    /// <returns></returns>
    private string SaveDeductionDetail(bool IsChallanAvailable)
    {
        // The session branch is the default owner of the record; it is also used for RTBranchID on
        // new records and for the challan link.
        int branchID = Convert.ToInt32(SessionHelper.Current.SelectedBranchID);
        string returnValue = string.Empty;
        Deduction deduction = new Deduction();
        // hdnDeductionID holds "-1" after SetDefaultValues or a clear, which marks a new record;
        // the RTBranchID assignments below test for that value.
        deduction.DeductionID = Common.ConvertToInt(hdnDeductionID.Value);
        deduction.BranchId = branchID;
        deduction.FormType = _formType;
        deduction.Quarter = _quarter;
        deduction.DeducteeID = Common.ConvertToInt(hdnDeducteeID.Value);
        deduction.SectionID = Common.ConvertToInt(ddlSection.SelectedItem.Value);
        deduction.EReturnID = 0;
        deduction.Mode = "";
        deduction.AmtCashDrawn = Common.ConvertToDouble(txtAmtCashDrawn.Text);
        deduction.PaymentMade = Common.ConvertToDouble(txtAmountOfPayment.Text);
        deduction.PaymentDate = Common.ConvertToDateTime(txtCreditedDate.Text);
        deduction.IncomeTax = Common.ConvertToDouble(txtIncomeTaxAmount.Text);
        deduction.SurchargeRate = Common.ConvertToDouble(txtSurchargeRate.Text);
        deduction.Surcharge = Common.ConvertToDouble(txtSurchargeAmount.Text);
        deduction.EducationCessRate = Common.ConvertToDouble(txtEduCessRate.Text);
        deduction.EducationCess = Common.ConvertToDouble(txtEduCessAmount.Text);
        deduction.IsTaxInfoEditable = chkEdit.Checked;
        deduction.TaxDeducted = Common.ConvertToDouble(txtTaxDeducted.Text);
        deduction.DeductedDate = Common.ConvertToDateTime(txtTaxDedDate.Text);
        // The Original* values are read from the same boxes as the current values, so a manual
        // save stores matching original and current amounts.
        deduction.OriginalIncomeTax = Common.ConvertToDouble(txtIncomeTaxAmount.Text);
        deduction.OriginalSurcharge = Common.ConvertToDouble(txtSurchargeAmount.Text);
        deduction.OriginalEducationCess = Common.ConvertToDouble(txtEduCessAmount.Text);
        deduction.OriginalTaxDeducted = Common.ConvertToDouble(txtTaxDeducted.Text);
        deduction.OriginalPaymentMade = Common.ConvertToDouble(txtAmountOfPayment.Text);
        deduction.IsOriginalEntry = 1;
        deduction.PartPaymentID = Common.ConvertToInt(hdnPartPaymentID.Value);
        deduction.NonDeductionReason = Common.ConvertToInt(ddlNonDeductionReason.SelectedItem.Value);
        // Rate and book-entry values are read only for forms other than Form24; for Form24 these
        // properties are left as the new object sets them.
        if (_formType != FormType.Form24)
        {
            deduction.IncomeTaxRate = Common.ConvertToDouble(txtITRate.Text);
            deduction.TaxDeductedRate = Common.ConvertToDouble(txtTaxDeductedRate.Text);
            deduction.BookEntry = chkBookEntry.Checked;
        }
        // Grossing-up and the deductee contact fields apply only to Form27.
        if (_formType == FormType.Form27)
        {
            deduction.GrossingUp = Common.ConvertToBoolean(ddlGrossingUpIndicator.SelectedItem.Value);
            deduction.emailDed = txtEmailDed.Text.Trim();
            deduction.contactNoDed = txtContactNoDed.Text.Trim();
            deduction.addressDed = txtAddressDed.Text.Trim();
            deduction.identNumDed = txtIdentNumDed.Text.Trim();
        }
        if (_formType == FormType.Form27E)
        {
            // An empty certificate date is stored as Common.DefaultDate; any other text goes
            // through Convert.ToDateTime, which throws a FormatException if the text cannot be
            // parsed.
            deduction.CertDate = (txtCertDate.Text == "" ? Common.DefaultDate : Convert.ToDateTime(txtCertDate.Text));
            deduction.ValueOfPurchase = Common.ConvertToDouble(txtTotalValueOfPurchase.Text);
            // The two extra remark drop-downs are read only when the session financial year is
            // 2017 or later.
            if (Convert.ToInt32(SessionHelper.Current.FinYear) >= 2017)
            {
                deduction.Remarks1 = ddlDedNonRes.SelectedValue;
                deduction.Remarks3 = ddlDedPerEstaIndia.SelectedValue;
            }            

        }
        deduction.UTN = "";

        deduction.EntryType = (int)EntryType.ManualEntry;
        // Without a challan, the record is saved under the parent branch. Section, BGL code and
        // report payment come from hidden fields instead of the section drop-down, and
        // Convert.ToInt32 requires each of them to hold a number. The threshold flag is parsed as
        // an integer and then cast to bool: "1" gives true and "0" gives false.
        if (IsChallanAvailable == false)
        {
            deduction.BranchId = SessionHelper.Current.ParentBranchID;

            deduction.SectionID = Convert.ToInt32(hdnSectionID.Value);
            deduction.BGLCodeID = Convert.ToInt32(hdnBGLCodeID.Value);
            deduction.ReportPaymentID = Convert.ToInt32(hdnReportPaymentID.Value);
            deduction.IsThresholdCrossed = Convert.ToBoolean(Convert.ToInt32(hdnIsThresholdCrossed.Value));
            deduction.ExcludeST = Common.ConvertToDouble(txtExcludingTax.Text);
            deduction.ServiceTax = Common.ConvertToDouble(txtServiceTax.Text);
        }
        // When hdnIsFENNORIX is "1", Form26 and Form27 take section and BGL code from the hidden
        // fields. This applies whether or not a challan is available.
        if (hdnIsFENNORIX.Value == "1")
        {
            if (_formType == FormType.Form26 || _formType == FormType.Form27)
            {
                deduction.SectionID = Convert.ToInt32(hdnSectionID.Value);
                deduction.BGLCodeID = Convert.ToInt32(hdnBGLCodeID.Value);
            }
        }

        deduction.CertNo = txtCertNo.Text.Trim();
        // "-1" is the drop-down's "none" entry and is stored as a space. Any other value must be
        // exactly one character, or Convert.ToChar throws.
        deduction.TDSRateasPer = (ddlRateType.SelectedItem.Value != "-1" ? Convert.ToChar(ddlRateType.SelectedItem.Value) : ' ');
        deduction.AckNo = txtAckNo.Text.Trim();
        // Remittance nature and country are read only for financial years after 2012. For 2012 or
        // earlier both are stored as -1.
        deduction.RemittanceID = Common.ConvertToInt(SessionHelper.Current.FinYear) > 2012 ? Common.ConvertToInt(ddlNatureofRemittance.SelectedItem.Value) : -1;
        deduction.CountryID = Common.ConvertToInt(SessionHelper.Current.FinYear) > 2012 ? Common.ConvertToInt(ddlCountries.SelectedItem.Value) : -1;
        deduction.AdditionalField1 = txtReferenceNo.Text; 
        deduction.IsIncludedDeduction = hdnIsDeductionsIncluded.Value == "1" ? true : false;
        deduction.CertDetailID = Common.ConvertToInt(hdnCertDetailID.Value);

        // GetNewDeducteeID returns a "branch-deductee" pair. For example, "12-345" sets BranchId
        // to 12 and DeducteeID to 345, and "12" is also kept in hdnNewBranchIDAB for later use on
        // the page.
        if (ABConcept)
        {
            if (_formType == FormType.Form24)
            {
                string newDeducteeID = new DeductionFacade().GetNewDeducteeID(branchID, deduction.DeducteeID, deduction.DeductionID, hoBranchID, (int)_formType);
                string[] split = newDeducteeID.Split('-');
                deduction.BranchId = Convert.ToInt32(split[0]);
                hdnNewBranchIDAB.Value = split[0];
                deduction.DeducteeID = Convert.ToInt32(split[1]);
                // Only a new record (DeductionID -1) gets the session branch as RTBranchID; for an
                // existing ID the property is left as it is.
                deduction.RTBranchID = deduction.DeductionID == -1 ? branchID : deduction.RTBranchID;
            }
            else
            {
                string newDeducteeID = new DeductionFacade().GetNewDeducteeID(branchID, deduction.DeducteeID, deduction.DeductionID, hoBranchID, (int)_formType);
                string[] split = newDeducteeID.Split('-');
                deduction.BranchId = Convert.ToInt32(split[0]);
                hdnNewBranchIDAB.Value = split[0];
                deduction.DeducteeID = Convert.ToInt32(split[1]);
                deduction.RTBranchID = deduction.DeductionID == -1 ? branchID : deduction.RTBranchID;
            }
        }
        else
        {
            deduction.RTBranchID = deduction.DeductionID == -1 ? branchID : deduction.RTBranchID;
        }

        // The facade call below replaces this array in the multiple-payment path; the
        // single-payment path does not use it.
        int[] newDeductionIDs = new int[2];

        // The multiple-payment path passes the extra amount, rate, service-tax split and secondary
        // surcharge, cess and tax fields, and receives one ID per saved deduction.
        if (hdnHasMultiplePayment.Value == "1")
        {
            // GetDeducteeDetail sets hdnIsValidPAN to "0" when the deductee has a PAN reference.
            // In that case the non-deduction reason is forced to "3" before it is passed on.
            if (hdnIsValidPAN.Value == "0")
            {
                hdnNonDedReason.Value = "3";
            }

            newDeductionIDs = new DeductionFacade().SaveDeductionDetail(deduction, Convert.ToDouble(txtPaymentMade.Text), Convert.ToDouble(txtRate.Text), Convert.ToDouble(txtRateAmount.Text), Convert.ToDouble(hdnExcludeST.Value), Convert.ToDouble(hdnServiceTax.Value), Convert.ToInt32(hdnNonDedReason.Value), Convert.ToDateTime(txtTaxDedDate.Text.Trim() == string.Empty ? txtCreditedDate.Text.Trim() : txtTaxDedDate.Text.Trim()), Common.ConvertToInt(SessionHelper.Current.FinYear), Common.ConvertToInt(hdnIsSecDeductionsIncluded.Value) == 1, true, Common.ConvertToDouble(txtSecSurchargeRate.Text), Common.ConvertToDouble(txtSecSurchargeAmount.Text), Common.ConvertToDouble(txtSecEduCessRate.Text), Common.ConvertToDouble(txtSecEduCessAmount.Text), Common.ConvertToDouble(txtSecTaxDeducted.Text), Common.ConvertToDouble(txtSecTaxDeductedRate.Text));
            // The IDs are joined with a leading comma each, and the first comma is then stripped.
            // For example, IDs 101 and 102 give ",101,102", which becomes "101,102".
            foreach (int i in newDeductionIDs)
            {
                returnValue = returnValue + "," + i;
            }
            returnValue = returnValue.Substring(returnValue.IndexOf(',') + 1);
        }
        else
        {
            // The single-payment save returns one ID, which is turned into text so both paths
            // return a string.
            returnValue = new DeductionFacade().SaveDeductionDetail(deduction, false, Common.ConvertToInt(SessionHelper.Current.FinYear)).ToString();
        }

        // The first saved ID (the text before any comma) becomes the deduction used for challan
        // linking. For example, "101,102" gives 101.
        deduction.DeductionID = returnValue.Contains(',') ? Convert.ToInt32(returnValue.Substring(0, returnValue.IndexOf(','))) : Convert.ToInt32(returnValue);
        if (IsChallanAvailable == true)
        {
            // The link is removed when unlinking was requested, or when a link exists but the
            // quarter drop-down is back at its first entry. UnLink is called only if hdnLinkID is
            // not "-1".
            if (hdnToBeUnlinked.Value == "1" || (hdnLinkID.Value != "-1" && ddlQuarter.SelectedIndex == 0))
            {
                //Remove existing link
                if (hdnLinkID.Value != "-1")
                    new ChallanDeductionLinkFacade().UnLink(Convert.ToInt32(hdnLinkID.Value));
            }
            else if (deduction.DeductionID > 0 && hdnChallanID.Value != "-1" && hdnIsChallanModified.Value == "1")
            {
                // Relinking requires a saved ID above zero, a selected challan and
                // hdnIsChallanModified set to "1". Any existing link is removed before the new one
                // is created.
                if (hdnLinkID.Value != "-1")
                {
                    new ChallanDeductionLinkFacade().UnLink(Convert.ToInt32(hdnLinkID.Value));
                }
                // A new link is made only when a quarter beyond the first entry is chosen and a
                // challan serial number is entered. If either is missing, the old link is removed
                // and nothing replaces it.
                if (ddlQuarter.SelectedIndex > 0 && txtChallanSlNo.Text != string.Empty)
                {
                    // The link ID -1 and the DeductionLinkID -1 are passed for a new link record.
                    // The list holds the single deduction that was just saved.
                    int linkID = -1;
                    //Save the Link
                    List<DeductionLink> deductinLinks = new List<DeductionLink>();
                    deductinLinks.Add(new DeductionLink
                    {
                        DeductionLinkID = -1,
                        Deduction = deduction
                    });

                    ChallanDeductionLink challanDeductionLink = new ChallanDeductionLink
                    {
                        BranchID = branchID,
                        Challan = new ChallanFacade().GetChallanDetail(Common.ConvertToInt(hdnChallanID.Value)),
                        DeductionLinks = deductinLinks
                    };
                    new ChallanDeductionLinkFacade().Link(challanDeductionLink, linkID);
                }
            }
        }
        // The caller receives either one ID or a comma-separated list of IDs, depending on the
        // payment path taken.
        return returnValue;
    }

    /// <summary>
    /// Function to delete deduction
    /// </summary>
    /// <param name="deductionID"></param>
    private void DeleteDeductionDetail(int deductionID)
    {
        // Zero or negative IDs, such as the "-1" of an unsaved record, are ignored with no
        // message.
        if (deductionID > 0)
        {
            if (new DeductionFacade().DeleteDeductionDetails(deductionID, true))
            {
                // The row count drops by one but never below zero, so the page calculation below
                // works from the new total.
                totalRowCount = totalRowCount > 0 ? totalRowCount - 1 : 0;
                ShowAlertMessage("Data deleted successfully.");
                //To ensure that at the time of deleting records on last page it doesn't throw 'no record found'
                //After deleting control should be transfered to previous existing page
                int currentPageNum = Convert.ToInt32(selectedPageIndex.Value);
                int pageSize = Convert.ToInt32(selectedPageSize.Value);
                // This is the ceiling of totalRowCount / pageSize. For example, 20 rows at 10 per
                // page gives 2 pages, and 21 rows gives 2 + 1 = 3 pages.
                int maxPagesExist = (totalRowCount - (totalRowCount % pageSize)) / pageSize + ((totalRowCount % pageSize) > 0 ? 1 : 0);
                if (currentPageNum > maxPagesExist)
                {
                    // If the current page no longer exists, it moves to the last page. When no
                    // rows remain the count is 0, and the index is stored as "1" instead.
                    currentPageNum = maxPagesExist;
                    selectedPageIndex.Value = (currentPageNum == 0) ? "1" : currentPageNum.ToString();
                }
                // Clearing sets the hidden IDs back to "-1", so the next save is treated as a new
                // record.
                ClearAllControls();
            }
            else
            {
                ShowAlertMessage("Deletion failed.");
            }
        }
    }

    /// <summary>
    /// Function to delete deduction
    /// </summary>
    /// <param name="deleteBranchID"></param>
    private void DeleteDeductionDetailOnPartPaymentID(int deleteBranchID = 0)
    {
        // A branch of 0 means the caller gave none, and actualBranchIdInDeduction is used instead.
        deleteBranchID = deleteBranchID == 0 ? actualBranchIdInDeduction : deleteBranchID;
        bool isQuarterOpen = false;
        bool byPassEntries = false;
        try
        {
            // Checks run in this order: not in use, quarter open, not bypassed, record still
            // exists, month not locked, transfer allowed. Each failed check shows its own message
            // and stops there.
            if (new DeductionFacade().IsDeductionUsed(Common.ConvertToInt(hdnPartPaymentID.Value), deleteBranchID, (int)_formType, (int)_quarter) == false)
            {
                // LockUnlock returning true is treated as locked, so its result is negated to get
                // isQuarterOpen.
                isQuarterOpen = !new ChallanFacade().LockUnlock(deleteBranchID, (int)_formType, (int)_quarter);
                // The entry-type check runs only for isKB users who are not super admins. When it
                // returns true, deletion is refused with the Daily Import message.
                byPassEntries = isKB && SessionHelper.Current.AuthenticationService.AuthenticatedUser.IsSuperAdmin == false ? new F005_ImportFacade().CheckEntryType(deleteBranchID, (int)_formType, (int)_quarter, Common.ConvertToInt(hdnPartPaymentID.Value)) : false;
                
                if (isQuarterOpen)
                {
                    if (byPassEntries == false)
                    {
                        // The record is loaded first so its summary can be kept in ViewState for
                        // the audit or queue text; a null result means it has already been
                        // deleted.
                        Deduction deductionDetail = new DeductionFacade().GetDeductionDetailOnPartPaymentID(deleteBranchID, (int)_formType, (int)_quarter, Common.ConvertToInt(hdnPartPaymentID.Value));
                        if (deductionDetail != null)
                        {
                            ViewState["name"] = deductionDetail.DeducteeName;
                            ViewState["pan"] = deductionDetail.DeducteePAN;
                            ViewState["serialno"] = deductionDetail.DeductionSerialNo;
                            ViewState["paidamt"] = deductionDetail.OriginalPaymentMade;
                            ViewState["paiddate"] = deductionDetail.PaymentDate.ToString("dd/MM/yyyy");
                            ViewState["tdsamt"] = deductionDetail.OriginalTaxDeducted;
                            // Common.DefaultDate means no deducted date, so an empty string is
                            // stored instead of a formatted date.
                            if (deductionDetail.DeductedDate == Common.DefaultDate)
                            {
                                ViewState["tdsdate"] = "";
                            }
                            else
                            {
                                ViewState["tdsdate"] = deductionDetail.DeductedDate.ToString("dd/MM/yyyy");
                            }
                        }
                        else
                        {
                            ShowAlertMessage("Deduction already deleted.\\nClick Show All to refresh details.");
                            return;
                        }

                        string monthclosed = string.Empty;
                        // The month-lock check applies only when hdnIsDRAROVIO is "1" and the user
                        // is not a super admin; otherwise monthclosed stays empty and the check is
                        // skipped.
                        if (hdnIsDRAROVIO.Value == "1" && !SessionHelper.Current.AuthenticationService.AuthenticatedUser.IsSuperAdmin)
                        {
                            monthclosed = IsMonthLocked();
                        }

                        if (monthclosed != string.Empty)
                        {
                            // Formatting the payment date as "MMM/dd/yyyy" and taking the first
                            // three characters gives the abbreviated month name, for example "Mar"
                            // for a March payment. Deletion is refused when that text appears in
                            // the locked-month string.
                            if (monthclosed.Contains(deductionDetail.PaymentDate.ToString("MMM/dd/yyyy").Substring(0, 3)))
                            {
                                ShowAlertMessage("Month is locked.\\nCannot delete deduction.\\n\\nContact administrator for modifying the record.");
                                ClearAllControls();
                                ClearBranchInputControls();
                                return;
                            }
                        }

                        // deleteResult starts at 1, so the delete goes ahead when the license
                        // lacks the DeductionTransfer feature. When the feature is present,
                        // CheckForTransfer must return a value above zero.
                        int deleteResult = 1;
                        if (ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.DeductionTransfer])
                        {
                            deleteResult = new DeductionFacade().CheckForTransfer(deleteBranchID, (int)_formType, (int)_quarter, Common.ConvertToInt(hdnPartPaymentID.Value));
                        }
                        if (deleteResult > 0)
                        {
                            // When the MSMQDedDelete app setting exists, the delete is queued
                            // instead of done here. The row count is lowered at once, but the page
                            // index and the controls are left unchanged.
                            if (ConfigurationManager.AppSettings["MSMQDedDelete"] != null)
                            {
                                // The audit flag passed is 1 when FindString matches the marker,
                                // and the presence flag is 1 when a serial number was stored. The
                                // description joins the ViewState summary with hyphens, then adds
                                // the form and quarter numbers.
                                SendMessageToQueue(deleteBranchID, (int)_formType, (int)_quarter, Common.ConvertToInt(hdnPartPaymentID.Value), (FindString("µDEDDELµ")) ? 1 : 0, ViewState["serialno"] == null ? 0 : 1, SessionHelper.Current.AuthenticationService.AuthenticatedUser.UserID, "Deduction Record Deleted. " + ViewState["serialno"].ToString() + "-" + ViewState["pan"].ToString() + "-" + ViewState["paidamt"].ToString() + "-" + ViewState["paiddate"].ToString() + "-" + ViewState["tdsamt"].ToString() + "-" + ViewState["tdsdate"].ToString() + ".Form Id:" + (int)_formType + ",Quarter:" + (int)_quarter);
                                totalRowCount = totalRowCount > 0 ? totalRowCount - 1 : 0;
                                ShowAlertMessage("Delete process initiated.\\nPlease check after some time.");
                            }
                            else if (new DeductionFacade().DeleteDeductionDetail(deleteBranchID, (int)_formType, (int)_quarter, Common.ConvertToInt(hdnPartPaymentID.Value), true))
                            {
                                // The DEDDEL audit entry is written only when FindString matches
                                // the marker, using the summary stored in ViewState above.
                                if (FindString("µDEDDELµ") && ViewState["serialno"].ToString() != null)
                                {
                                    //Audit trail for Delete Deduction
                                    new DeductorFacade().SaveDataAudit("DEDDEL", SessionHelper.Current.AuthenticationService.AuthenticatedUser.UserID, "Deduction Record Deleted. " + ViewState["serialno"].ToString() + "-" + ViewState["pan"].ToString() + "-" + ViewState["paidamt"].ToString() + "-" + ViewState["paiddate"].ToString() + "-" + ViewState["tdsamt"].ToString() + "-" + ViewState["tdsdate"].ToString() + ".Form Id:" + (int)_formType + ",Quarter:" + (int)_quarter, deleteBranchID);
                                }
                                totalRowCount = totalRowCount > 0 ? totalRowCount - 1 : 0;
                                ShowAlertMessage("Data deleted successfully.");
                                //To ensure that at the time of deleting records on last page it doesn't throw 'no record found'
                                //After deleting control should be transfered to previous existing page
                                int currentPageNum = Convert.ToInt32(selectedPageIndex.Value);
                                int pageSize = Convert.ToInt32(selectedPageSize.Value);
                                // This is the same ceiling page count as in DeleteDeductionDetail.
                                // For example, 11 rows at 5 per page gives 2 + 1 = 3 pages.
                                int maxPagesExist = (totalRowCount - (totalRowCount % pageSize)) / pageSize + ((totalRowCount % pageSize) > 0 ? 1 : 0);
                                if (currentPageNum > maxPagesExist)
                                {
                                    currentPageNum = maxPagesExist;
                                    selectedPageIndex.Value = (currentPageNum == 0) ? "1" : currentPageNum.ToString();
                                }
                                ClearAllControls();
                                // Both clears are needed because ClearAllControls leaves the
                                // branch-input fields alone, such as hdnReportPaymentID and
                                // hdnHasMultiplePayment.
                                ClearBranchInputControls();
                            }
                            else
                            {
                                ShowAlertMessage("Deletion failed.");
                            }
                        }
                        else
                        {
                            ShowAlertMessage("Branch related to the deduction has migrated so existing data cannot be deleted");
                        }
                    }
                    else
                    {
                        ShowAlertMessage("Deduction imported using Daily Import logic cannot be deleted");
                    }
                }
                else
                {
                    ShowAlertMessage("Cannot delete Respective quarter has Locked");
                }
            }
            else
            {
                ShowAlertMessage("Deduction is in use. Cannot delete deduction.");
            }
        }
        catch (Exception ex)
        {
            // Any exception in the chain ends here with a generic failure message that shows the
            // part-payment ID.
            ShowAlertMessage("Deletion failed.\\n" + Common.ConvertToInt(hdnPartPaymentID.Value));
        }
    }
    /// <summary>
    /// Function to prepare the screen for saving deduction
    /// </summary>
    private void SetDefaultValues()
    {
        // "-1" in these hidden fields marks a new, unsaved record for the save and delete methods.
        hdnPartPaymentID.Value = "-1";
        hdnDeductionID.Value = "-1";
        hdnDeducteeID.Value = "-1";
    }

    /// <summary>
    /// Function to clear all controls
    /// </summary>
    private void ClearAllControls()
    {
        // The optional rows are hidden until a loaded record or a chosen section shows them again.
        rwNote.Visible = false;
        AdditionalAcInfo.Visible = false;
        SubAdditionalAcInfo.Visible = false;
        rowAccNo.Visible = false;
        // Hidden IDs go back to the "-1" sentinel, so the next save is treated as new and the link
        // logic sees no challan or link.
        hdnSectionID.Value = "-1";
        hdnEnable.Value = "0";
        hdnDeducteeID.Value = "-1";
        hdnPartPaymentID.Value = "-1";
        hdnChallanID.Value = "-1";
        hdnLinkID.Value = "-1";
        // With "0" here, the next save will not relink a challan unless the challan selection sets
        // it again.
        hdnIsChallanModified.Value = "0";
        hdnIsInvolvedInPP.Value = "-1";
        hdnSelectedSectionID.Value = "";

        txtSerialNo.Text = string.Empty;
        txtName.Text = string.Empty;
        ddlSection.Enabled = true;
        ddlSection.SelectedIndex = -1;
        lblBGLCode.Text = string.Empty;
        txtExcludingTax.Text = string.Empty;
        txtAmtCashDrawn.Text = string.Empty;
        txtAmountOfPayment.Text = string.Empty;
        txtCreditedDate.Text = string.Empty;

        // Rate and book-entry controls are cleared only for forms other than Form24, matching the
        // save path, which reads them only for those forms.
        if (_formType != FormType.Form24)
        {
            txtITRate.Text = string.Empty;
            txtTaxDeductedRate.Text = string.Empty;
            chkBookEntry.Checked = false;
        }
        txtPaymentMade.Text = string.Empty;
        txtIncomeTaxAmount.Text = string.Empty;
        txtCertNo.Text = string.Empty;
        txtSurchargeRate.Text = string.Empty;
        txtSurchargeAmount.Text = string.Empty;
        txtEduCessRate.Text = string.Empty;
        txtEduCessAmount.Text = string.Empty;
        txtTaxDeducted.Text = string.Empty;
        txtTotalValueOfPurchase.Text = string.Empty;
        txtCertDate.Text = string.Empty;
        ddlQuarter.SelectedIndex = -1;
        ddlQuarter.Enabled = false;
        txtChallanSlNo.Text = string.Empty;
        txtChallanSlNo.Enabled = false;
        txtChallanNo.Text = string.Empty;
        txtChallanDate.Text = string.Empty;
        txtTotalAmount.Text = string.Empty;
        chkEdit.Checked = false;
        txtTaxDedDate.Text = string.Empty;
        // The date box's background returns to the colour named in hdnSetColor.
        txtTaxDedDate.BackColor = System.Drawing.Color.FromName(hdnSetColor.Value);
        ddlNonDeductionReason.SelectedIndex = -1;
        chkPartPayment.Checked = false;
        chkPartPayment.Enabled = false;
        btnPartPayment.Enabled = false;
        txtCertNo.Text = string.Empty;
        ddlRateType.SelectedIndex = 0;
        ddlCountries.SelectedIndex = 0;
        ddlNatureofRemittance.SelectedIndex = 0;
        txtAckNo.Text = string.Empty;

        hdnNonDedReason.Value = "-1";
        txtName.Enabled = true;
        ddlSection.Enabled = true;
        txtAmountOfPayment.Enabled = true;
        txtCreditedDate.Enabled = true;
        txtIncomeTaxAmount.Enabled = true;
        // Form26 locks the surcharge and cess inputs; every other form type enables them.
        if (_formType == FormType.Form26)
        {
            txtSurchargeRate.Enabled = false;
            txtSurchargeAmount.Enabled = false;
            txtEduCessRate.Enabled = false;
            txtEduCessAmount.Enabled = false;
        }
        else
        {
            txtSurchargeRate.Enabled = true;
            txtSurchargeAmount.Enabled = true;
            txtEduCessRate.Enabled = true;
            txtEduCessAmount.Enabled = true;
        }
        chkEdit.Enabled = true;
        // The income tax rate box is re-enabled only when IsSYNORO is false; otherwise its enabled
        // state is left as it was.
        if (!IsSYNORO)
        {
            txtITRate.Enabled = true;
        }
        txtTaxDeductedRate.Enabled = false;
        chkBookEntry.Enabled = true;
        txtTaxDeducted.Enabled = false;
        // The tax-deducted date can be edited only when hdnIsVALLARA is "0".
        txtTaxDedDate.Enabled = hdnIsVALLARA.Value == "0";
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

        txtCertNo.Enabled = true;

        txtReferenceNo.Text = string.Empty;

        txtEmailDed.Text = string.Empty;
        txtContactNoDed.Text = string.Empty;
        txtAddressDed.Text = string.Empty;
        txtIdentNumDed.Text = string.Empty;
        ddlDedNonRes.SelectedIndex = 0;
        ddlDedPerEstaIndia.SelectedIndex = 0;


        // The stored summary is cleared so a later delete cannot build its audit text from a
        // previous record.
        ViewState["name"] = null;
        ViewState["pan"] = null;
        ViewState["serialno"] = null;
        ViewState["paidamt"] = null;
        ViewState["paiddate"] = null;
        ViewState["tdsamt"] = null;
        ViewState["tdsdate"] = null;
        // A challan quarter of "0" means no challan quarter is selected after the reset.
        hdnChallanQuarter.Value = "0";

        rowCorrRequest.Visible = false;

    }

    /// <summary>
    /// Function to clear branch input controls
    /// </summary>
    private void ClearBranchInputControls()
    {
        hdnIsSecDeductionsIncluded.Value = "0";
        hdnDeducteeID.Value = "-1";
        hdnReportPaymentID.Value = "-1";
        hdnDeductionID.Value = "-1";
        hdnHasMultiplePayment.Value = "0";
        hdnExcludeST.Value = "0";
        hdnServiceTax.Value = "0";
        hdnExtraPaymentMade.Value = "0";
        txtAccNum.Text = string.Empty;
        txtCode.Text = string.Empty;
        txtExcludingTax.Text = string.Empty;
        txtServiceTax.Text = string.Empty;
        txtNetPayable.Text = string.Empty;
        lblBGLCode.Text = string.Empty;
        txtBankBranchName.Text = string.Empty;
        txtRegNo.Text = string.Empty;
    }
    /// <summary>
    /// Function to get deductee detail
    /// </summary>
    /// <param name="deducteeID"></param>
    private void GetDeducteeDetail(int deducteeID)
    {
        // A null result leaves hdnIsTran and hdnIsValidPAN holding their previous values.
        NonEmployee nonEmployee = new DeducteeFacade().GetNonEmployeeDetail(deducteeID);
        if (nonEmployee != null)
        {
            hdnIsTran.Value = Convert.ToString(nonEmployee.IsTransporter);
            // A non-empty PAN reference sets the flag to "0", which SaveDeductionDetail turns into
            // non-deduction reason "3"; an empty one sets "1".
            hdnIsValidPAN.Value = nonEmployee.PANReference.Length > 0 ? "0" : "1";
        }
    }

    /// <summary>
    /// Function to load Partpayment grid
    /// </summary>
    private void LoadPartPaymentGrid()
    {
        DeductionFacade dedFac = new DeductionFacade();
        // Rows are fetched for the session branch, the current form and quarter, and the part
        // payment held in hdnPartPaymentID.
        List<Deduction> partPaymentDedDetails = dedFac.GetPartPaymentDeductionDetails(Convert.ToInt32(SessionHelper.Current.SelectedBranchID), (int)_formType, (int)_quarter, Convert.ToInt32(hdnPartPaymentID.Value));

        // The projection turns FormType and Quarter into integers for binding and builds a challan
        // label. For example, quarter 2 with serial 15 gives "Q2:15".
        var ppList = from dedDet in partPaymentDedDetails
                     select new
                     {
                         dedDet.DeductionID,
                         dedDet.BranchId,
                         FormType = (int)dedDet.FormType,
                         Quarter = (int)dedDet.Quarter,
                         dedDet.IncomeTax,
                         dedDet.Surcharge,
                         dedDet.EducationCess,
                         dedDet.TaxDeducted,
                         ChallanSerialNo = "Q" + dedDet.ChallanQuarter + ":" + dedDet.ChallanSerialNo
                     };
        rptrPartPayment.DataSource = ppList;
        rptrPartPayment.DataBind();
        // With fewer than five rows the panel is set to a height of 250; otherwise its height is
        // left unchanged.
        if (ppList.Count() < 5)
        {
            partPaymentPanel.Height = 250;
        }
    }
    #endregion
}
