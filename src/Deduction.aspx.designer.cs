using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Jalsano.TDS.BusinessObjects;
using Jalsano.WebLicense;
using System.Drawing;
using ADODB;



public partial class Deduction_Deduction : BasePage, ICallbackEventHandler
{
    /// <summary>
    /// Implementing ICallbackEventHandler means the page answers client-script callbacks through
    /// RaiseCallbackEvent and then GetCallbackResult. The framework calls them as two separate
    /// steps on the same page instance, so anything the first produces for the second must be kept
    /// in an instance field.
    /// </summary>
    private UserRoles _userLicences;
    /// <summary>
    /// This field is static, so one value is shared by every request and every user served by this
    /// application domain. A value set while handling one request is still there for the next, and
    /// it is not reset when a new page instance is built.
    /// </summary>
    private static bool IsBranchZORO;
    /// <summary>
    /// This field is static as well, so it is shared across all requests in the application domain
    /// in the same way as the field above.
    /// </summary>
    private static bool IsExcludeChallan;

    /// <summary>
    /// These are instance fields, and a new page instance is created for each request. They start
    /// as false on every postback unless code sets them again. Being public, they can also be read
    /// from the page markup.
    /// </summary>
    public bool isKB = false, isCB = false, isVB = false, isAB = false;

    /// <summary>
    /// This field is false at the start of every request, because it is never carried across
    /// postbacks by itself.
    /// </summary>
    public bool ABConcept = false;

    /// <summary>
    /// These branch IDs are plain instance fields and are not kept in view state. Each one is 0 on
    /// every request until it is assigned again, so code that reads one must run after the code
    /// that sets it.
    /// </summary>
    private int hoBranchID;
    private int staffBranchID;
    private int opBranchID;
    private int spBranchID;
    private int cgBranchID;
    private int otherBranchID;
    /// <summary>
    /// This field defaults to false on each request, like the other instance fields.
    /// </summary>
    private bool showAccNo;
    private string returnValue;
       
		
		
		/// <summary>
		/// Each control field from here on is bound by name to a control with the same ID in the
		/// markup. If an ID is renamed in one place but not the other, the field stays null at run
		/// time. The declared type must also match the control's type.
		/// </summary>
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl MaskedDiv1;
		
		protected global::System.Web.UI.WebControls.Label lblReport;
		
		protected global::System.Web.UI.WebControls.TextBox txtDate;
		
		protected global::System.Web.UI.WebControls.TextBox txtTransDate;
		
		protected global::System.Web.UI.HtmlControls.HtmlTableRow trTrans;
		
		protected global::System.Web.UI.WebControls.Button btnDailyReportPreview;
		
		protected global::System.Web.UI.WebControls.Button btnVerClose;
		
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl verDiv;
		
		/// <summary>
		/// Hidden field values travel to the browser and come back as posted text. Anything read
		/// from one is a string that may have been changed on the client, and it has to be parsed
		/// and checked before use.
		/// </summary>
		protected global::System.Web.UI.WebControls.HiddenField hdnIsDRAROVIO;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnIsVALLARA;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnReportType;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnCurrentPaymentMade;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnIsSuperAdmin;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnIsChildBranch;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnEntryType;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnNonDedReason;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnDedAmt;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnIncludeAmt;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnHasMultiplePayment;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnExtraPaymentMade;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnCurrentDate;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnPaymentMode;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnMakeTDSFromFirstPayment;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnIsValid;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnEnable;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnFormType;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnLinkID;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnQuarter;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnChallanID;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnNonEmployeeCode;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnChallanCode;
		
		/// <summary>
		/// The page size is kept in a hidden field, so it survives postbacks through the posted
		/// form rather than through view state. Parsing must cope with a value that was never set.
		/// </summary>
		protected global::System.Web.UI.WebControls.HiddenField selectedPageSize;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnIsQuarterLocked;
		
