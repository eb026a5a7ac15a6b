/*
 * Runs the paging and detail loading for a deduction page. It fills the branch input form and its
 * hidden fields from one TDSRate record, works out a quarter of the financial year held in the
 * session, and binds the country and remittance lists. The main grid keeps its position in
 * selectedPageIndex and selectedPageSize and counts rows with totalRowCount. The branch input grid
 * keeps hdnBranchInputPageIndex and hdnBranchInputPageSize and asks the facade for its count when
 * it moves. The paging handlers point hoBranchID at a vendor or Form27 branch before loading a
 * page, refresh the status line, and then set hoBranchID back to 0.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI;
using Jalsano.Framework;
using Jalsano.TDS.BusinessLayer.Facade;
using Jalsano.TDS.BusinessObjects;

public partial class Deduction_Deduction : BasePage, System.Web.SessionState.IRequiresSessionState, System.Web.UI.ICallbackEventHandler
{
   /// <summary>
   /// Shows the branch input form for the report payment id and fills it from
   /// TDSRateFacade.GetBranchInputDetail. Most values go into hidden fields, which carry them to
   /// later postbacks. HasMultipleDeductions changes the HideDisaplay argument and how the payment
   /// amounts are split. Fields of the Deductee and NonEmployee types are read by casting the same
   /// tdsRate object with as.
   /// </summary>
   private void LoadBranchInputDetailsBasedOnID(int id, bool HasMultipleDeductions)
        {
            divBranchInput.Visible = true;
            divChallanDetail.Visible = false;
            // HideDisaplay gets 2 when the payment spans several deductions and 1 otherwise.
            // hdnHasMultiplePayment records the same choice as "1" or "0" so the next postback can
            // see it.
            if (HasMultipleDeductions)
            {
                ScriptManager.RegisterStartupScript(Page, Page.GetType(), "HideDisaplay", "HideDisaplay(2);", true);
                hdnHasMultiplePayment.Value = "1";
            }
            else
            {
                ScriptManager.RegisterStartupScript(Page, Page.GetType(), "HideDisaplay", "HideDisaplay(1);", true);
                hdnHasMultiplePayment.Value = "0";
            }
            mvDeduction.ActiveViewIndex = 0;
            TDSRateFacade objFacade = new TDSRateFacade();
            TDSRate tdsRate = objFacade.GetBranchInputDetail(id);
            // Amounts, limits and rates are kept as text in hidden fields. Anything that reads
            // them back has to parse that text.
            hdnIncludeAmt.Value = tdsRate.IncludedAmount.ToString();
            hdnDedAmt.Value = tdsRate.DedAmount.ToString();
            hdnTDSMade.Value = tdsRate.TDSMADE.ToString();
            hdnDeducteeID.Value = (tdsRate as Deductee).DeducteeID.ToString();
            hdnBGLCodeID.Value = tdsRate.BGLCodeID.ToString();
            // hdnReportPaymentID keeps the id this form was loaded for. GetRelatedDeductionsCount
            // reads it back together with hdnDeducteeID and hdnSectionID.
            hdnReportPaymentID.Value = id.ToString();
            hdnPaymentMode.Value = tdsRate.ModeOfPayment.ToString();
            hdnThresholdLimit.Value = tdsRate.ThresholdLimit.ToString();
            hdnTaxRate.Value = tdsRate.ITRate.ToString();
            hdnConTaxRate.Value = (tdsRate as NonEmployee).TaxRate.ToString();
            hdnConLimit.Value = (tdsRate as NonEmployee).TaxRateLimit.ToString();
            // Boolean flags are written as "1" for true and "0" for false, here and for the
            // threshold flags below.
            hdnMakeTDSFromFirstPayment.Value = tdsRate.MakeTDSFromFirstPayment ? "1" : "0";
            hdnPreviousPaymentMade.Value = tdsRate.PaymentAmount.ToString();
            // The name box shows the deductee as name, then serial number in brackets, then a dash
            // and the PAN, all in one string.
            txtName.Text = (tdsRate as Deductee).DeducteeName + " (" + (tdsRate as Deductee).SerialNumber + ")-" + (tdsRate as Deductee).PAN;
            hdnSectionID.Value = tdsRate.SectionID.ToString();
            hdnIsThresholdCrossed.Value = tdsRate.IsThresholdCrossed ? "1" : "0";
            hdnIsConTaxRateCrossed.Value = tdsRate.IsConTaxLimitCrossed ? "1" : "0";
            lblBGLCode.Text = tdsRate.BGLCode + " - " + tdsRate.SectionName;
            txtAccNum.Text = (tdsRate as NonEmployee).BenificiaryAccNo;
            txtCode.Text = (tdsRate as NonEmployee).IFSCCode;
            txtRegNo.Text = tdsRate.STRegNo;
            // Both dates use dd/MM/yyyy. GetCreditedDateQuarter() splits txtCreditedDate on '/'
            // and reads the parts as day, month and year, so that format has to stay.
            hdnCurrentDate.Value = DateTime.Now.ToString("dd/MM/yyyy");
            txtCreditedDate.Text = DateTime.Now.ToString("dd/MM/yyyy");

            // The rate and tax boxes are emptied so figures from an earlier record are not left on
            // screen for this one.
            txtITRate.Text = string.Empty;
            txtIncomeTaxAmount.Text = string.Empty;
            txtTaxDeductedRate.Text = string.Empty;
            txtTaxDeducted.Text = string.Empty;
            // Bank and branch are joined with " / " only when both are non-empty. When only one is
            // non-empty, that one is shown alone. When both are empty, the box is cleared.
            if ((tdsRate as Deductee).BankName == "" && (tdsRate as Deductee).BranchName == "")
            {
                txtBankBranchName.Text = "";
            }
            else if ((tdsRate as Deductee).BankName == "" && (tdsRate as Deductee).BranchName != "")
            {
                txtBankBranchName.Text = (tdsRate as Deductee).BranchName;
            }
            else if ((tdsRate as Deductee).BankName != "" && (tdsRate as Deductee).BranchName == "")
            {
                txtBankBranchName.Text = (tdsRate as Deductee).BankName;
            }
            else
            {
                txtBankBranchName.Text = (tdsRate as Deductee).BankName + " / " + (tdsRate as Deductee).BranchName;
            }

            // hdnCurrentPaymentMade is set in both cases. Only the amount fields below depend on
            // HasMultipleDeductions.
            hdnCurrentPaymentMade.Value = tdsRate.CurrentPaymentMade.ToString();
            if (!HasMultipleDeductions)
            {
                // For a single deduction, the whole excluding-tax amount becomes the amount of
                // payment, and the service tax box takes the stored figure unchanged.
                txtExcludingTax.Text = tdsRate.ExcludeServiceTax.ToString();
                txtServiceTax.Text = tdsRate.ServiceTax.ToString();
                txtAmountOfPayment.Text = tdsRate.ExcludeServiceTax.ToString();
            }
            else
            {
                // Amount of payment is the part left below the contract limit: |TaxRateLimit -
                // (PaymentAmount + TDSMADE + IncludedAmount)|. With a limit of 30000, 20000
                // already paid, 1000 TDS made and 4000 included, it is |30000 - 25000| = 5000.
                // The lines below read this text back, so it has to be set first.
                txtAmountOfPayment.Text = Math.Abs(((tdsRate as NonEmployee).TaxRateLimit) - (tdsRate.PaymentAmount + tdsRate.TDSMADE + tdsRate.IncludedAmount)).ToString();
                // Traced with an excluding-tax figure of 8000, service tax of 800 and the 5000
                // above: hdnExtraPaymentMade is |8000 - 5000| = 3000, txtExcludingTax is
                // round(5000 / 8000 * 8000) = 5000, and txtServiceTax is round(5000 / 8000 * 800)
                // = 500. The service tax is therefore cut in the same ratio as the payment.
                hdnExtraPaymentMade.Value = Math.Abs(tdsRate.ExcludeServiceTax - Convert.ToDouble(txtAmountOfPayment.Text)).ToString();
                txtExcludingTax.Text = (Math.Abs(Math.Round((Convert.ToDouble(txtAmountOfPayment.Text) / tdsRate.ExcludeServiceTax) * tdsRate.ExcludeServiceTax))).ToString();
                txtServiceTax.Text = (Math.Abs(Math.Round((Convert.ToDouble(txtAmountOfPayment.Text) /tdsRate.ExcludeServiceTax) * (tdsRate.ServiceTax)))).ToString();
                // The part of the excluding-tax figure not covered by this deduction: |5000 -
                // 8000| = 3000. Convert.ToInt32 works on this text because txtExcludingTax was
                // rounded to a whole number above.
                hdnExcludeST.Value = Math.Abs(Math.Round(Convert.ToInt32(txtExcludingTax.Text) - tdsRate.ExcludeServiceTax)).ToString();
                // Service tax left over after this deduction: |800 - 500| = 300 in the example
                // above. An empty txtServiceTax counts as 0 here.
                hdnServiceTax.Value = Math.Abs(Math.Round(tdsRate.ServiceTax - Convert.ToInt32((txtServiceTax.Text == "") ? "0" : txtServiceTax.Text))).ToString();
            }

            // The placeholder values PANAPPLIED, PANNOTAVBL and PANINVALID, compared after
            // upper-casing, mark the PAN as not valid ("0"). Any other PAN gives "1".
            hdnIsValidPAN.Value = ((tdsRate as Deductee).PAN.ToUpper() == "PANAPPLIED" ||
                                                    (tdsRate as Deductee).PAN.ToUpper() == "PANNOTAVBL" ||
                                                    (tdsRate as Deductee).PAN.ToUpper() == "PANINVALID") ? "0" : "1";
            // Section id 8 gets Calculate194CAmount as its startup script; every other section
            // gets Calculate. Only one of the two is registered per load.
            if (tdsRate.SectionID != 8)
            {
                ScriptManager.RegisterStartupScript(Page, Page.GetType(), "Calculate", "Calculate();", true);
            }
            else
            {
                ScriptManager.RegisterStartupScript(Page, Page.GetType(), "Calculate194CAmount", "Calculate194CAmount();", true);
            }

            // btnSave follows the user's Save access for the matching deduction screen. A formType
            // other than these four leaves btnSave.Enabled as it was.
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
            CheckLicenseForIB();
        }


        private int GetBranchInputDetailsCount()
        {
            TDSRateFacade objFacade = new TDSRateFacade();

            return objFacade.GetBranchInputDetailsCount(Convert.ToInt32(SessionHelper.Current.SelectedBranchID), (int)_formType,
                                                  hdnIsPaymentSearchActive.Value == "1" ? txtSearchBranchName.Text.Trim() : "", hdnIsPaymentSearchActive.Value == "1" ? txtSearchBranchCode.Text.Trim() : "",
                                                  hdnIsPaymentSearchActive.Value == "1" ? txtSearchVendorName.Text.Trim() : "", hdnIsPaymentSearchActive.Value == "1" ? txtSearchVendorPAN.Text.Trim() : "",
                                                  hdnIsPaymentSearchActive.Value == "1" ? ((txtAmountEnteredFrom.Text.Trim() != "") ? Convert.ToDouble(txtAmountEnteredFrom.Text.Trim()) : -1) : -1,
                                                  hdnIsPaymentSearchActive.Value == "1" ? ((txtAmountEnteredTo.Text.Trim() != "") ? Convert.ToDouble(txtAmountEnteredTo.Text.Trim()) : -1) : -1,
                                                  hdnIsPaymentSearchActive.Value == "1" ? txtSearchBGLCode.Text.Trim() : "",
                                                  hdnIsPaymentSearchActive.Value == "1" ? (txtCreationDate.Text != string.Empty ? Convert.ToDateTime(txtCreationDate.Text) : Common.DefaultDate) : Common.DefaultDate);

        }

        /// <summary>
        /// Reads hdnDeducteeID, hdnSectionID and hdnReportPaymentID, which
        /// LoadBranchInputDetailsBasedOnID fills. It needs that method to have run in this or an
        /// earlier request, otherwise Convert.ToInt32 gets whatever those fields hold.
        /// </summary>
        private int GetRelatedDeductionsCount()
        {
            TDSRateFacade objFacade = new TDSRateFacade();

            return objFacade.GetRelatedDeductionsCount(Convert.ToInt32(SessionHelper.Current.SelectedBranchID), (int)_formType, Convert.ToInt32(hdnDeducteeID.Value), Convert.ToInt32(hdnSectionID.Value), Convert.ToInt32(hdnReportPaymentID.Value));
        }

    /// <summary>
    /// Maps today to a quarter of the financial year that starts on 1 April of
    /// SessionHelper.Current.FinYear. April to June gives 1, July to September 2, October to
    /// December 3, and January to March of the next year 4. Any day outside that year gives 0. With
    /// FinYear Y, a day in August of Y gives 2 and one in February of Y+1 gives 4.
    /// </summary>
    private int GetQuarter()
    {
        // Formatting DateTime.Now as a date and converting it back drops the time of day. That
        // lets a moment late on a quarter's last day still compare <= that quarter's end, which
        // sits at midnight.
        DateTime tdsDate = Convert.ToDateTime(DateTime.Now.ToString("dd/MM/yyyy"));
            DateTime firstQStart = new DateTime(Convert.ToInt32(SessionHelper.Current.FinYear), 4, 1);
            DateTime firstQEnd = new DateTime(Convert.ToInt32(SessionHelper.Current.FinYear), 6, 30);
            DateTime secondQStart = new DateTime(Convert.ToInt32(SessionHelper.Current.FinYear), 7, 1);
            DateTime secondQEnd = new DateTime(Convert.ToInt32(SessionHelper.Current.FinYear), 9, 30);
            DateTime thirdQStart = new DateTime(Convert.ToInt32(SessionHelper.Current.FinYear), 10, 1);
            DateTime thirdQEnd = new DateTime(Convert.ToInt32(SessionHelper.Current.FinYear), 12, 31);
            DateTime fourthQStart = new DateTime(Convert.ToInt32(SessionHelper.Current.FinYear) + 1, 1, 1);
            DateTime fourthQEnd = new DateTime(Convert.ToInt32(SessionHelper.Current.FinYear) + 1, 3, 31);

        if (tdsDate >= firstQStart && tdsDate <= firstQEnd)
        {
            return 1;
        }
        else if (tdsDate >= secondQStart && tdsDate <= secondQEnd)
        {
            return 2;
        }
        else if (tdsDate >= thirdQStart && tdsDate <= thirdQEnd)
        {
            return 3;
        }
        else if (tdsDate >= fourthQStart && tdsDate <= fourthQEnd)
        {
            return 4;
        }
        else
        {
            return 0;
        }
    }

    //This Method  returns the Quarter according to the Credited Date only
    private int GetCreditedDateQuarter()
    {
       
            // The credited date is read as day, month and year in that order. Text with fewer than
            // three '/' parts, or with parts that are not numbers or not a real date, throws here.
            string[] crd = txtCreditedDate.Text.Split('/');
        DateTime tdsDate = new DateTime(Convert.ToInt32(crd[2]), Convert.ToInt32(crd[1]), Convert.ToInt32(crd[0]));
            DateTime firstQStart = new DateTime(Convert.ToInt32(SessionHelper.Current.FinYear), 4, 1);
            DateTime firstQEnd = new DateTime(Convert.ToInt32(SessionHelper.Current.FinYear), 6, 30);
            DateTime secondQStart = new DateTime(Convert.ToInt32(SessionHelper.Current.FinYear), 7, 1);
            DateTime secondQEnd = new DateTime(Convert.ToInt32(SessionHelper.Current.FinYear), 9, 30);
            DateTime thirdQStart = new DateTime(Convert.ToInt32(SessionHelper.Current.FinYear), 10, 1);
            DateTime thirdQEnd = new DateTime(Convert.ToInt32(SessionHelper.Current.FinYear), 12, 31);
            DateTime fourthQStart = new DateTime(Convert.ToInt32(SessionHelper.Current.FinYear) + 1, 1, 1);
            DateTime fourthQEnd = new DateTime(Convert.ToInt32(SessionHelper.Current.FinYear) + 1, 3, 31);

        // Unlike GetQuarter, there is no 0 result. Any date outside the first three ranges returns
        // 4, including one outside the session's financial year.
        if (tdsDate >= firstQStart && tdsDate <= firstQEnd)
        {
            return 1;
        }
        else if (tdsDate >= secondQStart && tdsDate <= secondQEnd)
        {
            return 2;
        }
        else if (tdsDate >= thirdQStart && tdsDate <= thirdQEnd)
        {
            return 3;
        }
        else
        {
            return 4;
        }

    }

    /// <summary>
    /// Binds country names as text and country codes as values. The "Select" item with value -1 is
    /// inserted after DataBind because binding replaces the item list. Selecting index 0 makes it
    /// the default choice.
    /// </summary>
    private void LoadCountries()
    {
        DeductionFacade objFacade = new DeductionFacade();
        DataTable dtCountries = objFacade.GetCountries();
        ddlCountries.DataSource = dtCountries;
        ddlCountries.DataTextField = "COUNTRYNAME";
        ddlCountries.DataValueField = "COUNTRYCODE";
        ddlCountries.DataBind();
        ddlCountries.Items.Insert(0, new ListItem() { Text = "Select", Value = "-1" });
        ddlCountries.SelectedIndex = 0;

    }
    /// <summary>
    /// Same pattern as LoadCountries: PARTICULARS is shown, ID is the value, and the -1 "Select"
    /// entry is added after binding and selected.
    /// </summary>
    private void LoadRemittances()
    {
        DeductionFacade objFacade = new DeductionFacade();
        DataTable dtRemittances = objFacade.GetRemittances();
        ddlNatureofRemittance.DataSource = dtRemittances;
        ddlNatureofRemittance.DataTextField = "PARTICULARS";
        ddlNatureofRemittance.DataValueField = "ID";
        ddlNatureofRemittance.DataBind();
        ddlNatureofRemittance.Items.Insert(0, new ListItem() { Text = "Select", Value = "-1" });
        ddlNatureofRemittance.SelectedIndex = 0;
    }

    /// <summary>
    /// hdnChallanID must already hold a whole number. The TaxDeducted figure the facade returns for
    /// deductions linked to that challan is kept as text in hdnAvlChallanAmt.
    /// </summary>
    private void LoadChallanAmount()
    {
        DeductionFacade objFacade = new DeductionFacade();
        DeductionAmount deductionAmount = objFacade.GetLinkedDeductionsAmount(Convert.ToInt32(hdnChallanID.Value));
        hdnAvlChallanAmt.Value = deductionAmount.TaxDeducted.ToString();
    }


        #region Pagination
        /// <summary>
        /// Goes to page 1 of the main grid using the size in selectedPageSize and the row count in
        /// totalRowCount. It then clears both the deduction and branch input entry controls.
        /// </summary>
        protected void btnFirst_Click(object sender, EventArgs e)
        {
            // When a vendor was clicked, IsSYNORO is set, and the vendor's branch differs from the
            // session branch, hoBranchID points at the vendor branch for the load below. The
            // Form27 check runs second, so ST27QBranchID wins when both apply.
            if (isVendorClick && IsSYNORO && VendorBranchID != SessionHelper.Current.SelectedBranchID)
            {
                hoBranchID = VendorBranchID;
            }
            if (ST27QBranchID != 0)
            {
                if (_formType == FormType.Form27 && ST27QBranchID != SessionHelper.Current.SelectedBranchID)
                {
                    hoBranchID = ST27QBranchID;
                }
            }

            // selectedPageSize must hold a positive whole number. Convert.ToInt32 throws on other
            // text, and UpdateStatus divides by this size.
            int pageSize = Convert.ToInt32(selectedPageSize.Value);

            selectedPageIndex.Value = "1";
            LoadDeductions(1, pageSize);
            UpdateStatus(1, totalRowCount, pageSize);
            ClearAllControls();
            ClearBranchInputControls();
            CheckLicenseForIB();
            // After the load, hoBranchID goes back to 0 whenever it equals either the vendor
            // branch or the Form27 branch, whichever of them set it.
            if (hoBranchID == VendorBranchID)
            {
                hoBranchID = 0;
            }
            if (hoBranchID == ST27QBranchID)
            {
                hoBranchID = 0;
            }
        }

        protected void btnPrevious_Click(object sender, EventArgs e)
        {
            int pageSize = Convert.ToInt32(selectedPageSize.Value);

            // Same branch override as btnFirst_Click, applied before the page check below.
            if (isVendorClick && IsSYNORO && VendorBranchID != SessionHelper.Current.SelectedBranchID)
            {
                hoBranchID = VendorBranchID;
            }
            if (ST27QBranchID != 0)
            {
                if (_formType == FormType.Form27 && ST27QBranchID != SessionHelper.Current.SelectedBranchID)
                {
                    hoBranchID = ST27QBranchID;
                }
            }

            int pageIndex = Convert.ToInt32(selectedPageIndex.Value) - 1;

            // Stepping back from page 1 gives 0. The handler then stops without reloading or
            // touching the status line.
            if (pageIndex <= 0)
            {
                return;
            }
            else
            {
                selectedPageIndex.Value = pageIndex.ToString();
                LoadDeductions(pageIndex, pageSize);
                UpdateStatus(pageIndex, totalRowCount, pageSize);
                ClearAllControls();
                ClearBranchInputControls();
                CheckLicenseForIB();
                if (hoBranchID == VendorBranchID)
                {
                    hoBranchID = 0;
                }
                if (hoBranchID == ST27QBranchID)
                {
                    hoBranchID = 0;
                }
            }
         }

        protected void btnNext_Click(object sender, EventArgs e)
        {
            int pageSize = Convert.ToInt32(selectedPageSize.Value);

            // Page count is whole pages plus one for a partial page. For 45 rows and size 20: (45
            // - 5) / 20 = 2, plus 1 for the remainder, gives 3.
            int noOfPages = ((totalRowCount - (totalRowCount % pageSize)) / pageSize) + ((totalRowCount % pageSize) > 0 ? 1 : 0);

            if (isVendorClick && IsSYNORO && VendorBranchID != SessionHelper.Current.SelectedBranchID)
            {
                hoBranchID = VendorBranchID;
            }
            if (ST27QBranchID != 0)
            {
                if (_formType == FormType.Form27 && ST27QBranchID != SessionHelper.Current.SelectedBranchID)
                {
                    hoBranchID = ST27QBranchID;
                }
            }


            // With no rows the target is 0 rather than the next page. noOfPages is also 0, so the
            // load still runs and UpdateStatus shows the empty "Page 0 of 0" state.
            int pageIndex = (totalRowCount > 0) ? Convert.ToInt32(selectedPageIndex.Value) + 1 : 0;
            // With 45 rows in pages of 20, Next from page 3 asks for page 4. That is more than 3
            // pages, so nothing is reloaded.
            if (noOfPages < pageIndex)
            {
                return;
            }
            else
            {
                selectedPageIndex.Value = pageIndex.ToString();
                LoadDeductions(pageIndex, pageSize);
                UpdateStatus(pageIndex, totalRowCount, pageSize);
                ClearAllControls();
                ClearBranchInputControls();
                CheckLicenseForIB();
                if (hoBranchID == VendorBranchID)
                {
                    hoBranchID = 0;
                }
                if (hoBranchID == ST27QBranchID)
                {
                    hoBranchID = 0;
                }
            }

             }

        protected void btnLast_Click(object sender, EventArgs e)
        {
            int pageSize = Convert.ToInt32(selectedPageSize.Value);
            int noOfPages = ((totalRowCount - (totalRowCount % pageSize)) / pageSize) + ((totalRowCount % pageSize) > 0 ? 1 : 0);

            if (isVendorClick && IsSYNORO && VendorBranchID != SessionHelper.Current.SelectedBranchID)
            {
                hoBranchID = VendorBranchID;
            }
            if (ST27QBranchID != 0)
            {
                if (_formType == FormType.Form27 && ST27QBranchID != SessionHelper.Current.SelectedBranchID)
                {
                    hoBranchID = ST27QBranchID;
                }
            }
            // The last page is the computed page count. With no rows this is 0, which UpdateStatus
            // shows as the empty state.
            selectedPageIndex.Value = noOfPages.ToString();
            LoadDeductions(noOfPages, pageSize);
            UpdateStatus(noOfPages, totalRowCount, pageSize);
            ClearAllControls();
            ClearBranchInputControls();
            CheckLicenseForIB();
            if (hoBranchID == VendorBranchID)
            {
                hoBranchID = 0;
            }
            if (hoBranchID == ST27QBranchID)
            {
                hoBranchID = 0;
            }
        }

        /// <summary>
        /// Changing ddlGoTo applies a new page size but keeps the page typed in txtGoToPage,
        /// clamped to the new page count. On page 3 of 45 rows at size 20, switching to 50 gives
        /// one page, so page 1 is loaded. Page text that is not a number stops the handler before
        /// the new size is saved.
        /// </summary>
        protected void ddlGoTo_SelectedIndexChanged(object sender, EventArgs e)
        {
            int pageIndex;
            if (!int.TryParse(txtGoToPage.Text, out pageIndex))
            {
                return;
            }

            selectedPageSize.Value = ddlGoTo.Text;
            int pageSize = Convert.ToInt32(selectedPageSize.Value);

            int noOfPages = ((totalRowCount - (totalRowCount % pageSize)) / pageSize)
                + ((totalRowCount % pageSize) > 0 ? 1 : 0);

            if (isVendorClick && IsSYNORO && VendorBranchID != SessionHelper.Current.SelectedBranchID)
            {
                hoBranchID = VendorBranchID;
            }
            if (ST27QBranchID != 0)
            {
                if (_formType == FormType.Form27 && ST27QBranchID != SessionHelper.Current.SelectedBranchID)
                {
                    hoBranchID = ST27QBranchID;
                }
            }

         
            // Only the upper end is clamped here. The typed page is used as it is when it is
            // within noOfPages.
            int targetPageIndex = (pageIndex > noOfPages) ? noOfPages : pageIndex;
            selectedPageIndex.Value = targetPageIndex.ToString();
            LoadDeductions(targetPageIndex, pageSize);
            txtGoToPage.Text = targetPageIndex.ToString();
            UpdateStatus(targetPageIndex, totalRowCount, pageSize);
            ClearAllControls();
            ClearBranchInputControls();
            CheckLicenseForIB();
            if (hoBranchID == VendorBranchID)
            {
                hoBranchID = 0;
            }
            if (hoBranchID == ST27QBranchID)
            {
                hoBranchID = 0;
            }
        }

    //This event works when you change the page text box to go that page    
    protected void txtGoToPage_TextChanged(object sender, EventArgs e)
        {
            if (isVendorClick && IsSYNORO && VendorBranchID != SessionHelper.Current.SelectedBranchID)
            {
                hoBranchID = VendorBranchID;
            }
            if (ST27QBranchID != 0)
            {
                if (_formType == FormType.Form27 && ST27QBranchID != SessionHelper.Current.SelectedBranchID)
                {
                    hoBranchID = ST27QBranchID;
                }
            }
            int pageSize = Convert.ToInt32(selectedPageSize.Value);
            int pageIndex;

            // Page text that is not a number, or a number below 1, puts the current page back into
            // the box and loads nothing. A number above the page count loads the last page
            // instead.
            if (!int.TryParse(txtGoToPage.Text, out pageIndex))
            {
                CheckLicenseForIB();
                txtGoToPage.Text = selectedPageIndex.Value;
                return;
            }
            if (pageIndex < 1)
            {
                txtGoToPage.Text = selectedPageIndex.Value;
                return;
            }
            int noOfPages = ((totalRowCount - (totalRowCount % pageSize)) / pageSize)
                + ((totalRowCount % pageSize) > 0 ? 1 : 0);

            int targetPageIndex = (pageIndex > noOfPages) ? noOfPages : pageIndex;
            selectedPageIndex.Value = targetPageIndex.ToString();
            LoadDeductions(targetPageIndex, pageSize);
            UpdateStatus(targetPageIndex, totalRowCount, pageSize);
            ClearAllControls();
            ClearBranchInputControls();
            CheckLicenseForIB();
            if (hoBranchID == VendorBranchID)
            {
                hoBranchID = 0;
            }
            if (hoBranchID == ST27QBranchID)
            {
                hoBranchID = 0;
            }
        }

    // This method is used to update the status of pages to the top of the grid
    private void UpdateStatus(int currentPageIndex, int totalRowCount, int pageSize)
    {
        int startRowIndex = 0;
        int endRowIndex = 0;
        int noOfPages = 0;

        // For page 3, size 20 and 45 rows: the start is (3 - 1) * 20 + 1 = 41, the end is min(60,
        // 45) = 45, and the label reads "Showing 41-45 of 45 [Page 3 of 3]".
        startRowIndex = ((currentPageIndex - 1) * pageSize) + 1;
        endRowIndex = ((startRowIndex + pageSize) - 1) > totalRowCount ? totalRowCount : (startRowIndex + pageSize) - 1;
        noOfPages = ((totalRowCount - (totalRowCount % pageSize)) / pageSize) + ((totalRowCount % pageSize) > 0 ? 1 : 0);

        // With no rows, every paging control is turned off and the page box shows 0. The return
        // skips the button logic below, so ddlGoTo's text is not reset.
        if (totalRowCount > 0)
        {
            ddlGoTo.Enabled = true;
            txtGoToPage.Enabled = true;
            lblGridStatus.Text = string.Format("Showing {0}-{1} of {2} [Page {3} of {4}]", startRowIndex, endRowIndex, totalRowCount, currentPageIndex, noOfPages);
        }
        else
        {
            lblGridStatus.Text = "Showing 0-0 of 0 [Page 0 of 0]";
            btnFirst.Enabled = false;
            btnPrevious.Enabled = false;
            btnNext.Enabled = false;
            btnLast.Enabled = false;
            ddlGoTo.Enabled = false;
            txtGoToPage.Enabled = false;
            txtGoToPage.Text = "0";
            return;
        }

        // First and Previous are off on page 1, and Next and Last are off on the last page. A grid
        // with a single page turns all four off.
        if (currentPageIndex == 1)
        {
            btnFirst.Enabled = false;
            btnPrevious.Enabled = false;

            if (currentPageIndex == noOfPages)
            {
                btnNext.Enabled = false;
                btnLast.Enabled = false;
            }
            else
            {
                btnNext.Enabled = true;
                btnLast.Enabled = true;
            }
        }
        else
        {
            btnFirst.Enabled = true;
            btnPrevious.Enabled = true;

            if (currentPageIndex == noOfPages)
            {
                btnNext.Enabled = false;
                btnLast.Enabled = false;
            }
            else
            {
                btnNext.Enabled = true;
                btnLast.Enabled = true;
            }
        }
        // The size list and page box are set to what was just shown, so a later ddlGoTo or
        // txtGoToPage change starts from the current page and size.
        ddlGoTo.Text = pageSize.ToString();
        txtGoToPage.Text = currentPageIndex.ToString();
    }

    #region Branch Input Pagination
    /// <summary>
    /// Branch input paging follows the main grid but keeps its page and size in
    /// hdnBranchInputPageIndex and hdnBranchInputPageSize. It gets its count from
    /// GetBranchInputDetailsCount, so an active search changes the page count. The note and
    /// additional account rows are hidden when it moves.
    /// </summary>
    protected void btnBranchInputFirst_Click(object sender, EventArgs e)
    {
        if (isVendorClick && IsSYNORO && VendorBranchID != SessionHelper.Current.SelectedBranchID)
        {
            hoBranchID = VendorBranchID;
        }
        if (ST27QBranchID != 0)
        {
            if (_formType == FormType.Form27 && ST27QBranchID != SessionHelper.Current.SelectedBranchID)
            {
                hoBranchID = ST27QBranchID;
            }
        }
        int pageIndex = 1;
        int pageSize = Convert.ToInt32(hdnBranchInputPageSize.Value);
        rwNote.Visible = false;
        AdditionalAcInfo.Visible = false;
        SubAdditionalAcInfo.Visible = false;
        rowAccNo.Visible = false;
        hdnBranchInputPageIndex.Value = pageIndex.ToString();
        LoadBranchInputDetails(pageIndex, pageSize);
        // The count is fetched fresh from the facade rather than kept in a field, so it reflects
        // the current search boxes.
        UpdateBranchInputStatus(pageIndex, GetBranchInputDetailsCount(), pageSize);
        if (hoBranchID == VendorBranchID)
        {
            hoBranchID = 0;
        }
        if (hoBranchID == ST27QBranchID)
        {
            hoBranchID = 0;
        }
    }

    protected void btnBranchInputPrevious_Click(object sender, EventArgs e)
    {
        int pageIndex = (Convert.ToInt32(hdnBranchInputPageIndex.Value)) - 1;
        int pageSize = Convert.ToInt32(hdnBranchInputPageSize.Value);
        int totalRecords = GetBranchInputDetailsCount();
        if (isVendorClick && IsSYNORO && VendorBranchID != SessionHelper.Current.SelectedBranchID)
        {
            hoBranchID = VendorBranchID;
        }
        if (ST27QBranchID != 0)
        {
            if (_formType == FormType.Form27 && ST27QBranchID != SessionHelper.Current.SelectedBranchID)
            {
                hoBranchID = ST27QBranchID;
            }
        }
        AdditionalAcInfo.Visible = false;
        SubAdditionalAcInfo.Visible = false;
        rwNote.Visible = false;
        rowAccNo.Visible = false;
        // Going back from page 1 gives 0. The rows above are still hidden, but no page is loaded.
        if (pageIndex <= 0)
        {
            return;
        }
        else
        {
            hdnBranchInputPageIndex.Value = pageIndex.ToString();
            LoadBranchInputDetails(pageIndex, pageSize);
            UpdateBranchInputStatus(pageIndex, totalRecords, pageSize);
        }
        if (hoBranchID == VendorBranchID)
        {
            hoBranchID = 0;
        }
        if (hoBranchID == ST27QBranchID)
        {
            hoBranchID = 0;
        }
    }

    protected void btnBranchInputNext_Click(object sender, EventArgs e)
    {
        int pageIndex = Convert.ToInt32(hdnBranchInputPageIndex.Value) + 1;
        int pageSize = Convert.ToInt32(hdnBranchInputPageSize.Value);

        int totalRecords = GetBranchInputDetailsCount();
        // For 30 records in pages of 10 there are 3 pages. Next from page 3 asks for page 4 and
        // returns after hiding the rows.
        int noOfPages = ((totalRecords - (totalRecords % pageSize)) / pageSize) + ((totalRecords % pageSize) > 0 ? 1 : 0);
        if (isVendorClick && IsSYNORO && VendorBranchID != SessionHelper.Current.SelectedBranchID)
        {
            hoBranchID = VendorBranchID;
        }
        if (ST27QBranchID != 0)
        {
            if (_formType == FormType.Form27 && ST27QBranchID != SessionHelper.Current.SelectedBranchID)
            {
                hoBranchID = ST27QBranchID;
            }
        }
        rwNote.Visible = false;
        AdditionalAcInfo.Visible = false;
        SubAdditionalAcInfo.Visible = false;
        rowAccNo.Visible = false;
        if (noOfPages < pageIndex)
        {
            return;
        }
        else
        {
            hdnBranchInputPageIndex.Value = pageIndex.ToString();
            LoadBranchInputDetails(pageIndex, pageSize);
            UpdateBranchInputStatus(pageIndex, totalRecords, pageSize);
        }
        if (hoBranchID == VendorBranchID)
        {
            hoBranchID = 0;
        }
        if (hoBranchID == ST27QBranchID)
        {
            hoBranchID = 0;
        }
    }

    protected void btnBranchInputLast_Click(object sender, EventArgs e)
    {
        int pageSize = Convert.ToInt32(hdnBranchInputPageSize.Value);
        int totalRecords = GetBranchInputDetailsCount();
        int noOfPages = ((totalRecords - (totalRecords % pageSize)) / pageSize) + ((totalRecords % pageSize) > 0 ? 1 : 0);
        if (isVendorClick && IsSYNORO && VendorBranchID != SessionHelper.Current.SelectedBranchID)
        {
            hoBranchID = VendorBranchID;
        }
        if (ST27QBranchID != 0)
        {
            if (_formType == FormType.Form27 && ST27QBranchID != SessionHelper.Current.SelectedBranchID)
            {
                hoBranchID = ST27QBranchID;
            }
        }
        rwNote.Visible = false;
        AdditionalAcInfo.Visible = false;
        SubAdditionalAcInfo.Visible = false;
        rowAccNo.Visible = false;
        // With no matching records, noOfPages is 0 and page 0 is requested from
        // LoadBranchInputDetails.
        hdnBranchInputPageIndex.Value = noOfPages.ToString();
        LoadBranchInputDetails(noOfPages, pageSize);
        UpdateBranchInputStatus(noOfPages, totalRecords, pageSize);
        if (hoBranchID == VendorBranchID)
        {
            hoBranchID = 0;
        }
        if (hoBranchID == ST27QBranchID)
        {
            hoBranchID = 0;
        }
    }

    /// <summary>
    /// Applies the page size chosen in ddlBranchInputGoTo and clamps the page typed in
    /// txtBranchInputGoTo to the resulting page count. Page text that is not a number returns at
    /// once, so the old size stays in hdnBranchInputPageSize.
    /// </summary>
    protected void ddlBranchInputGoTo_SelectedIndexChanged(object sender, EventArgs e)
    {
        int pageIndex;
        if (!int.TryParse(txtBranchInputGoTo.Text, out pageIndex))
        {
            return;
        }
        rwNote.Visible = false;
        AdditionalAcInfo.Visible = false;
        SubAdditionalAcInfo.Visible = false;
        rowAccNo.Visible = false;
        hdnBranchInputPageSize.Value = ddlBranchInputGoTo.Text;
        int pageSize = Convert.ToInt32(hdnBranchInputPageSize.Value);

        int totalRecords = GetBranchInputDetailsCount();
        int noOfPages = ((totalRecords - (totalRecords % pageSize)) / pageSize) + ((totalRecords % pageSize) > 0 ? 1 : 0);
        if (isVendorClick && IsSYNORO && VendorBranchID != SessionHelper.Current.SelectedBranchID)
        {
            hoBranchID = VendorBranchID;
        }
        if (ST27QBranchID != 0)
        {
            if (_formType == FormType.Form27 && ST27QBranchID != SessionHelper.Current.SelectedBranchID)
            {
                hoBranchID = ST27QBranchID;
            }
        }

        int targetPageIndex = (pageIndex > noOfPages) ? noOfPages : pageIndex;
        
        hdnBranchInputPageIndex.Value = targetPageIndex.ToString();
        // The hidden fields were just written, so these conversions give the same values as
        // targetPageIndex and pageSize.
        LoadBranchInputDetails(System.Convert.ToInt32(hdnBranchInputPageIndex.Value), System.Convert.ToInt32(hdnBranchInputPageSize.Value));
        txtBranchInputGoTo.Text = targetPageIndex.ToString();
        UpdateBranchInputStatus(targetPageIndex, totalRecords, pageSize);
        if (hoBranchID == VendorBranchID)
        {
            hoBranchID = 0;
        }
        if (hoBranchID == ST27QBranchID)
        {
            hoBranchID = 0;
        }
    }

    //This event works when you change the page text box to go that page 
    protected void txtBranchInputGoTo_TextChanged(object sender, EventArgs e)
    {
        int pageSize = Convert.ToInt32(hdnBranchInputPageSize.Value);
        int pageIndex;
        if (isVendorClick && IsSYNORO && VendorBranchID != SessionHelper.Current.SelectedBranchID)
        {
            hoBranchID = VendorBranchID;
        }
        if (ST27QBranchID != 0)
        {
            if (_formType == FormType.Form27 && ST27QBranchID != SessionHelper.Current.SelectedBranchID)
            {
                hoBranchID = ST27QBranchID;
            }
        }
        rwNote.Visible = false;
        AdditionalAcInfo.Visible = false;
        SubAdditionalAcInfo.Visible = false;
        rowAccNo.Visible = false;
        // Text that is not a number, or a page below 1, restores the current index from
        // hdnBranchInputPageIndex. The count is fetched only once the text is a usable page
        // number.
        if (!int.TryParse(txtBranchInputGoTo.Text, out pageIndex))
        {
            txtBranchInputGoTo.Text = hdnBranchInputPageIndex.Value;
            return;
        }
        if (pageIndex < 1)
        {
            txtBranchInputGoTo.Text = hdnBranchInputPageIndex.Value;
            return;
        }
        int totalRecords = GetBranchInputDetailsCount();
        int noOfPages = ((totalRecords - (totalRecords % pageSize)) / pageSize) + ((totalRecords % pageSize) > 0 ? 1 : 0);
        // A page beyond the count is clamped to the last page. For 30 records at size 10, typing 7
        // loads page 3.
        int targetPageIndex = (pageIndex > noOfPages) ? noOfPages : pageIndex;
        hdnBranchInputPageIndex.Value = targetPageIndex.ToString();
        LoadBranchInputDetails(targetPageIndex, pageSize);
        UpdateBranchInputStatus(targetPageIndex, totalRecords, pageSize);
        if (hoBranchID == VendorBranchID)
        {
            hoBranchID = 0;
        }
        if (hoBranchID == ST27QBranchID)
        {
            hoBranchID = 0;
        }
    }
    #endregion
        #endregion
    }
