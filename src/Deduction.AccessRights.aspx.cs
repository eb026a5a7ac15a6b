/*
 * Handles part of a deduction entry page. It clears the part-payment inputs and checks features
 * against the license for the session's financial year and against the roles assigned to the user.
 * It writes quarter and month lock state where client script can read it, binds paged branch input
 * rows to a repeater, and decides whether selecting a payment needs a client confirmation first.
 * Most methods branch on the page fields _quarter and _formType, and results go back to the
 * browser through hidden fields. LoadSelectPaymentID stores its tables in ViewState before it
 * either registers ConfirmSelect() or calls LoadSelectPayment.
 */
#region Attribute

using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.SessionState;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using System.Web.Services;
using System.Web.Script.Serialization;
using Jalsano;
using Jalsano.TDS.BusinessObjects;
using Jalsano.TDS.BusinessLayer.Facade;
using Jalsano.Framework;
using CoreExcel = Microsoft.Office.Interop.Excel;
using Jalsano.WebLicense;

#endregion

public partial class Deduction_Deduction : BasePage, IRequiresSessionState, ICallbackEventHandler
{
    #region Clear Part Payment Controls

    private void ClearPartPaymentControls()
    {
        // The three hidden identifiers are reset to the string -1 rather than emptied like the
        // text inputs below.
        hdnDeductionID.Value = "-1";
        hdnChallanID.Value = "-1";
        hdnLinkID.Value = "-1";

        txtPPSlNo.Text = string.Empty;
        txtPPAmountToCalculate.Text = string.Empty;
        txtPPIncomeTax.Text = string.Empty;
        txtPPSurcharge.Text = string.Empty;
        txtPPEduCess.Text = string.Empty;
        txtPPTotal.Text = string.Empty;

        // Maps the page quarter to a dropdown index: Quarter1 gives 1 and Quarter4 gives 4, so
        // Quarter3 selects index 3. Any other value falls back to index 0.
        ddlPPQuarter.SelectedIndex = (_quarter == Quarter.Quarter1 ? 1 :
                                     (_quarter == Quarter.Quarter2 ? 2 :
                                     (_quarter == Quarter.Quarter3 ? 3 :
                                     (_quarter == Quarter.Quarter4 ? 4 :
                                         0))));

        // Re-enabled on every reset, so the challan serial number is editable again whatever state
        // it was left in.
        txtPPChallanSlNo.Enabled = true;

        txtPPChallanSlNo.Text = string.Empty;
        txtPPChallanNo.Text = string.Empty;
        txtPPChallanDate.Text = string.Empty;
        txtPPChallanIncomeTax.Text = string.Empty;
        txtPPChallanSurcharge.Text = string.Empty;
        txtPPChallanEduCess.Text = string.Empty;
        txtPPChallanTotalAmount.Text = string.Empty;
    }

    #endregion
    #region Access Rights

    /// <summary>
    /// Maps a form type to one access flag of the license features for the session's financial
    /// year: Form24 checks Form12BA, Form26 checks Form16, Form27 checks Form16A and Form27E checks
    /// Vendors. Every other form type is refused.
    /// </summary>
    private bool CheckLicenseForForm(FormType formType)
    {
        switch (formType)
        {
            case FormType.Form24:
                return (ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.Form12BA]);

            case FormType.Form26:
                return (ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.Form16]);