		/// <summary>
		/// The page index survives postbacks in the same way as the page size. After the data
		/// shrinks, the stored index can point past the last page.
		/// </summary>
		protected global::System.Web.UI.WebControls.HiddenField selectedPageIndex;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnDeducteeID;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnFinYear;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnIsValidPAN;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnIsTran;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnIsEReturnGenerated;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnSetColor;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnSearch;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnIsSearchActive;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnIsSearchParameterChanged;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnSectionID;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnIsPartPaymentActive;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnPartPaymentID;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnDeductionID;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnIT;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnSur;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnEduCess;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnTaxDeducted;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnPaymentMade;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnToBeUnlinked;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnIsChallanModified;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnRoundOff;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnIsInvolvedInPP;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnAllow92A92B;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnDeductorStatus;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnThresholdLimit;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnTaxRate;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnConTaxRate;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnConLimit;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnPreviousPaymentMade;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnReportPaymentID;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnBGLCodeID;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnIsDeductionsIncluded;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnTotalPaymentMade;
		
		/// <summary>
		/// The branch input list keeps its own paging state, separate from the main list's page
		/// index and size. Changing one does not move the other.
		/// </summary>
		protected global::System.Web.UI.WebControls.HiddenField hdnBranchInputPageIndex;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnBranchInputPageSize;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnTDSMade;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnServiceTax;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnExcludeST;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnIsThresholdCrossed;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnIsConTaxRateCrossed;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnIsPaymentDetails;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnIsPaymentSearchActive;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnPaymentSearch;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnSectionIDs;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnSelectedSectionID;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnIsCollapse;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnCertDetailID;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnIsSecDeductionsIncluded;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnITRate;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnPAN;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnIsSYNORO;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnIsFENNORIX;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnIsSBP;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnIsUBI;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnIsCBI;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnIsBranchAdmin;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnIsAutoGenChallan;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnAvlChallanAmt;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnNewBranchIDAB;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnChallanQuarter;
		
		protected global::System.Web.UI.WebControls.HiddenField hdnCustReferenceNo;
		
		/// <summary>
		/// A CollapsiblePanelExtender acts on the panels named by ID in its markup. Its expanded or
		/// collapsed state is kept on the client side.
		/// </summary>
		protected global::AjaxControlToolkit.CollapsiblePanelExtender pnlChallanCollapsible;
		
		protected global::AjaxControlToolkit.CollapsiblePanelExtender pnlDetailsCollapsible;
		
		protected global::System.Web.UI.WebControls.TextBox txtSerialNo;
		
		protected global::System.Web.UI.WebControls.TextBox txtName;
		
		/// <summary>
		/// An AutoCompleteExtender fetches suggestions asynchronously from a service or static page
		/// method named in the markup. That call does not run the page lifecycle, so none of this
		/// page's instance fields or control values are available to it.
		/// </summary>
		protected global::AjaxControlToolkit.AutoCompleteExtender autoCompleteExtender;
		
		protected global::System.Web.UI.WebControls.Label lblSection;
		
		protected global::System.Web.UI.WebControls.DropDownList ddlSection;
		
		protected global::System.Web.UI.WebControls.Button btnSectionHelp;
		
		protected global::System.Web.UI.HtmlControls.HtmlTableRow rowSection;
		
		protected global::System.Web.UI.WebControls.Label lblBGLCodeDescription;
		
		protected global::System.Web.UI.WebControls.Label lblBGLCode;
		
		protected global::System.Web.UI.HtmlControls.HtmlTableRow rowBGLCode;
		
		protected global::System.Web.UI.WebControls.TextBox txtAmtCashDrawn;
		
		protected global::System.Web.UI.HtmlControls.HtmlTableRow trAmtCashDrawn;
		
		protected global::System.Web.UI.WebControls.TextBox txtAmountOfPayment;
		
		protected global::System.Web.UI.WebControls.TextBox txtTotalValueOfPurchase;
		
		protected global::System.Web.UI.HtmlControls.HtmlTableRow rowForm27EDeductedDate;
		
		protected global::System.Web.UI.WebControls.Label lblpaidDate;
		
		protected global::System.Web.UI.WebControls.TextBox txtCreditedDate;
		
		protected global::System.Web.UI.WebControls.Label lblIncomeTaxPercAndAmnt;
		
