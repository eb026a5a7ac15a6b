/*
 * Fills the payment-entry form for one deductee from two DataTables held in ViewState: the
 * deductee's existing deductions and the selected payment rows, of which only the first row is
 * read. It totals the earlier deductions and splits them by whether their payment date falls
 * inside that row's certificate validity window. From those totals it decides whether the
 * threshold limit and the certificate limit are crossed. Those two flags, with the PAN status, the
 * split-payment hidden field and the payment mode, choose the rate, the rounding and the dropdown
 * index written to the controls. For Form26 it adds surcharge and cess and derives an effective
 * rate. When the payment is split, the part above the limit is priced at ITRate in the secondary
 * fields and a client startup script is registered.
 */
using ADODB;
using AjaxControlToolkit;
using Jalsano.Framework;
using Jalsano.TDS.BusinessObjects;
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Configuration;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Control = System.Web.UI.Control;

public partial class Deduction_Deduction : BasePage, IRequiresSessionState, ICallbackEventHandler
{
    /// <summary>
    /// Both "deductions" and "selectPayment" must already be stored in ViewState as DataTables
    /// before this runs. Every computed value ends up in a text box or hidden field, and later
    /// steps read some of them back from those controls rather than from locals, so the order of
    /// the assignments matters.
    /// </summary>
    private void LoadSelectPayment()
    {
        // Reset first so the flag reads "0" on every path that never reaches the assignment
        // further down, such as when neither limit is crossed.
        hdnIsDeductionsIncluded.Value = "0";
        System.Data.DataTable dtDeductions = (System.Data.DataTable)base.ViewState["deductions"];
        System.Data.DataTable table = (System.Data.DataTable)base.ViewState["selectPayment"];
        // Field<decimal> and Field<DateTime> throw InvalidCastException on a DBNull cell, so every
        // projected column must be non-null in each existing deduction row.
        var deds = (from ded in dtDeductions.AsEnumerable()
                    select new
                    {
                        TAXRATE = ded.Field<decimal>("TAXRATE"),
                        NONTDS = ded.Field<decimal>("NONTDS"),
                        INCLUDEDTDS = ded.Field<decimal>("INCLUDEDTDS"),
                        TDSMADEPAYMENT = ded.Field<decimal>("TDSMADEPAYMENT"),
                        TDS = ded.Field<decimal>("TDS"),
                        TOTALPAYMENT = ded.Field<decimal>("TOTALPAYMENT"),
                        PAYMENTDATE = ded.Field<DateTime>("PAYMENTDATE"),
                        PREVTOTSURCHARGE = ded.Field<decimal>("PREVTOTSURCHARGE")
                    }).ToList();

        // These three totals cover every existing deduction regardless of certificate window, so
        // the threshold test and the Form26 surcharge work on the deductee's whole history.
        decimal TOT_EXISTING_PAYMENTS = dtDeductions.AsEnumerable().Sum(item => item.Field<decimal>("TOTALPAYMENT"));
        decimal TOT_EXISTING_TDS = dtDeductions.AsEnumerable().Sum(item => item.Field<decimal>("TDS"));
        decimal TOT_EXISTING_PREVTOTSURCHARGE = dtDeductions.AsEnumerable().Sum(item => item.Field<decimal>("PREVTOTSURCHARGE"));

        // Same non-null rule as above: a DBNull in any projected column, including the bool
        // MAKETDSFROMFIRSTPAYMENT, throws while building this list.
        var reportPayment = (from payment in table.AsEnumerable()
                             select new
                             {
                                 DEDUCTEEID = payment.Field<int>("DEDUCTEEID"),
                                 SERIALNO = payment.Field<int>("SERIALNO"),
                                 NAME = payment.Field<string>("NAME"),
                                 PAN = payment.Field<string>("PAN"),
                                 PAYMENTAMOUNT = payment.Field<decimal>("PAYMENTAMOUNT"),
                                 EXCLUDESERVICETAX = payment.Field<decimal>("EXCLUDESERVICETAX"),
                                 SERVICETAX = payment.Field<decimal>("SERVICETAX"),
                                 THRESHOLDLIMIT = payment.Field<decimal>("THRESHOLDLIMIT"),
                                 CONTAXRATE = payment.Field<decimal>("CONTAXRATE"),
                                 CONLIMIT = payment.Field<decimal>("CONLIMIT"),
                                 STREGNO = payment.Field<string>("STREGNO"),
                                 BGLCODE = payment.Field<string>("BGLCODE"),
                                 SECTIONID = payment.Field<int>("SECTIONID"),
                                 SECTIONNAME = payment.Field<string>("SECTIONNAME"),
                                 BGLCODEID = payment.Field<int>("BGLCODEID"),
                                 ACCOUNTNUMBER = payment.Field<string>("ACCOUNTNUMBER"),
                                 IFSCCODE = payment.Field<string>("IFSCCODE"),
                                 MAKETDSFROMFIRSTPAYMENT = payment.Field<bool>("MAKETDSFROMFIRSTPAYMENT") ? 1 : 0,
                                 BANKNAME = payment.Field<string>("BANKNAME"),
                                 BRANCHNAME = payment.Field<string>("BRANCHNAME"),
                                 MODEOFPAYMENT = payment.Field<int>("MODEOFPAYMENT"),
                                 COUNTID = payment.Field<int>("COUNTID"),
                                 TAXRATE = payment.Field<decimal>("TAXRATE"),
                                 CERTDETAILID = payment.Field<int>("CERTDETAILID"),
                                 CERTNO = payment.Field<string>("CERTNO"),
                                 VALIDFROM = payment.Field<DateTime>("VALIDFROM"),
                                 VALIDTO = payment.Field<DateTime>("VALIDTO")
                             }).ToList();

        // First() throws InvalidOperationException when "selectPayment" has no rows, so an empty
        // selection stops the method here.
        var validFrom = (from item in reportPayment
                         select item.VALIDFROM).First();
        var validTo = (from item in reportPayment
                       select item.VALIDTO).First();

        // Sums NONTDS for earlier deductions whose payment date lies outside the first row's
        // VALIDFROM..VALIDTO window, that is, amounts not covered by the current certificate. Only
        // the split-payment path reads it.
        var TOT_EXIST_NON_TDS_DIFF_CERT = (from item in deds
                                           where item.PAYMENTDATE < (from item1 in reportPayment
                                                                     select item1.VALIDFROM).First() || item.PAYMENTDATE > (from item1 in reportPayment
                                                                                                                            select item1.VALIDTO).First()
                                           select item.NONTDS).Sum();

        // Sums TOTALPAYMENT for earlier deductions dated inside the window, with both ends
        // inclusive. This is the amount already used against the certificate limit, e.g. payments
        // of 50000 and 30000 inside the window and 20000 outside give 80000.
        decimal TOT_EXIST_NON_TDS_SAME_CERT = (from item in dtDeductions.AsEnumerable()
                                               where item.Field<DateTime>("PAYMENTDATE") >= (from item1 in reportPayment
                                                                                             select item1.VALIDFROM).First() && item.Field<DateTime>("PAYMENTDATE") <= (from item1 in reportPayment
                                                                                                                                                                        select item1.VALIDTO).First()
                                               select item.Field<decimal>("TOTALPAYMENT")).Sum();

        // Only the first selected row supplies the deductee, section, rates, limits and
        // certificate used below, and any further rows are ignored.
        var toGetDetails = reportPayment[0];

        int paymentMode = toGetDetails.MODEOFPAYMENT;
        decimal CONLIMIT = 0;
        decimal conRate = 0, ITRate = 0;
        bool IsConLimitCrossed = false;
        bool IsThresholdCrossed = false;
        double surRate = 0;

        conRate = toGetDetails.CONTAXRATE;
        ITRate = toGetDetails.TAXRATE;
        // CONLIMIT becomes the cumulative in-window amount clamped to the row's limit. With a
        // limit of 100000, 80000 already used and a 30000 payment, 110000 is clamped to 100000.
        // With a 10000 payment it stays 90000. A negative limit leaves the local at 0.
        if (toGetDetails.CONLIMIT >= 0)
            CONLIMIT = TOT_EXIST_NON_TDS_SAME_CERT + toGetDetails.EXCLUDESERVICETAX > toGetDetails.CONLIMIT ? toGetDetails.CONLIMIT : TOT_EXIST_NON_TDS_SAME_CERT + toGetDetails.EXCLUDESERVICETAX;

        // A negative CONLIMIT counts as already crossed. In the 100000 example, 80000 + 30000 =
        // 110000 > 100000 sets the flag and 80000 + 10000 does not.
        IsConLimitCrossed = toGetDetails.CONLIMIT >= 0 ? TOT_EXIST_NON_TDS_SAME_CERT + toGetDetails.EXCLUDESERVICETAX > toGetDetails.CONLIMIT : true;
        // When MAKETDSFROMFIRSTPAYMENT is 0 the threshold is tested against cumulative payments.
        // The else branch treats the threshold as crossed from the first payment.
        if (toGetDetails.MAKETDSFROMFIRSTPAYMENT == 0)
        {
            // Compares every earlier payment plus this one with THRESHOLDLIMIT, e.g. 25000 earlier
            // plus 10000 now against a 30000 limit gives 35000 > 30000, so the threshold is
            // crossed.
            IsThresholdCrossed = TOT_EXISTING_PAYMENTS + toGetDetails.EXCLUDESERVICETAX > toGetDetails.THRESHOLDLIMIT ? true : false;
            IsConLimitCrossed = toGetDetails.CONLIMIT >= 0 ? TOT_EXIST_NON_TDS_SAME_CERT + toGetDetails.EXCLUDESERVICETAX > toGetDetails.CONLIMIT : true;
            // The net effect is that the certificate limit only counts as crossed once the
            // threshold is crossed too.
            if (IsThresholdCrossed == true)
                IsConLimitCrossed = IsConLimitCrossed;
            else
                IsConLimitCrossed = false;

            // A split payment prices its first part at the certificate rate, so the whole first
            // part is treated as inside the limit and the overflow is handled in the split section
            // further down.
            if (hdnHasMultiplePayment.Value == "1")
            {
                IsConLimitCrossed = false;
            }

            // The certificate detail id is sent only when the threshold is crossed and the
            // certificate limit is not, and "-1" otherwise.
            hdnCertDetailID.Value = IsThresholdCrossed == false ? "-1" : (IsConLimitCrossed == false ? toGetDetails.CERTDETAILID.ToString() : "-1");
            hdnDeducteeID.Value = toGetDetails.DEDUCTEEID.ToString();
            hdnBGLCodeID.Value = toGetDetails.BGLCODEID.ToString();
            hdnSectionID.Value = toGetDetails.SECTIONID.ToString();
            hdnIsThresholdCrossed.Value = IsThresholdCrossed == true ? "1" : "0";
            hdnCertDetailID.Value = IsThresholdCrossed == false ? "-1" : (IsConLimitCrossed == false ? toGetDetails.CERTDETAILID.ToString() : "-1");
            txtName.Text = toGetDetails.NAME + " (" + toGetDetails.SERIALNO + ")-" + toGetDetails.PAN;
            // "0" marks a PAN that holds one of the three placeholder values, compared
            // case-insensitively through ToUpper. Any other text counts as valid, and that drives
            // the rate override and dropdown choice below.
            hdnIsValidPAN.Value = toGetDetails.PAN.ToUpper() == "PANINVALID" || toGetDetails.PAN.ToUpper() == "PANNOTAVBL"
                || toGetDetails.PAN.ToUpper() == "PANAPPLIED" ? "0" : "1";
            lblBGLCode.Text = toGetDetails.BGLCODE + " - " + toGetDetails.SECTIONNAME;

            // A split payment uses the headroom CONLIMIT minus the in-window amount, e.g. 100000 −
            // 80000 = 20000 of a 30000 payment. Otherwise the whole EXCLUDESERVICETAX is used.
            // Payment mode −1 keeps decimals, and any other mode rounds up with Math.Ceiling. When
            // the limit is not crossed, CONLIMIT equals in-window plus payment, so the headroom is
            // the full payment.
            decimal excludingAmt = paymentMode == -1 ? hdnHasMultiplePayment.Value == "1" ? (CONLIMIT - TOT_EXIST_NON_TDS_SAME_CERT) : toGetDetails.EXCLUDESERVICETAX : Math.Ceiling(hdnHasMultiplePayment.Value == "1" ?
                (CONLIMIT - TOT_EXIST_NON_TDS_SAME_CERT) : toGetDetails.EXCLUDESERVICETAX);
            txtAmountOfPayment.Text = excludingAmt.ToString();

            txtCreditedDate.Text = DateTime.Now.ToString("dd/MM/yyyy");
            // Index 3 for a placeholder PAN. When the threshold is crossed, index 0 if the
            // certificate limit is crossed on a non-split payment and 1 otherwise. When it is not
            // crossed, index 5. A later step may still move index 0 to 5.
            ddlNonDeductionReason.SelectedIndex = hdnIsValidPAN.Value != "1" ? 3 : (IsThresholdCrossed == true ? (hdnHasMultiplePayment.Value != "1" && IsConLimitCrossed == true ? 0 : 1) : 5);
            txtAccNum.Text = toGetDetails.ACCOUNTNUMBER.Trim();
            txtCode.Text = toGetDetails.IFSCCODE.Trim().ToUpper();
            txtBankBranchName.Text = toGetDetails.BRANCHNAME.Trim();
            txtRegNo.Text = toGetDetails.STREGNO.Trim();
            // The part of this payment not in the first part: 30000 − 20000 = 10000 in the split
            // example, and 0 when the whole payment is used in mode −1.
            hdnExtraPaymentMade.Value = (toGetDetails.EXCLUDESERVICETAX - Convert.ToDecimal(txtAmountOfPayment.Text)).ToString();
            // Decimal division by a zero EXCLUDESERVICETAX throws DivideByZeroException. Otherwise
            // this is the first-part amount rounded to a whole number.
            txtExcludingTax.Text = Math.Round((Convert.ToDecimal(txtAmountOfPayment.Text) / toGetDetails.EXCLUDESERVICETAX) * toGetDetails.EXCLUDESERVICETAX).ToString();
            // When split, service tax is prorated to the first part, e.g. 20000 of 30000 with 4500
            // service tax gives 3000. Otherwise the full service tax is rounded.
            txtServiceTax.Text = hdnHasMultiplePayment.Value == "1" ? Math.Abs(Math.Round((Convert.ToDecimal(txtAmountOfPayment.Text) / toGetDetails.EXCLUDESERVICETAX) * toGetDetails.SERVICETAX)).ToString() : Math.Round(toGetDetails.SERVICETAX).ToString();
            // Provisional net payable before any tax is subtracted, overwritten below once the tax
            // is known.
            txtNetPayable.Text = (Common.ConvertToDouble(txtServiceTax.Text.Trim()) + Common.ConvertToDouble(txtExcludingTax.Text)).ToString();
            if (ddlNonDeductionReason.SelectedIndex == 1)
            {
                txtCertNo.Text = toGetDetails.CERTNO;
            }
            // Reads hdnServiceTax as posted, so it holds whatever an earlier request left there.
            // The split section overwrites this total.
            decimal totalPaymentMade = Convert.ToDecimal(hdnExtraPaymentMade.Value) + Convert.ToDecimal(hdnServiceTax.Value);
            // && binds tighter than ||, so the rows kept are those inside the certificate window
            // when the limit is not crossed, or every row when it is crossed. Rows are grouped by
            // their recorded TAXRATE.
            var deductionInfo = (from ded in deds
                                 where IsConLimitCrossed == false &&
                                 (ded.PAYMENTDATE >= (from item in reportPayment
                                                      select item.VALIDFROM).First() && ded.PAYMENTDATE <= (from item in reportPayment
                                                                                                            select item.VALIDTO).First()) || IsConLimitCrossed == true
                                 group ded by ded.TAXRATE into g
                                 let taxRate = ((hdnIsValidPAN.Value == "0" && ((conRate < 20 && conRate > 0) || (ITRate <= 20 && ITRate > 0)))) ? 20 : g.Key
                                 select new
                                 {
                                     taxRate,
                                     TOTALPAYMENT = g.Sum(item => item.TOTALPAYMENT),
                                     TDSMade = g.Sum(item => item.TDS),
                                     TDSOnTax = (g.Sum(item => item.TOTALPAYMENT) * taxRate / 100),
                                     RemainingTDS = (Math.Ceiling(g.Sum(item => item.TOTALPAYMENT) * taxRate / 100) - g.Sum(item => item.TDS))
                                 }).ToList();

            // Tax fields are filled only when a limit is crossed. Otherwise the final else clears
            // them.
            if ((IsConLimitCrossed == true) || (IsThresholdCrossed == true))
            {
                if (hdnIsValidPAN.Value == "0")
                {
                    // Trace for a placeholder PAN: conRate 10 and ITRate 2 give conRate 20, and
                    // then ITRate 20. conRate 1 and ITRate 10 give conRate 10 (ITRate's value) and
                    // ITRate stays 10. conRate is updated first and the ITRate test compares
                    // against that new value.
                    conRate = hdnIsValidPAN.Value == "0" && conRate < 20 && conRate > 0 && ITRate < (conRate) ? 20 : ITRate;
                    ITRate = (hdnIsValidPAN.Value == "0" && ITRate < 20 && ITRate > 0 && ITRate < (conRate)) ? 20 : ITRate;
                }
                // The certificate rate is shown while the limit is not crossed, and ITRate once it
                // is.
                txtITRate.Text = (Math.Round((IsConLimitCrossed == false ? conRate : ITRate), 2)).ToString();
                txtTaxDeductedRate.Text = (Math.Round((IsConLimitCrossed == false ? conRate : ITRate), 2)).ToString();

                decimal incomeTaxAmount = 0;
                // The two branches differ only when the limit is crossed: with a non-zero conRate
                // the unpaid RemainingTDS of earlier deductions is added to tax on this payment.
                // Below the limit both charge conRate on in-window plus this payment, minus TDS
                // already made, or on the headroom alone when split.
                if (conRate == 0)
                {
                    incomeTaxAmount = IsConLimitCrossed == false ? (hdnHasMultiplePayment.Value == "1" ? ((CONLIMIT - TOT_EXIST_NON_TDS_SAME_CERT) * conRate / 100) : (toGetDetails.EXCLUDESERVICETAX + TOT_EXIST_NON_TDS_SAME_CERT) * conRate / 100 - deductionInfo.Sum(item => item.TDSMade)) :
                        toGetDetails.EXCLUDESERVICETAX * ITRate / 100;
                }
                else
                {
                    incomeTaxAmount = IsConLimitCrossed == false ? (hdnHasMultiplePayment.Value == "1" ? ((CONLIMIT - TOT_EXIST_NON_TDS_SAME_CERT) * conRate / 100) : (toGetDetails.EXCLUDESERVICETAX + TOT_EXIST_NON_TDS_SAME_CERT) * conRate / 100 - deductionInfo.Sum(item => item.TDSMade)) :
                        toGetDetails.EXCLUDESERVICETAX * ITRate / 100 + deductionInfo.Sum(item => item.RemainingTDS);
                }

                // A zero or negative computed tax moves index 0 to index 5.
                if (incomeTaxAmount <= 0 && ddlNonDeductionReason.SelectedIndex == 0)
                {
                    ddlNonDeductionReason.SelectedIndex = 5;
                }

                // An empty text means no tax. Mode −1 keeps two decimals, and other modes use
                // banker's rounding to a whole number, e.g. 12.5 → 12 and 13.5 → 14.
                txtIncomeTaxAmount.Text = (incomeTaxAmount > 0) ? (paymentMode == -1 ? Math.Round(incomeTaxAmount, 2) : Math.Round(incomeTaxAmount, 0, MidpointRounding.ToEven)).ToString() : string.Empty;
                if (!IsConLimitCrossed)
                {
                    if (hdnHasMultiplePayment.Value != "1")
                    {
                        // The floor applies to a non-split payment: if the tax is below 90% of
                        // this payment at conRate, it is reset to the full amount rounded up. E.g.
                        // 10000 at 1% gives 100, so a computed 50 (< 90) becomes 100.
                        if (incomeTaxAmount < (toGetDetails.EXCLUDESERVICETAX * conRate / 100 * 90 / 100))
                        {
                            incomeTaxAmount = toGetDetails.EXCLUDESERVICETAX * conRate / 100;
                            incomeTaxAmount = Math.Ceiling(incomeTaxAmount);
                            txtIncomeTaxAmount.Text = incomeTaxAmount.ToString();
                        }
                    }
                }
                else
                {
                    // Same 90% floor at ITRate, but rounded with banker's rounding instead of up.
                    if (incomeTaxAmount < (toGetDetails.EXCLUDESERVICETAX * ITRate / 100 * 90 / 100))
                    {
                        incomeTaxAmount = toGetDetails.EXCLUDESERVICETAX * ITRate / 100;
                        incomeTaxAmount = Math.Round(incomeTaxAmount, 0, MidpointRounding.ToEven);
                        txtIncomeTaxAmount.Text = incomeTaxAmount.ToString();
                    }
                }
                // Surcharge and cess are added only for Form26. For other forms the fields keep
                // the text they already hold, which the later sums still read.
                if (_formType == FormType.Form26)
                {
                    if ((Common.ConvertToDouble(TOT_EXISTING_PAYMENTS) + Common.ConvertToDouble(txtAmountOfPayment.Text) + Common.ConvertToInt(txtPaymentMade.Text)) > 10000000 && Convert.ToDouble(txtITRate.Text) > 0)
                    {
                        txtSurchargeRate.Text = hdnSur.Value;
                        // Surcharge is charged on this tax plus all earlier TDS, minus surcharge
                        // already recorded, then rounded up. E.g. (2000 + 8000) × 10 / 100 − 600 =
                        // 400.
                        txtSurchargeAmount.Text = (Math.Ceiling(Common.ConvertToDouble((Common.ConvertToDouble(txtIncomeTaxAmount.Text) + Common.ConvertToDouble(TOT_EXISTING_TDS))
                            * Common.ConvertToDouble(hdnSur.Value)) / 100 - Common.ConvertToDouble(TOT_EXISTING_PREVTOTSURCHARGE))).ToString();
                    }
                    if (Convert.ToDouble(txtITRate.Text) > 0)
                    {
                        // Cess is 4 for a FinYear at or above the cutoff in the code and 3 below
                        // it. Convert.ToInt32 needs FinYear to be numeric. E.g. (2000 + 400) ×
                        // 0.04 = 96.
                        txtEduCessRate.Text = Convert.ToInt32(SessionHelper.Current.FinYear) >= 2018 ? "4" : "3";
                        txtEduCessAmount.Text = (Math.Ceiling(((Common.ConvertToDouble(txtIncomeTaxAmount.Text) + Common.ConvertToDouble(txtSurchargeAmount.Text)) *
                        (Convert.ToInt32(SessionHelper.Current.FinYear) >= 2018 ? 0.04 : 0.03)))).ToString();
                    }
                }
                // The total deducted is income tax plus whatever the surcharge and cess boxes
                // hold, including values left from earlier requests when they were not set above.
                incomeTaxAmount += Convert.ToDecimal(Common.ConvertToDouble(txtSurchargeAmount.Text) +
                    Common.ConvertToDouble(txtEduCessAmount.Text));
                txtTaxDeducted.Text = incomeTaxAmount > 0 ? (paymentMode == -1 ? Math.Round(incomeTaxAmount, 2) : Math.Round(incomeTaxAmount, 0, MidpointRounding.ToEven)).ToString() : string.Empty;
                // Neither the income tax nor the total deducted may exceed the payment amount. If
                // one does, it is capped to the amount text.
                if (Common.ConvertToDouble(txtIncomeTaxAmount.Text) > Common.ConvertToDouble(txtAmountOfPayment.Text))
                {
                    txtIncomeTaxAmount.Text = txtAmountOfPayment.Text;
                }
                if (Common.ConvertToDouble(txtTaxDeducted.Text) > Common.ConvertToDouble(txtAmountOfPayment.Text))
                {
                    txtTaxDeducted.Text = txtAmountOfPayment.Text;
                }
                // For Form26 the effective rate stacks surcharge and cess on the base rate, e.g. 2
                // with surcharge 10 gives 0.2, and cess 4 on 2.2 gives 0.088, so 2.29 is shown.
                if (incomeTaxAmount > 0)
                {
                    txtTaxDedDate.Text = DateTime.Now.ToString("dd/MM/yyyy");
                    if (_formType == FormType.Form26)
                    {
                        surRate = Common.ConvertToDouble(txtITRate.Text) > 0 ? Common.ConvertToDouble(txtITRate.Text) *
                        (Common.ConvertToDouble(txtSurchargeRate.Text) / 100) : Common.ConvertToDouble(txtSurchargeRate.Text);
                        double eduCess = Common.ConvertToDouble(txtITRate.Text) > 0 ? (Common.ConvertToDouble(txtITRate.Text) + surRate) * (Common.ConvertToDouble(txtEduCessRate.Text) / 100)
                            : Common.ConvertToDouble(txtEduCessRate.Text);
                        txtTaxDeductedRate.Text = (Math.Round(Common.ConvertToDouble(txtITRate.Text) + surRate + eduCess, 2)).ToString();
                    }
                }
                else
                {
                    // No positive tax means the rate and date fields are cleared, so the display
                    // matches the empty tax boxes.
                    txtTaxDedDate.Text = string.Empty;
                    txtITRate.Text = string.Empty;
                    txtTaxDeductedRate.Text = string.Empty;
                }
                // When the threshold is crossed and the limit is not, with conRate ≥ 0, the result
                // is "1". When the threshold and limit are both crossed, it is "1" if the existing
                // deductions carry any NONTDS. If the threshold is not crossed, it is "0".
                hdnIsDeductionsIncluded.Value = IsThresholdCrossed == true ? !IsConLimitCrossed && conRate >= 0 ? (!IsConLimitCrossed ? "1" : "0") :
                    ((from item in deds
                      select item.NONTDS).Sum() > 0 ? "1" : "0")
                    : "0";
                // A "1" survives only if the shown income tax differs from the plain payment ×
                // rate / 100, meaning earlier deductions changed the figure.
                hdnIsDeductionsIncluded.Value = hdnIsDeductionsIncluded.Value == "1" ? (((Common.ConvertToDouble(txtAmountOfPayment.Text) * Common.ConvertToDouble(txtITRate.Text) / 100) != Common.ConvertToDouble(txtIncomeTaxAmount.Text)) ? "1" : "0") : "0";
                // Net payable is service tax plus amount minus total tax deducted, e.g. 3000 +
                // 20000 − 500 = 22500.
                txtNetPayable.Text = (Common.ConvertToDouble(txtServiceTax.Text) + Common.ConvertToDouble(txtExcludingTax.Text) - Common.ConvertToDouble(txtTaxDeducted.Text)).ToString();

                // Split payment: the part above the limit is priced at ITRate in the secondary
                // fields.
                if (hdnHasMultiplePayment.Value == "1")
                {
                    // Overflow above the limit plus non-TDS amounts outside the certificate
                    // window, e.g. 10000 + 5000 = 15000. The displayed payment removes the 5000
                    // again, but the rate amount is charged on the full 15000 (300 at 2%).
                    decimal paymentMade = (TOT_EXIST_NON_TDS_SAME_CERT + toGetDetails.EXCLUDESERVICETAX - CONLIMIT + TOT_EXIST_NON_TDS_DIFF_CERT);
                    hdnIsSecDeductionsIncluded.Value = (TOT_EXIST_NON_TDS_DIFF_CERT > 0 && conRate >= 0) ? "1" : "0";
                    hdnExcludeST.Value = Math.Round(toGetDetails.EXCLUDESERVICETAX - Convert.ToDecimal(txtExcludingTax.Text)).ToString();
                    // The remaining service tax is the total minus the prorated first-part share,
                    // e.g. 4500 − 3000 = 1500.
                    hdnServiceTax.Value = Math.Abs(Math.Round(toGetDetails.SERVICETAX - Convert.ToInt32(txtServiceTax.Text == "" ? "0" : txtServiceTax.Text))).ToString();
                    hdnNonDedReason.Value = "0";
                    txtPaymentMade.Text = (paymentMode == -1 ? (paymentMade - TOT_EXIST_NON_TDS_DIFF_CERT) : Math.Ceiling(paymentMade - TOT_EXIST_NON_TDS_DIFF_CERT)).ToString();
                    txtRate.Text = Math.Round(ITRate, 2).ToString();
                    txtRateAmount.Text = (paymentMode == -1 ? paymentMade * ITRate / 100 : Math.Ceiling(paymentMade * ITRate / 100)).ToString();
                    // Recomputed from the second-part amount just shown plus the remaining service
                    // tax, replacing the earlier value.
                    totalPaymentMade = Convert.ToDecimal(txtPaymentMade.Text) + Convert.ToDecimal(hdnServiceTax.Value);
                    if (_formType == FormType.Form26)
                    {
                        // The else clears the secondary surcharge and cess fields, but the two
                        // assignments after it refill the cess fields, so only the surcharge stays
                        // empty below the 10,000,000 total.
                        if ((TOT_EXISTING_PAYMENTS + Common.ConvertToInt(txtPaymentMade.Text) + Common.ConvertToInt(txtAmountOfPayment.Text)) > 10000000)
                        {
                            if (txtRate.Text != "")
                            {
                                txtSecSurchargeRate.Text = hdnSur.Value;
                                txtSecSurchargeAmount.Text = Math.Ceiling(Common.ConvertToDouble(Common.ConvertToDouble(txtRateAmount.Text) * Common.ConvertToDouble(hdnSur.Value) / 100)).ToString();
                            }
                        }
                        else
                        {
                            txtSecSurchargeRate.Text = string.Empty;
                            txtSecSurchargeAmount.Text = string.Empty;
                            txtSecEduCessRate.Text = string.Empty;
                            txtSecEduCessAmount.Text = string.Empty;
                        }
                        txtSecEduCessRate.Text = Convert.ToInt32(SessionHelper.Current.FinYear) >= 2018 ? "4" : "3";
                        txtSecEduCessAmount.Text = (Math.Ceiling(((Common.ConvertToDouble(txtRateAmount.Text) + Common.ConvertToDouble(txtSecSurchargeAmount.Text)) *
                        (Convert.ToInt32(SessionHelper.Current.FinYear) >= 2018 ? 0.04 : 0.03)))).ToString();
                    }
                    if (txtPaymentMade.Text != "")
                    {
                        // Same stacking as the first part: rate, plus rate × surcharge/100, plus
                        // cess on both, without rounding the rate.
                        double surRate1 = Common.ConvertToDouble(txtRate.Text) > 0 ? Common.ConvertToDouble(txtRate.Text) *
                        (Common.ConvertToDouble(txtSecSurchargeRate.Text) / 100) : Common.ConvertToDouble(txtSecSurchargeRate.Text);
                        double eduCess1 = Common.ConvertToDouble(txtRate.Text) > 0 ? (Common.ConvertToDouble(txtRate.Text) + surRate1) * (Common.ConvertToDouble(txtSecEduCessRate.Text) / 100)
                        : Common.ConvertToDouble(txtSecEduCessRate.Text);

                        txtSecTaxDeductedRate.Text = (Common.ConvertToDouble(txtRate.Text) + surRate1 + eduCess1).ToString();
                        double totalTaxDeducted = 0;
                        totalTaxDeducted = (Common.ConvertToDouble(txtRateAmount.Text) + Common.ConvertToDouble(txtSecSurchargeAmount.Text) + Common.ConvertToDouble(txtSecEduCessAmount.Text));
                        txtSecTaxDeducted.Text = Math.Round(totalTaxDeducted, 2).ToString();
                    }
                    else
                    {
                        txtTaxDedDate.Text = string.Empty;
                        txtRate.Text = string.Empty;
                        txtTaxDeductedRate.Text = string.Empty;
                    }
                    // Payable is second-part payment plus its service tax minus rate amount,
                    // surcharge and cess, e.g. 11500 − (300 + 0 + 12) = 11188, rounded up unless
                    // the mode is −1.
                    decimal finalPayment = totalPaymentMade - Convert.ToDecimal((Common.ConvertToDouble(txtRateAmount.Text) + Common.ConvertToDouble(txtSecSurchargeAmount.Text) + Common.ConvertToDouble(txtSecEduCessAmount.Text)));
                    txtPayable.Text = (paymentMode == -1 ? finalPayment : Math.Ceiling(finalPayment)).ToString();
                    // Registers the client call HideDisaplay(2) to run after the page loads. The
                    // fixed key means it is registered at most once per response.
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "HideDisaplay", "HideDisaplay(2);", true);
                }
            }
            else
            {
                // Neither limit crossed, so no deduction applies and all tax fields are emptied.
                txtITRate.Text = string.Empty;
                txtTaxDeductedRate.Text = string.Empty;
                txtIncomeTaxAmount.Text = string.Empty;
                txtTaxDeducted.Text = string.Empty;
                txtTaxDedDate.Text = string.Empty;
            }

        }
        else
        {
            // With MAKETDSFROMFIRSTPAYMENT set, tax applies from the first payment, so only the
            // certificate limit is tested.
            IsThresholdCrossed = true;
            IsConLimitCrossed = toGetDetails.CONLIMIT >= 0 ? TOT_EXIST_NON_TDS_SAME_CERT + toGetDetails.EXCLUDESERVICETAX > toGetDetails.CONLIMIT : true;
            IsConLimitCrossed = IsThresholdCrossed == true ? IsConLimitCrossed : false;

            if (hdnHasMultiplePayment.Value == "1")
            {
                IsConLimitCrossed = false;
            }

            hdnDeducteeID.Value = toGetDetails.DEDUCTEEID.ToString();
            hdnBGLCodeID.Value = toGetDetails.BGLCODEID.ToString();
            hdnSectionID.Value = toGetDetails.SECTIONID.ToString();
            // Without a threshold test, the certificate id is sent whenever the limit is not
            // crossed.
            hdnCertDetailID.Value = IsConLimitCrossed == false ? toGetDetails.CERTDETAILID.ToString() : "-1";
            txtName.Text = toGetDetails.NAME + " (" + toGetDetails.SERIALNO + ")-" + toGetDetails.PAN;
            hdnIsValidPAN.Value = toGetDetails.PAN.ToUpper() == "PANINVALID" || toGetDetails.PAN.ToUpper() == "PANNOTAVBL"
                || toGetDetails.PAN.ToUpper() == "PANAPPLIED" ? "0" : "1";
            lblBGLCode.Text = toGetDetails.BGLCODE + " - " + toGetDetails.SECTIONNAME;

            // When the payment is split, the first part is the headroom that the payments in the
            // certificate window leave under the limit, as in the branch above.
            decimal excludingAmt = paymentMode == -1 ? hdnHasMultiplePayment.Value == "1" ? (CONLIMIT - TOT_EXIST_NON_TDS_SAME_CERT) : toGetDetails.EXCLUDESERVICETAX : Math.Ceiling(hdnHasMultiplePayment.Value == "1" ?
                (CONLIMIT - TOT_EXIST_NON_TDS_SAME_CERT) : toGetDetails.EXCLUDESERVICETAX);
            txtAmountOfPayment.Text = excludingAmt.ToString();

            txtCreditedDate.Text = DateTime.Now.ToString("dd/MM/yyyy");
            ddlNonDeductionReason.SelectedIndex = hdnIsValidPAN.Value != "1" ? 3 : (IsThresholdCrossed == true ? (hdnHasMultiplePayment.Value != "1" && IsConLimitCrossed == true ? 0 : 1) : 5);
            txtAccNum.Text = toGetDetails.ACCOUNTNUMBER.Trim();
            txtCode.Text = toGetDetails.IFSCCODE.Trim().ToUpper();
            txtBankBranchName.Text = toGetDetails.BRANCHNAME.Trim();
            txtRegNo.Text = toGetDetails.STREGNO.Trim();
            hdnExtraPaymentMade.Value = (toGetDetails.EXCLUDESERVICETAX - Convert.ToDecimal(txtAmountOfPayment.Text)).ToString();
            txtExcludingTax.Text = Math.Round((Convert.ToDecimal(txtAmountOfPayment.Text) / toGetDetails.EXCLUDESERVICETAX) * toGetDetails.EXCLUDESERVICETAX).ToString();
            txtServiceTax.Text = hdnHasMultiplePayment.Value == "1" ? Math.Abs(Math.Round((Convert.ToDecimal(txtAmountOfPayment.Text) / toGetDetails.EXCLUDESERVICETAX) * toGetDetails.SERVICETAX)).ToString() : Math.Round(toGetDetails.SERVICETAX).ToString();
            txtNetPayable.Text = (Common.ConvertToDouble(txtServiceTax.Text.Trim()) + Common.ConvertToDouble(txtExcludingTax.Text)).ToString();
            if (ddlNonDeductionReason.SelectedIndex == 1)
            {
                txtCertNo.Text = toGetDetails.CERTNO;
            }
            // Same posted hdnServiceTax read as in the first branch, replaced in the split
            // section.
            decimal totalPaymentMade = Convert.ToDecimal(hdnExtraPaymentMade.Value) + Convert.ToDecimal(hdnServiceTax.Value);

            if ((IsConLimitCrossed == true) || (IsThresholdCrossed == true))
            {
                if (hdnIsValidPAN.Value == "0")
                {
                    conRate = hdnIsValidPAN.Value == "0" && conRate < 20 && conRate > 0 && ITRate < (conRate) ? 20 : ITRate;
                    ITRate = (hdnIsValidPAN.Value == "0" && ITRate < 20 && ITRate > 0 && ITRate < (conRate)) ? 20 : ITRate;
                }
                if (hdnHasMultiplePayment.Value == "1")
                {
                    IsConLimitCrossed = false;
                }
                txtITRate.Text = (Math.Round((IsConLimitCrossed == false ? conRate : ITRate), 2)).ToString();
                txtTaxDeductedRate.Text = (Math.Round((IsConLimitCrossed == false ? conRate : ITRate), 2)).ToString();
                // Unlike the first branch, earlier deductions and their TDS are not reckoned here.
                // Tax is just the rate on the headroom (when split) or on this payment.
                var incomeTaxAmount = IsConLimitCrossed == false ?
                    (hdnHasMultiplePayment.Value == "1" ? ((CONLIMIT - TOT_EXIST_NON_TDS_SAME_CERT) * conRate / 100) : toGetDetails.EXCLUDESERVICETAX * conRate / 100) :
                   toGetDetails.EXCLUDESERVICETAX * ITRate / 100;

                // With the "HigherRupee" round-off setting, tax is rounded up before the display
                // rounding below.
                if (hdnRoundOff.Value == "HigherRupee")
                {
                    incomeTaxAmount = Math.Ceiling(incomeTaxAmount);
                }
                txtIncomeTaxAmount.Text = incomeTaxAmount > 0 ? (paymentMode == -1 ? Math.Round(incomeTaxAmount, 2) : Math.Round(incomeTaxAmount, 0, MidpointRounding.ToEven)).ToString() : string.Empty;
                if (_formType == FormType.Form26)
                {
                    if (((TOT_EXISTING_PAYMENTS + Common.ConvertToInt(txtAmountOfPayment.Text) + Common.ConvertToInt(txtPaymentMade.Text)) > 10000000) && (Convert.ToDouble(txtITRate.Text) > 0))
                    {
                        txtSurchargeRate.Text = hdnSur.Value;
                        txtSurchargeAmount.Text = (Math.Ceiling(Common.ConvertToDouble((Common.ConvertToDouble(txtIncomeTaxAmount.Text) + Common.ConvertToDouble(TOT_EXISTING_TDS))
                            * Common.ConvertToDouble(hdnSur.Value)) / 100 - Common.ConvertToDouble(TOT_EXISTING_PREVTOTSURCHARGE))).ToString();
                    }
                    if (Convert.ToDouble(txtITRate.Text) > 0)
                    {
                        txtEduCessRate.Text = Convert.ToInt32(SessionHelper.Current.FinYear) >= 2018 ? "4" : "3";
                        txtEduCessAmount.Text = (Math.Ceiling(((Common.ConvertToDouble(txtIncomeTaxAmount.Text) + Common.ConvertToDouble(txtSurchargeAmount.Text)) *
                        (Convert.ToInt32(SessionHelper.Current.FinYear) >= 2018 ? 0.04 : 0.03)))).ToString();
                    }
                }
                incomeTaxAmount += Convert.ToDecimal(Common.ConvertToDouble(txtSurchargeAmount.Text) +
                    Common.ConvertToDouble(txtEduCessAmount.Text));
                txtTaxDeducted.Text = incomeTaxAmount > 0 ? (paymentMode == -1 ? Math.Round(incomeTaxAmount, 2) : Math.Round(incomeTaxAmount, 0, MidpointRounding.ToEven)).ToString() : string.Empty;
               
                if (Common.ConvertToDouble(txtIncomeTaxAmount.Text) > Common.ConvertToDouble(txtAmountOfPayment.Text))
                {
                    txtIncomeTaxAmount.Text = txtAmountOfPayment.Text;
                }
                if (Common.ConvertToDouble(txtTaxDeducted.Text) > Common.ConvertToDouble(txtAmountOfPayment.Text))
                {
                    txtTaxDeducted.Text = txtAmountOfPayment.Text;
                }
                if (incomeTaxAmount > 0)
                {
                    txtTaxDedDate.Text = DateTime.Now.ToString("dd/MM/yyyy");
                    if (_formType == FormType.Form26)
                    {
                        surRate = Common.ConvertToDouble(txtITRate.Text) > 0 ? Common.ConvertToDouble(txtITRate.Text) *
                        (Common.ConvertToDouble(txtSurchargeRate.Text) / 100) : Common.ConvertToDouble(txtSurchargeRate.Text);
                        double eduCess = Common.ConvertToDouble(txtITRate.Text) > 0 ? (Common.ConvertToDouble(txtITRate.Text) + surRate) * (Common.ConvertToDouble(txtEduCessRate.Text) / 100)
                            : Common.ConvertToDouble(txtEduCessRate.Text);
                        txtTaxDeductedRate.Text = (Math.Round(Common.ConvertToDouble(txtITRate.Text) + surRate + eduCess, 2)).ToString();
                    }
                }
                else
                {
                    txtTaxDedDate.Text = string.Empty;
                    txtITRate.Text = string.Empty;
                    txtTaxDeductedRate.Text = string.Empty;
                }
                // Earlier deductions never enter this branch's tax, so the flag is always "0"
                // here.
                hdnIsDeductionsIncluded.Value = "0";
                txtNetPayable.Text = (Common.ConvertToDouble(txtServiceTax.Text) + Common.ConvertToDouble(txtExcludingTax.Text) - Common.ConvertToDouble(txtTaxDeducted.Text)).ToString();

                if (hdnHasMultiplePayment.Value == "1")
                {
                    // The overflow above CONLIMIT, the rest of this payment after the first part.
                    var paymentMade = TOT_EXIST_NON_TDS_SAME_CERT + toGetDetails.EXCLUDESERVICETAX - CONLIMIT;
                    // Service tax left for the second part is the full service tax minus the
                    // prorated first-part share, given as a positive whole number.
                    hdnExcludeST.Value = Math.Round(toGetDetails.EXCLUDESERVICETAX - Convert.ToDecimal(txtExcludingTax.Text)).ToString();
                    hdnServiceTax.Value = Math.Abs(Math.Round(toGetDetails.SERVICETAX - Convert.ToDecimal(txtServiceTax.Text.Trim() == "" ? "0" : txtServiceTax.Text))).ToString();
                    // A placeholder PAN carries the chosen dropdown value into the second part.
                    // Otherwise "0" is stored.
                    hdnNonDedReason.Value = hdnIsValidPAN.Value == "0" ? ddlNonDeductionReason.SelectedItem.Value : "0";
                    // Same −1 versus round-up rule as the first part. The overflow excludes
                    // out-of-window non-TDS amounts here, unlike the first branch.
                    txtPaymentMade.Text = (paymentMode == -1 ? paymentMade : Math.Ceiling(paymentMade)).ToString();
                    txtRate.Text = Math.Round(ITRate, 2).ToString();
                    txtRateAmount.Text = (paymentMode == -1 ? paymentMade * ITRate / 100 : Math.Ceiling(paymentMade * ITRate / 100)).ToString();
                    // Uses the overflow from hdnExtraPaymentMade plus the remaining service tax,
                    // e.g. 10000 + 1500 = 11500.
                    totalPaymentMade = Convert.ToDecimal(hdnExtraPaymentMade.Value) + Convert.ToDecimal(hdnServiceTax.Value);
                    if (_formType == FormType.Form26)
                    {
                        // Same 10,000,000 test as the first part. Below it the surcharge stays
                        // empty, while the cess fields are refilled just after.
                        if ((TOT_EXISTING_PAYMENTS + Common.ConvertToInt(txtAmountOfPayment.Text) + Common.ConvertToInt(txtPaymentMade.Text)) > 10000000)
                        {
                            if (txtRate.Text != "")
                            {
                                txtSecSurchargeRate.Text = hdnSur.Value;
                                txtSecSurchargeAmount.Text = Math.Ceiling(Common.ConvertToDouble(Common.ConvertToDouble(txtRateAmount.Text) * Common.ConvertToDouble(hdnSur.Value) / 100)).ToString();
                            }
                        }
                        else
                        {
                            txtSecSurchargeRate.Text = string.Empty;
                            txtSecSurchargeAmount.Text = string.Empty;
                            txtSecEduCessRate.Text = string.Empty;
                            txtSecEduCessAmount.Text = string.Empty;
                        }
                        txtSecEduCessRate.Text = Convert.ToInt32(SessionHelper.Current.FinYear) >= 2018 ? "4" : "3";
                        txtSecEduCessAmount.Text = (Math.Ceiling(((Common.ConvertToDouble(txtRateAmount.Text) + Common.ConvertToDouble(txtSecSurchargeAmount.Text)) *
                        (Convert.ToInt32(SessionHelper.Current.FinYear) >= 2018 ? 0.04 : 0.03)))).ToString();
                    }

                    if (txtPaymentMade.Text != "")
                    {
                        // Effective secondary rate: base rate plus surcharge share plus cess on
                        // both, left unrounded in the text box.
                        double surRate1 = Common.ConvertToDouble(txtRate.Text) > 0 ? Common.ConvertToDouble(txtRate.Text) *
                            (Common.ConvertToDouble(txtSecSurchargeRate.Text) / 100) : Common.ConvertToDouble(txtSecSurchargeRate.Text);
                        double eduCess1 = Common.ConvertToDouble(txtRate.Text) > 0 ? (Common.ConvertToDouble(txtRate.Text) + surRate1) * (Common.ConvertToDouble(txtSecEduCessRate.Text) / 100)
                            : Common.ConvertToDouble(txtSecEduCessRate.Text);
                        txtSecTaxDeductedRate.Text = (Common.ConvertToDouble(txtRate.Text) + surRate1 + eduCess1).ToString();
                        double totalTaxDeducted = 0;
                        totalTaxDeducted = (Common.ConvertToDouble(txtRateAmount.Text) + Common.ConvertToDouble(txtSecSurchargeAmount.Text) + Common.ConvertToDouble(txtSecEduCessAmount.Text));
                        txtSecTaxDeducted.Text = Math.Round(totalTaxDeducted, 2).ToString();
                    }
                    else
                    {
                        txtTaxDedDate.Text = string.Empty;
                        txtRate.Text = string.Empty;
                        txtTaxDeductedRate.Text = string.Empty;
                    }
                    // Second-part payable: payment plus service tax, minus its rate amount,
                    // surcharge and cess, rounded up unless the mode is −1.
                    decimal finalPayment = totalPaymentMade - Convert.ToDecimal((Common.ConvertToDouble(txtRateAmount.Text) + Common.ConvertToDouble(txtSecSurchargeAmount.Text) + Common.ConvertToDouble(txtSecEduCessAmount.Text)));
                    txtPayable.Text = (paymentMode == -1 ? finalPayment : Math.Ceiling(finalPayment)).ToString();
                    ScriptManager.RegisterStartupScript(this.Page, this.Page.GetType(), "HideDisaplay", "HideDisaplay(2);", true);
                }
            }
            else
            {
                // Unreached while IsThresholdCrossed is forced true above, but it mirrors the
                // clearing in the first branch.
                txtITRate.Text = string.Empty;
                txtTaxDeductedRate.Text = string.Empty;
                txtIncomeTaxAmount.Text = string.Empty;
                txtTaxDeducted.Text = string.Empty;
                txtTaxDedDate.Text = string.Empty;
            }
        }
    }
}
