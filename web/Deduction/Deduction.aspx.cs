using System.Linq;
using System.Web.Services;
using AjaxControlToolkit;
using Jalsano.Framework;
using Jalsano.TDS.BusinessLayer.Facade;
using Jalsano.TDS.BusinessObjects;

/// <summary>
/// The page methods that the view's autocomplete extenders call (POST of {"prefixText":..,"count":..} as JSON to
/// Deduction.aspx/Method): the deductee lookup that Page_Load names (GetAllEmployeeBranch for 24Q,
/// GetAllNonEmployeeBranch for the other forms) and the challan serial numbers of txtChallanSlNo and txtPPChallanSlNo.
/// They answer only in a session where Page_Load opened a return past its licence checks: only then has it put the
/// return's parameters into the session (PrepareAutoCompleteParameterList).
/// </summary>
public partial class Deduction_Deduction
{
    [WebMethod(EnableSession = true)]
    public static string[] GetAllEmployeeBranch(string prefixText, int count)
    {
        return GetDeductees(prefixText, count, true);
    }

    [WebMethod(EnableSession = true)]
    public static string[] GetAllNonEmployeeBranch(string prefixText, int count)
    {
        return GetDeductees(prefixText, count, false);
    }

    /// <summary>Deductees of the signed-in branch whose name starts with the text, as "Name (serial)-PAN" carrying the deductee ID.</summary>
    private static string[] GetDeductees(string prefixText, int count, bool isEmployee)
    {
        if (OpenedForm() == null)
        {
            return new string[0];
        }
        return new DeducteeFacade().GetDeducteesByName(SessionHelper.Current.SelectedBranchID, prefixText, count, isEmployee)
            .Select(d => AutoCompleteExtender.CreateAutoCompleteItem(d.DeducteeName + " (" + d.SerialNumber + ")-" + d.PAN, d.DeducteeID.ToString()))
            .ToArray();
    }

    /// <summary>
    /// Challans of the signed-in branch for the form, challan quarter and section that PrepareAutoCompleteParameterList
    /// last put into the session, whose serial number starts with the text: "serial - challan no. - date - amount" carrying the serial number.
    /// </summary>
    [WebMethod(EnableSession = true)]
    public static string[] GetChallanSerialNumbers(string prefixText, int count)
    {
        FormType? form = OpenedForm();
        if (form == null)
        {
            return new string[0];
        }
        var parameters = SessionHelper.Current.AutoCompleteParameterList;
        int quarter = Common.ConvertToInt(parameters.Where(p => p.DisplayName == AutoCompleteParameterEnum.TDSQuarterID).Select(p => p.Value).FirstOrDefault());
        int section = Common.ConvertToInt(parameters.Where(p => p.DisplayName == AutoCompleteParameterEnum.TDSSectionID).Select(p => p.Value).FirstOrDefault());
        return new DeductionFacade().GetChallanSerialNumbers(SessionHelper.Current.SelectedBranchID, (int)form.Value, quarter, section, prefixText, count)
            .Select(c => AutoCompleteExtender.CreateAutoCompleteItem(c.SerialNo + " - " + c.ChallanNo + " - " + c.PaidDate.ToString("dd/MM/yyyy") + " - " + c.TotalAmount.ToString("0.00"), c.SerialNo.ToString()))
            .ToArray();
    }

    /// <summary>The form of the return the session opened (TDSTDSTypeID 1 = 26Q, 2 = 27Q, 3 = 27EQ, 4 = 24Q), or null.</summary>
    private static FormType? OpenedForm()
    {
        string type = SessionHelper.Current.AutoCompleteParameterList.Where(p => p.DisplayName == AutoCompleteParameterEnum.TDSTDSTypeID).Select(p => p.Value).FirstOrDefault();
        return type == null ? (FormType?)null : type == "1" ? FormType.Form26 : type == "2" ? FormType.Form27 : type == "3" ? FormType.Form27E : FormType.Form24;
    }
}