		protected global::System.Web.UI.WebControls.TextBox txtITRate;
		
		protected global::System.Web.UI.WebControls.TextBox txtIncomeTaxAmount;
		
		protected global::System.Web.UI.WebControls.TextBox txtSurchargeRate;
		
		protected global::System.Web.UI.WebControls.TextBox txtSurchargeAmount;
		
		protected global::System.Web.UI.WebControls.TextBox txtEduCessRate;
		
		protected global::System.Web.UI.WebControls.TextBox txtEduCessAmount;
		
		protected global::System.Web.UI.WebControls.Label lblTaxDeducted;
		
		protected global::System.Web.UI.WebControls.CheckBox chkEdit;
		
		protected global::System.Web.UI.WebControls.TextBox txtTaxDeductedRate;
		
		protected global::System.Web.UI.WebControls.TextBox txtTaxDeducted;
		
		protected global::System.Web.UI.WebControls.Label lblStaffPensionerNote;
		
		protected global::System.Web.UI.HtmlControls.HtmlTable rowNote;
		
		protected global::System.Web.UI.WebControls.Label Label12;
		
		protected global::System.Web.UI.WebControls.Label lblCreatedOn;
		
		protected global::System.Web.UI.HtmlControls.HtmlTableRow rowCreatedOn;
		
		protected global::System.Web.UI.WebControls.TextBox txtPaymentMade;
		
		protected global::System.Web.UI.WebControls.TextBox txtRate;
		
		protected global::System.Web.UI.WebControls.TextBox txtRateAmount;
		
		protected global::System.Web.UI.WebControls.TextBox txtSecSurchargeRate;
		
		protected global::System.Web.UI.WebControls.TextBox txtSecSurchargeAmount;
		
		protected global::System.Web.UI.HtmlControls.HtmlTableRow rowSecDedSurcharge;
		
		protected global::System.Web.UI.WebControls.TextBox txtSecEduCessRate;
		
		protected global::System.Web.UI.WebControls.TextBox txtSecEduCessAmount;
		
		protected global::System.Web.UI.HtmlControls.HtmlTableRow rowSecDedEduCess;
		
		protected global::System.Web.UI.WebControls.Label lblSecTaxDeducted;
		
		protected global::System.Web.UI.WebControls.CheckBox chkSecEdit;
		
		protected global::System.Web.UI.WebControls.TextBox txtSecTaxDeductedRate;
		
		protected global::System.Web.UI.WebControls.TextBox txtSecTaxDeducted;
		
		protected global::System.Web.UI.WebControls.TextBox txtPayable;
		
		protected global::System.Web.UI.HtmlControls.HtmlTableRow rowSecondDeduction;
		
		protected global::System.Web.UI.WebControls.Label lblDeductedDate;
		
		protected global::System.Web.UI.WebControls.TextBox txtTaxDedDate;
		
		protected global::System.Web.UI.WebControls.Label lblCertDate;
		
		protected global::System.Web.UI.WebControls.TextBox txtCertDate;
		
		protected global::System.Web.UI.HtmlControls.HtmlTableRow rowForm27ECertDate;
		
		protected global::System.Web.UI.WebControls.CheckBox chkBookEntry;
		
		protected global::System.Web.UI.WebControls.Label lblNonDedReason;
		
		protected global::System.Web.UI.WebControls.DropDownList ddlNonDeductionReason;
		
		protected global::System.Web.UI.WebControls.LinkButton lnkGetUIN;
		
		protected global::System.Web.UI.HtmlControls.HtmlTableRow tdGetUIN;
		
		protected global::System.Web.UI.WebControls.Label Label17;
		
		protected global::System.Web.UI.WebControls.TextBox txtCertNo;
		
		protected global::System.Web.UI.HtmlControls.HtmlTableRow rowCertNo;
		
		protected global::System.Web.UI.WebControls.Label lblGrossingUpIndicator;
		
		protected global::System.Web.UI.WebControls.DropDownList ddlGrossingUpIndicator;
		
		protected global::System.Web.UI.WebControls.Label lblReferenceNo;
		