            case FormType.Form27:
                return (ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.Form16A]);

            case FormType.Form27E:
                return (ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.Vendors]);

            default:
                return false;

        }
    }

    private bool CheckLIcenseForBranchInput()
    {
        // Both conditions must hold: branch input is licensed for the financial year, and the page
        // is showing Form26 or Form27.
        return ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.Form16BranchInput]
             && (_formType == FormType.Form26 || _formType == FormType.Form27);
    }

    /// <summary>
    /// Starts from granted and narrows only when the license enables Quarter access. It then loads
    /// the user's licences by user ID and, for the three listed forms, requires an assigned feature
    /// named after the form plus Q.
    /// </summary>
    private bool CheckDatabaseLicence()
    {
        bool _rightsPresent = false;

        bool isAccess = true;

        if (!_rightsPresent)
        {
            if (ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Access.Quarter])
            {
                _userLicences = new UserRoles();
                _userLicences = new UserRolesFacade().GetLicences(SessionHelper.Current.AuthenticationService.AuthenticatedUser.UserID);

                // The enum name is upper-cased, so Form26 matches FORM26 and the feature looked up
                // is FORM26Q. Form types without a case keep the default of true.
                switch (_formType.ToString().ToUpper())
                {
                    case "FORM24":
                        isAccess = _userLicences.Features.Any(item => item.FeatureName == _formType.ToString().ToUpper() + "Q" && item.IsAssigned == true);
                        break;
                    case "FORM26":
                        isAccess = _userLicences.Features.Any(item => item.FeatureName == _formType.ToString().ToUpper() + "Q" && item.IsAssigned == true);
                        break;
                    case "FORM27":
                        isAccess = _userLicences.Features.Any(item => item.FeatureName == _formType.ToString().ToUpper() + "Q" && item.IsAssigned == true);
                        break;
                    default:
                        break;
                }
            }
        }

        return isAccess;
    }
    #endregion
    #region Is Quarter Locked Method

    /// <summary>
    /// Sets hdnIsQuarterLocked to 1 or 0 from the LockQ flag matching the quarter's integer value.
    /// Values outside 1 to 4 give 0. When no default settings come back, the hidden field keeps
    /// whatever value it had.
    /// </summary>
    private void IsQuarterLocked()
    {
        DefaultSettings _defaultSettings = (new DefaultSettingsFacade()).GetDefaultSettings();

        if (_defaultSettings != null)
        {
            switch ((int)_quarter)
            {
                case 1:
                    if (_defaultSettings.LockQ1)
                        hdnIsQuarterLocked.Value = "1";
                    else
                        hdnIsQuarterLocked.Value = "0";
                    break;
                case 2:
                    if (_defaultSettings.LockQ2)
                        hdnIsQuarterLocked.Value = "1";
                    else
                        hdnIsQuarterLocked.Value = "0";
                    break;
                case 3:
                    if (_defaultSettings.LockQ3)
                        hdnIsQuarterLocked.Value = "1";
                    else
                        hdnIsQuarterLocked.Value = "0";
                    break;
                case 4:
                    if (_defaultSettings.LockQ4)
                        hdnIsQuarterLocked.Value = "1";
                    else
                        hdnIsQuarterLocked.Value = "0";
                    break;
                default:
                    hdnIsQuarterLocked.Value = "0";
                    break;
            }
        }
    }

    #endregion

    /// <summary>
    /// Builds a comma-terminated list of locked month abbreviations, always in calendar order from
    /// Jan to Dec, whatever order LockedMonths holds. For example, LockedMonths with Mar and Jan
    /// gives "Jan,Mar,". Missing settings or no matches give an empty string.
    /// </summary>
    public string IsMonthLocked()
    {
        DefaultSettings _defaultSettings = (new DefaultSettingsFacade()).GetDefaultSettings();
        string monthLocked = String.Empty;
        if (_defaultSettings != null)
        {
            if (_defaultSettings.LockedMonths.Contains("Jan"))
            {
                monthLocked = monthLocked + "Jan" + ",";
            }
            if (_defaultSettings.LockedMonths.Contains("Feb"))
            {
                monthLocked = monthLocked + "Feb" + ",";
            }
            if (_defaultSettings.LockedMonths.Contains("Mar"))
            {
                monthLocked = monthLocked + "Mar" + ",";
            }
            if (_defaultSettings.LockedMonths.Contains("Apr"))
            {
                monthLocked = monthLocked + "Apr" + ",";
            }
            if (_defaultSettings.LockedMonths.Contains("May"))
            {
                monthLocked = monthLocked + "May" + ",";
            }
            if (_defaultSettings.LockedMonths.Contains("Jun"))
            {
                monthLocked = monthLocked + "Jun" + ",";
            }
            if (_defaultSettings.LockedMonths.Contains("Jul"))
            { 
                monthLocked = monthLocked + "Jul" + ",";
            }
            if (_defaultSettings.LockedMonths.Contains("Aug"))
            {
                monthLocked = monthLocked + "Aug" + ",";
            }
            if (_defaultSettings.LockedMonths.Contains("Sep"))
            {
                monthLocked = monthLocked + "Sep" + ",";
            }
            if (_defaultSettings.LockedMonths.Contains("Oct"))
            { 
                monthLocked = monthLocked + "Oct" + ",";
            }
            if (_defaultSettings.LockedMonths.Contains("Nov"))
            {
                monthLocked = monthLocked + "Nov" + ",";
            }
            if (_defaultSettings.LockedMonths.Contains("Dec"))
            {
                monthLocked = monthLocked + "Dec" + ",";
            }
        }
        return monthLocked;
    }
    #region LoadBranchInputDetails

    /// <summary>
    /// Fetches one page of branch input rows for the selected branch and form type. Each filter
    /// argument is taken from the search boxes only while hdnIsPaymentSearchActive is 1. Otherwise
    /// empty strings, -1 for both amounts and Common.DefaultDate are passed in their place.
    /// </summary>
    private void LoadBranchInputDetails(int pageIndex, int pageSize)
    {
        // A blank amount box becomes -1 even during a search. Non-numeric amount text or an
        // unparseable creation date makes Convert throw a format exception before the query runs.
        List<TDSRate> branchInputList = new TDSRateFacade().GetBranchInputDetailsPaged(
                                                                   pageIndex,
                                                                   pageSize,
                                                                   Convert.ToInt32(SessionHelper.Current.SelectedBranchID),
                                                                   (int)_formType,
                                                                   hdnIsPaymentSearchActive.Value == "1" ? txtSearchBranchName.Text.Trim() : "",
                                                                   hdnIsPaymentSearchActive.Value == "1" ? txtSearchBranchCode.Text.Trim() : "",
                                                                   hdnIsPaymentSearchActive.Value == "1" ? txtSearchVendorName.Text.Trim() : "",
                                                                   hdnIsPaymentSearchActive.Value == "1" ? txtSearchVendorPAN.Text.Trim() : "",
                                                                   hdnIsPaymentSearchActive.Value == "1" ? txtAmountEnteredFrom.Text.Trim() != "" ? Convert.ToDouble(txtAmountEnteredFrom.Text.Trim()) : -1 : -1,
                                                                   hdnIsPaymentSearchActive.Value == "1" ? txtAmountEnteredTo.Text.Trim() != "" ? Convert.ToDouble(txtAmountEnteredTo.Text.Trim()) : -1 : -1,
                                                                   hdnIsPaymentSearchActive.Value == "1" ? txtSearchBGLCode.Text.Trim() : "",
                                                                   hdnIsPaymentSearchActive.Value == "1" ? txtCreationDate.Text != string.Empty ? Convert.ToDateTime(txtCreationDate.Text) : Common.DefaultDate : Common.DefaultDate);

        // Shapes the rows for the repeater. Dates equal to Common.DefaultDate show as blank and
        // others as dd/MM/yyyy, and the branch shows as its name followed by the code in brackets.
        var branchInputRows = (from input in branchInputList select new
        {
            ID = input.ID,
            CreatedDate = input.CreatedOn == Common.DefaultDate ? "" : input.CreatedOn.ToString("dd/MM/yyyy"),
            BranchName = input.BranchName + " (" + input.BranchCode + ") ",
            Vendor_Name = input.DeducteeName,
            PAN = input.PAN,
            Serial_Number = input.SerialNumber,
            SectionName = input.SectionName,
            BGLCode = input.BGLCode,
            BillNumber = input.BillNumber,
            BillDate = input.BillDate == Common.DefaultDate ? "" : input.BillDate.ToString("dd/MM/yyyy"),
            PaymentAmount = input.PaymentAmount,
            SectionID = input.SectionID
        });

        repeaterBranchInput.DataSource = branchInputRows;
        repeaterBranchInput.DataBind();
        // Count() enumerates the deferred query again. Fewer than 5 rows shrink the panel to 250,
        // and 5 or more give 335.
        if (branchInputRows.Count() < 5)
            pnlBranchInput.Height = 250;
        else
            pnlBranchInput.Height = 335;
    }

    #endregion
    #region LoadSelectPaymentID

    /// <summary>
    /// Loads payment details for one payment ID in the session's financial year and the page
    /// quarter. Table 0 holds deduction rows with PAYMENTDATE and TOTALPAYMENT, and table 1 holds
    /// the payment settings.
    /// </summary>
    private void LoadSelectPaymentID(int reportPaymentID)
    {
        DataSet detailsDataSet = (new TDSRateFacade()).GetSelectPaymentDetail(reportPaymentID, 
                                                                              Common.ConvertToInt(SessionHelper.Current.FinYear),
                                                                              Convert.ToInt32(_quarter));

        DataTable deductions = detailsDataSet.Tables[0];

        decimal totalPayment = deductions.AsEnumerable().Sum(item => item.Field<decimal>("TOTALPAYMENT"));

        var payments = (from payment in detailsDataSet.Tables[1].AsEnumerable()
                        select new
                        {
                            MAKETDSFROMFIRSTPAYMENT = payment.Field<bool>("MAKETDSFROMFIRSTPAYMENT") == true ? 1 : 0,
                            PAYMENTAMOUNT = payment.Field<decimal>("EXCLUDESERVICETAX"),
                            CONLIMIT = payment.Field<decimal>("CONLIMIT"),
                            COUNTID = payment.Field<int>("COUNTID"),
                            VALIDFROM = payment.Field<DateTime>("VALIDFROM"),
                            VALIDTO = payment.Field<DateTime>("VALIDTO"),
                            SURCHARGERATE = payment.Field<decimal>("SURCHARGERATE")
                        }).ToList();

        // Table 1 must have at least one row. An empty table throws here, and only this first row
        // is used.
        var firstPayment = payments[0];

        // The validity window is taken from the same first row, so it matches firstPayment.
        DateTime validFrom = payments.Select(item => item.VALIDFROM).First();
        DateTime validTo = payments.Select(item => item.VALIDTO).First();

        // Despite its name, contractLimit is the total already paid inside the window, with both
        // ends inclusive. The real threshold is CONLIMIT, held in paymentLimit.
        decimal contractLimit = (deductions.AsEnumerable().Where(item => item.Field<DateTime>("PAYMENTDATE") >= validFrom && item.Field<DateTime>("PAYMENTDATE") <= validTo).Sum(item => item.Field<decimal>("TOTALPAYMENT")));
        decimal paymentLimit = firstPayment.CONLIMIT;
        decimal paymentAmount = firstPayment.PAYMENTAMOUNT;
        int tdsOption = firstPayment.COUNTID;
        hdnSur.Value = Convert.ToString(firstPayment.SURCHARGERATE);
        // Both tables are kept in ViewState so they are still available on the next postback.
        ViewState["selectPayment"] = detailsDataSet.Tables[1];
        ViewState["deductions"] = deductions;

        // Reset before the check so a flag left from an earlier selection does not carry over.
        hdnHasMultiplePayment.Value = "0";

        // Flags the payment only when it pushes the running total across a positive threshold and
        // COUNTID is below 2. With limit 30000, 25000 already paid and a payment of 10000, 25000
        // is under the limit and 35000 exceeds it, so the flag is set. A payment of 4000 reaches
        // only 29000 and goes straight to LoadSelectPayment.
        if ((contractLimit < paymentLimit) && (contractLimit + paymentAmount > paymentLimit) && paymentLimit > 0 && tdsOption < 2)
        {
            hdnHasMultiplePayment.Value = "1";
            // In this branch LoadSelectPayment is not called here, and the outcome is left to the
            // client-side ConfirmSelect() call.
            ScriptManager.RegisterClientScriptBlock(this, GetType(), "", "ConfirmSelect();", true);
        }
        else
        {
            LoadSelectPayment();
        }
    }
    #endregion
}