		protected global::System.Web.UI.WebControls.TextBox txtReferenceNo;
		
		protected global::System.Web.UI.HtmlControls.HtmlTableRow rowReferenceNo;
		
		protected global::System.Web.UI.WebControls.DropDownList ddlDedNonRes;
		
		protected global::System.Web.UI.WebControls.DropDownList ddlDedPerEstaIndia;
		
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl Div1;
		
		protected global::System.Web.UI.WebControls.Panel PnlResidentDetails;
		
		protected global::System.Web.UI.WebControls.Image ImgToggleDetails;
		
		protected global::System.Web.UI.WebControls.Panel pnlDetailsHead;
		
		protected global::System.Web.UI.WebControls.DropDownList ddlRateType;
		
		protected global::System.Web.UI.WebControls.TextBox txtAckNo;
		
		protected global::System.Web.UI.WebControls.DropDownList ddlNatureofRemittance;
		
		protected global::System.Web.UI.WebControls.DropDownList ddlCountries;
		
		protected global::System.Web.UI.WebControls.TextBox txtEmailDed;
		
		protected global::System.Web.UI.WebControls.TextBox txtContactNoDed;
		
		protected global::System.Web.UI.WebControls.TextBox txtAddressDed;
		
		protected global::System.Web.UI.WebControls.TextBox txtIdentNumDed;
		
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl Div2;
		
		protected global::System.Web.UI.WebControls.Panel pnlMoreDetails;
		
		protected global::System.Web.UI.WebControls.Image imgToggle;
		
		protected global::System.Web.UI.WebControls.Panel pnlChallanHeader;
		
		protected global::System.Web.UI.WebControls.CheckBox chkPartPayment;
		
		protected global::System.Web.UI.WebControls.Button btnPartPayment;
		
		protected global::System.Web.UI.WebControls.DropDownList ddlQuarter;
		
		protected global::System.Web.UI.WebControls.TextBox txtChallanSlNo;
		
		/// <summary>
		/// This extender fetches suggestions outside the page lifecycle in the same way, so the
		/// suggestion method cannot see the quarter or other values selected on this page. Those
		/// values are only available if they are passed along with the call.
		/// </summary>
		protected global::AjaxControlToolkit.AutoCompleteExtender challanSlNoAutoCompleteExtender;
		
		protected global::System.Web.UI.WebControls.TextBox txtChallanNo;
		
		protected global::System.Web.UI.WebControls.TextBox txtChallanDate;
		
		protected global::System.Web.UI.WebControls.TextBox txtTotalAmount;
		
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl challanDiv;
		
		protected global::System.Web.UI.WebControls.Panel pnlChallan;
		
		protected global::System.Web.UI.HtmlControls.HtmlTableRow divChallanDetail;
		
		protected global::System.Web.UI.WebControls.TextBox txtAccNum;
		
		protected global::System.Web.UI.WebControls.TextBox txtCode;
		
		protected global::System.Web.UI.WebControls.TextBox txtBankBranchName;
		
		protected global::System.Web.UI.WebControls.TextBox txtExcludingTax;
		
		protected global::System.Web.UI.WebControls.TextBox txtServiceTax;
		
		protected global::System.Web.UI.WebControls.TextBox txtNetPayable;
		
		protected global::System.Web.UI.WebControls.TextBox txtRegNo;
		
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl divBranchInput;
		
		protected global::System.Web.UI.WebControls.Label lblmsg;
		
		protected global::System.Web.UI.HtmlControls.HtmlTableCell rwNote;
		
		protected global::System.Web.UI.WebControls.Label lblAccNoHeader;
		
		protected global::System.Web.UI.WebControls.Label lblAccNo;
		
		protected global::System.Web.UI.WebControls.Label lblCustomerIDHead;
		
		protected global::System.Web.UI.WebControls.Label lblCustomerID;
		
		protected global::System.Web.UI.WebControls.Label lblURNHead;
		
		protected global::System.Web.UI.WebControls.Label lblURN;
		
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl SubAdditionalAcInfo;
		
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl AdditionalAcInfo;
		
		protected global::System.Web.UI.HtmlControls.HtmlTableCell rowAccNo;
		
		protected global::System.Web.UI.WebControls.DropDownList ddlGrievanceAddress;
		
		protected global::System.Web.UI.WebControls.Button btnCorrRequest;
		
		protected global::System.Web.UI.HtmlControls.HtmlTableCell rowCorrRequest;
		
		protected global::System.Web.UI.WebControls.Button btnNew;
		
		protected global::System.Web.UI.WebControls.Button btnSave;
		
		protected global::System.Web.UI.WebControls.Button btnBranchInput;
		
		protected global::System.Web.UI.WebControls.Button btnOpenSearch;
		
		protected global::System.Web.UI.WebControls.Button btnReport;
		
		protected global::System.Web.UI.WebControls.Button btnDailyReport;
		
		protected global::System.Web.UI.WebControls.Button btnCBSFile;
		
		protected global::System.Web.UI.WebControls.HyperLink hlinkDownloadSkippedFile;
		
		protected global::System.Web.UI.WebControls.HyperLink hlinkDownloadFile;
		
		protected global::System.Web.UI.HtmlControls.HtmlTableRow trCBS;
		
		protected global::System.Web.UI.WebControls.Label lblNote;
		
		protected global::System.Web.UI.WebControls.Label lblBulk;
		
		protected global::System.Web.UI.WebControls.TextBox txtSearchDedSerialNo;
		
		protected global::System.Web.UI.WebControls.Label lblSearchSection;
		
		protected global::System.Web.UI.WebControls.DropDownList ddlSearchSection;
		
		protected global::System.Web.UI.WebControls.CheckBoxList chkSections;
		
		protected global::System.Web.UI.WebControls.Panel Panel1;
		
		protected global::System.Web.UI.WebControls.TextBox txtSection;
		
		protected global::AjaxControlToolkit.PopupControlExtender PopEx;
		
		protected global::System.Web.UI.WebControls.TextBox txtSearchName;
		
		protected global::System.Web.UI.WebControls.TextBox txtSearchAmountFrom;
		
		protected global::System.Web.UI.WebControls.TextBox txtSearchAmountTo;
		
		protected global::System.Web.UI.WebControls.Label lblSearchPaidDate;
		
		protected global::System.Web.UI.WebControls.TextBox txtSearchPaidDateFrom;
		
		protected global::System.Web.UI.WebControls.TextBox txtSearchPaidDateTo;
		
		protected global::System.Web.UI.WebControls.Label lblSearchDeducted;
		
		protected global::System.Web.UI.WebControls.TextBox txtSrchTaxDeductedFrom;
		
		protected global::System.Web.UI.WebControls.TextBox txtSrchTaxDeductedTo;
		
		protected global::System.Web.UI.WebControls.Label lblSearchDeductedDate;
		
		protected global::System.Web.UI.WebControls.TextBox txtSrchTaxDateFrom;
		
		protected global::System.Web.UI.WebControls.TextBox txtSrchTaxDateTo;
		
		protected global::System.Web.UI.WebControls.DropDownList ddlSearchNonDedReason;
		
		protected global::System.Web.UI.WebControls.Label lblSearchRefNo;
		
		protected global::System.Web.UI.WebControls.TextBox txtSearchReferenceNo;
		
		protected global::System.Web.UI.HtmlControls.HtmlTableCell tdReferenceNo;
		
		protected global::System.Web.UI.WebControls.TextBox txtSearchAccNo;
		
		protected global::System.Web.UI.WebControls.TextBox txtSearchUniqueRefNo;
		
		protected global::System.Web.UI.HtmlControls.HtmlTableCell td3;
		
		protected global::System.Web.UI.HtmlControls.HtmlTableRow rowSearchAccNo;
		
		protected global::System.Web.UI.WebControls.DropDownList ddlSearchPAN;
		
		protected global::System.Web.UI.WebControls.TextBox txtPANRefNo;
		
		protected global::System.Web.UI.HtmlControls.HtmlTableCell td4;
		
		protected global::System.Web.UI.WebControls.TextBox txtSearchRTBranchCode;
		
		protected global::System.Web.UI.HtmlControls.HtmlTableCell td2;
		
		protected global::System.Web.UI.HtmlControls.HtmlTableRow rowSearchRTBranchCode;
		
		protected global::System.Web.UI.WebControls.Button btnSearch;
		
		protected global::System.Web.UI.WebControls.Button btnSearchBranch;
		
		protected global::System.Web.UI.HtmlControls.HtmlTableCell rowSearchBranch;
		
		protected global::System.Web.UI.WebControls.Button btnClear;
		
		protected global::System.Web.UI.WebControls.Button btnShowAllBranch;
		
		protected global::System.Web.UI.HtmlControls.HtmlTableCell rowShowAllBranch;
		
		protected global::System.Web.UI.WebControls.Button btnShowAllVendor;
		
		protected global::System.Web.UI.HtmlControls.HtmlTableCell rowShowAllVendor;
		
		protected global::System.Web.UI.WebControls.Button btnClose;
		
		protected global::System.Web.UI.WebControls.Panel pnlSearch;
		
		/// <summary>
		/// A Repeater has no paging of its own. The first, previous, next and last buttons and the
		/// go-to controls below must page the data by hand.
		/// </summary>
		protected global::System.Web.UI.WebControls.Repeater rptrDeduction;
		
		protected global::System.Web.UI.WebControls.Panel navPanel;
		
		protected global::System.Web.UI.WebControls.Label lblDeductionTotal;
		
		protected global::System.Web.UI.WebControls.Label ASPxLabel4;
		
		protected global::System.Web.UI.WebControls.DropDownList ddlGoTo;
		
		protected global::System.Web.UI.WebControls.Label lblGridStatus;
		
		/// <summary>
		/// These buttons move the page index kept in the hidden field above. The page boundaries
		/// are not enforced by the Repeater, so the index has to be checked against the page count.
		/// </summary>
		protected global::System.Web.UI.WebControls.Button btnFirst;
		
		protected global::System.Web.UI.WebControls.Button btnPrevious;
		
		protected global::System.Web.UI.WebControls.TextBox txtGoToPage;
		
		protected global::System.Web.UI.WebControls.Button btnNext;
		
		protected global::System.Web.UI.WebControls.Button btnLast;
		
		protected global::System.Web.UI.HtmlControls.HtmlTable tblPagination;
		
		/// <summary>
		/// Only one View of the MultiView is active at a time. Controls in an inactive view still
		/// exist and keep their view state, but they are not rendered, so the browser cannot read
		/// or post their values.
		/// </summary>
		protected global::System.Web.UI.WebControls.View vwDeduction;
		
		protected global::System.Web.UI.WebControls.TextBox txtPPSlNo;
		
		protected global::System.Web.UI.WebControls.TextBox txtPPAmountToCalculate;
		
		protected global::System.Web.UI.WebControls.TextBox txtPPIncomeTax;
		
		protected global::System.Web.UI.WebControls.TextBox txtPPSurcharge;
		
		protected global::System.Web.UI.WebControls.TextBox txtPPEduCess;
		
		protected global::System.Web.UI.WebControls.TextBox txtPPTotal;
		
		protected global::System.Web.UI.WebControls.DropDownList ddlPPQuarter;
		
		/// <summary>
		/// The part payment suggestions are fetched outside the page lifecycle, the same way as the
		/// other auto-complete extenders.
		/// </summary>
		protected global::AjaxControlToolkit.AutoCompleteExtender partPaymentAutoCompleteExtender;
		
		protected global::System.Web.UI.WebControls.TextBox txtPPChallanSlNo;
		
		protected global::System.Web.UI.WebControls.TextBox txtPPChallanNo;
		
		protected global::System.Web.UI.WebControls.TextBox txtPPChallanDate;
		
		protected global::System.Web.UI.WebControls.TextBox txtPPChallanIncomeTax;
		
		protected global::System.Web.UI.WebControls.TextBox txtPPChallanSurcharge;
		
		protected global::System.Web.UI.WebControls.TextBox txtPPChallanEduCess;
		
		protected global::System.Web.UI.WebControls.TextBox txtPPChallanTotalAmount;
		
		protected global::System.Web.UI.WebControls.Button btnPPNew;
		
		protected global::System.Web.UI.WebControls.Button btnPPSave;
		
		protected global::System.Web.UI.WebControls.Button btnPPClose;
		
		protected global::System.Web.UI.WebControls.Label lblPPNote;
		
		protected global::System.Web.UI.WebControls.Repeater rptrPartPayment;
		
		protected global::System.Web.UI.WebControls.Panel partPaymentPanel;
		
		protected global::System.Web.UI.WebControls.View vwPartPayment;
		
		/// <summary>
		/// This Repeater also has no built-in paging. The branch input buttons below page it using
		/// the separate branch input index and size.
		/// </summary>
		protected global::System.Web.UI.WebControls.Repeater repeaterBranchInput;
		
		protected global::System.Web.UI.WebControls.Panel pnlBranchInput;
		
		protected global::System.Web.UI.WebControls.Label lblRecordsPerPage;
		
		protected global::System.Web.UI.WebControls.DropDownList ddlBranchInputGoTo;
		
		protected global::System.Web.UI.WebControls.Label lblBranchInputStatus;
		
		protected global::System.Web.UI.WebControls.Button btnBranchInputFirst;
		
		protected global::System.Web.UI.WebControls.Button btnBranchInputPrevious;
		
		protected global::System.Web.UI.WebControls.TextBox txtBranchInputGoTo;
		
		protected global::System.Web.UI.WebControls.Button btnBranchInputNext;
		
		protected global::System.Web.UI.WebControls.Button btnBranchInputLast;
		
		protected global::System.Web.UI.WebControls.Button btnSearchBranchInput;
		
		protected global::System.Web.UI.WebControls.Button btnBack;
		
		protected global::System.Web.UI.WebControls.TextBox txtSearchBranchName;
		
		protected global::System.Web.UI.WebControls.Label Label11;
		
		protected global::System.Web.UI.WebControls.TextBox txtSearchBranchCode;
		
		protected global::System.Web.UI.WebControls.TextBox txtSearchVendorName;
		
		protected global::System.Web.UI.WebControls.Label Label9;
		
		protected global::System.Web.UI.WebControls.TextBox txtSearchVendorPAN;
		
		protected global::System.Web.UI.WebControls.TextBox txtAmountEnteredFrom;
		
		protected global::System.Web.UI.WebControls.TextBox txtAmountEnteredTo;
		
		protected global::System.Web.UI.WebControls.TextBox txtSearchBGLCode;
		
		protected global::System.Web.UI.WebControls.TextBox txtCreationDate;
		
		protected global::System.Web.UI.WebControls.Button btnSearchPaymentDetails;
		
		protected global::System.Web.UI.WebControls.Button btnSearchBranchInputClear;
		
		protected global::System.Web.UI.WebControls.Button btnSearchBranchInputClose;
		
		protected global::System.Web.UI.WebControls.Panel pnlBranchInputSearch;
		
		protected global::System.Web.UI.WebControls.View viewBranchInput;
		
		protected global::System.Web.UI.WebControls.TextBox txtFromDate;
		
		protected global::System.Web.UI.WebControls.TextBox txtToDate;
		
		protected global::System.Web.UI.WebControls.Button btnPreview;
		
		protected global::System.Web.UI.WebControls.Button btnBackTo;
		
		protected global::System.Web.UI.WebControls.View viewReport;
		
		/// <summary>
		/// Switching ActiveViewIndex decides which of the deduction, part payment, branch input and
		/// report views is rendered. Any state a view needs when it is shown again must be kept
		/// outside the controls of the views that are hidden.
		/// </summary>
		protected global::System.Web.UI.WebControls.MultiView mvDeduction;
		
		/// <summary>
		/// During a partial postback, only the content inside this UpdatePanel is sent back to the
		/// browser. Server-side changes to controls outside it stay hidden until a full postback.
		/// </summary>
		protected global::System.Web.UI.UpdatePanel deductionUpdatePanel;
}
