/*
 * Fills the lookup controls of a deduction page and counts the deductions that match its search
 * filters. Tax sections come from DeductionFacade for the session branch, _formType and _quarter.
 * They are then pruned by the session financial year, the form type, the quarter and an optional
 * sections.txt file, and bound to a checkbox list and two dropdowns. Non-deduction reasons come
 * from per-form enums and are pruned by year in the same way. LoadDefaultSetting writes
 * hdnAllow92A92B, which LoadSection and LoadSections read to choose their label format, so it
 * should run before them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using Jalsano.Framework;
using Jalsano.Framework.Utils;
using Jalsano.TDS.BusinessObjects;
using Jalsano.TDS.BusinessLayer.Facade;

public partial class Deduction_Deduction : BasePage,IRequiresSessionState,ICallbackEventHandler
{
    #region Methods
    
    /// <summary>
    /// Gathers every search control into one call to DeductionFacade.GetDeductionsCount and returns
    /// its result. The controls are read as they stand on the page, so the count reflects whatever
    /// filters are currently filled in.
    /// </summary>
    private int GetDeductionsCount()
    {
        // The section filter only applies when hdnIsSearchActive is not "0". Otherwise an empty
        // string is passed whatever txtSection holds.
        string sections = hdnIsSearchActive.Value == "0" ? "" : txtSection.Text.Trim();
        // Cuts the text at its last comma, so a trailing separator is dropped. For example "a,b,"
        // becomes "a,b". Text with no comma passes through unchanged.
        sections = sections.IndexOf(',') > -1 ? sections.Substring(0, sections.LastIndexOf(',')) : sections;
        bool isAccessDeductionByUser = false;

        // When the licence enables the deduction administration control for the session's
        // financial year, only super admins and branch admins get the access flag. When the
        // control is off, every user gets it.
        if (Jalsano.ApplicationHelper.Current.License.Features[SessionHelper.Current.FinancialYear].AccessControls[Jalsano.WebLicense.Access.CanAdministerDeductions])
            isAccessDeductionByUser = SessionHelper.Current.AuthenticationService.AuthenticatedUser.IsSuperAdmin || SessionHelper.Current.AuthenticationService.AuthenticatedUser.IsBranchAdmin;
        else
            isAccessDeductionByUser = true;



        DeductionFacade deductionFacade = new DeductionFacade();
        // A blank serial number is sent as -1. The name is passed through EscapeSingleQuotes.
        // Amounts, dates and the non-deduction reason go through the Common converters, and the
        // PAN dropdown value is converted with Convert.ToInt32, so a non-numeric value there
        // throws.
        return deductionFacade.GetDeductionsCount(System.Convert.ToInt32(SessionHelper.Current.SelectedBranchID),
                                                    (int)_formType,
                                                        (int)_quarter,
                                                            isAccessDeductionByUser,
                                                            txtSearchDedSerialNo.Text.Trim() == "" ? -1 : Common.ConvertToInt(txtSearchDedSerialNo.Text.Trim()),
                                                            EscapeSingleQuotes(txtSearchName.Text.Trim()),
                                                            System.Convert.ToInt32(ddlSearchPAN.SelectedItem.Value),
                                                            sections,
                                                            Common.ConvertToDouble(txtSearchAmountFrom.Text),
                                                            Common.ConvertToDouble(txtSearchAmountTo.Text),
                                                            Common.ConvertToDateTime(txtSearchPaidDateFrom.Text),
                                                            Common.ConvertToDateTime(txtSearchPaidDateTo.Text),
                                                            Common.ConvertToDouble(txtSrchTaxDeductedFrom.Text),
                                                            Common.ConvertToDouble(txtSrchTaxDeductedTo.Text),
                                                            Common.ConvertToDateTime(txtSrchTaxDateFrom.Text),
                                                            Common.ConvertToDateTime(txtSrchTaxDateTo.Text),
                                                            false,
                                                            Common.ConvertToInt(ddlSearchNonDedReason.SelectedItem.Value),
                                                            txtSearchReferenceNo.Text.Trim(),-1, ABConcept,hoBranchID,isZoClick,txtSearchRTBranchCode.Text.Trim());

    }
    /// <summary>
    /// Sets hdnAllow92A92B to "1" or "0" from the stored default settings. It only does this for
    /// Form24; for other forms the hidden field keeps its current value.
    /// </summary>
    private void LoadDefaultSetting()
    {
        if (_formType == FormType.Form24)
        {

            DefaultSettingsFacade ds = new DefaultSettingsFacade();
            DefaultSettings defaultSettings = ds.GetDefaultSettings();
            if (defaultSettings != null)
            {
                hdnAllow92A92B.Value = ds.GetDefaultSettings().Allow92A92B ? "1" : "0";
            }
            else
            {
                // Missing default settings are treated as not allowing 92A/92B.
                hdnAllow92A92B.Value = "0";
            }
        }

    }
    /// <summary>
    /// Binds the section checkbox list. It removes sections by SectionId according to the financial
    /// year, then builds a display label for each remaining section.
    /// </summary>
    private void LoadSection()
    {
        List<TaxSections> sections = new List<TaxSections>();
        sections = new DeductionFacade().GetTaxSections(Convert.ToInt32(SessionHelper.Current.SelectedBranchID), (int)_formType, (int)_quarter);

        // Up to 2012, ids 25, 23 and 24 are dropped; from 2013 on, id 15 is dropped. RemoveAt with
        // FindIndex removes only the first entry with that id.
        if (Common.ConvertToInt(SessionHelper.Current.FinYear) <= 2012)
        {
            if (sections.FindIndex(item => item.SectionId == 25) > -1)
            {
                sections.RemoveAt(sections.FindIndex(item => item.SectionId == 25));
            }
            if (sections.FindIndex(item => item.SectionId == 23) > -1)
            {
                sections.RemoveAt(sections.FindIndex(item => item.SectionId == 23));
            }
            if (sections.FindIndex(item => item.SectionId == 24) > -1)
            {
                sections.RemoveAt(sections.FindIndex(item => item.SectionId == 24));
            }
        }
        else
        {
            if (sections.FindIndex(item => item.SectionId == 15) > -1)
            {
                sections.RemoveAt(sections.FindIndex(item => item.SectionId == 15));
            }
        }
        
        // With 92A/92B allowed on Form24, a section without ShortDesc is labelled by TaxName
        // instead of SectionName. For example TaxName "X" and Description "Y" give "X - Y". When
        // ShortDesc is present, both branches give SectionName plus ShortDesc.
        if (hdnAllow92A92B.Value == "1" && _formType == FormType.Form24)
        {
            chkSections.DataSource = sections.Select(ts => new { SectionId = ts.SectionId, SectionName = ts.ShortDesc == string.Empty ? ts.TaxName + " - " + ts.Description : ts.SectionName + " - " + ts.ShortDesc });

        }
        else
        {
            chkSections.DataSource = sections.Select(ts => new { SectionId = ts.SectionId, SectionName = ts.ShortDesc == string.Empty ? ts.SectionName + " - " + ts.Description : ts.SectionName + " - " + ts.ShortDesc });
        }
        chkSections.DataTextField = "SectionName";
        chkSections.DataValueField = "SectionId";
        chkSections.DataBind();
        // Each click on the checkbox list runs the client-side SetSection function.
        chkSections.Attributes.Add("onClick", "SetSection()");

    }
    /// <summary>
    /// Binds the section dropdown and the search-section dropdown. It applies an optional file
    /// filter first, then removes sections by TaxName according to financial year, quarter and form
    /// type.
    /// </summary>
    private void LoadSections()
    {
        List<TaxSections> sections = new List<TaxSections>();
        sections = new DeductionFacade().GetTaxSections(Convert.ToInt32(SessionHelper.Current.SelectedBranchID), (int)_formType, (int)_quarter);


        // sections.txt in the application root holds '^'-separated rows. The first field is the
        // numeric form type and the rest are section names. Without the file, or without a row for
        // the current form, no file filter applies.
        if (File.Exists(Server.MapPath("~") + "\\sections.txt"))
        {
            string[] rows = File.ReadAllLines(Server.MapPath("~") + "\\sections.txt");
            if (rows.Count() > 0)
            {
                var matchingRows = from row in rows.AsEnumerable() where row.Split(new char[] { '^' })[0] == Convert.ToString((int)_formType) select row;
                if (matchingRows.Count() > 0)
                {
                    // Only the last row for the form type is used, so a later row for the same
                    // form overrides earlier ones.
                    string lastMatchingRow = "";
                    foreach (string value in matchingRows)
                    {
                        lastMatchingRow = value;
                    }

                    string[] sectionNames = lastMatchingRow.Split(new char[] { '^' });

                    sectionNames = sectionNames.Skip(1).ToArray();
                    // Builds the list of sections not named in the row by removing each named one
                    // from a copy. Except then keeps only the named sections, so the row works as
                    // an allow list. For example sections A, B, C with row "26^B" leave only B.
                    List<TaxSections> resultSections = sections.ToList();
                    for (Int32 i = 0; i < sectionNames.Count(); i++)
                    {
                        if (resultSections.FindIndex(item => item.SectionName == sectionNames[i]) > -1)
                        {
                            resultSections.RemoveAt(resultSections.FindIndex(item => item.SectionName == sectionNames[i]));
                        }
                    }
                    sections = sections.Except(resultSections).ToList();
                }
            }
        }



        // Up to 2012, sections 92C, 4IA, 4IB and 4LD are hidden; from 2013 on, 94I is hidden. Each
        // check removes only the first match.
        if (Common.ConvertToInt(SessionHelper.Current.FinYear) <= 2012)
        {
            if (sections.FindIndex(item => item.TaxName == "92C") > -1)
            {
                sections.RemoveAt(sections.FindIndex(item => item.TaxName == "92C"));
            }
            if (sections.FindIndex(item => item.TaxName == "4IA") > -1)
            {
                sections.RemoveAt(sections.FindIndex(item => item.TaxName == "4IA"));
            }
            if (sections.FindIndex(item => item.TaxName == "4IB") > -1)
            {
                sections.RemoveAt(sections.FindIndex(item => item.TaxName == "4IB"));
            }
            if (sections.FindIndex(item => item.TaxName == "4LD") > -1)
            {
                sections.RemoveAt(sections.FindIndex(item => item.TaxName == "4LD"));
            }
        }
        else
        {
            if (sections.FindIndex(item => item.TaxName == "94I") > -1)
            {
                sections.RemoveAt(sections.FindIndex(item => item.TaxName == "94I"));
            }
        }


        // For quarters 1 and 2 of years up to 2014, 4DA and 4BA are hidden on Form26 and 4BA on
        // Form27. Later quarters of those years keep them.
        if (_quarter <= Quarter.Quarter2 && Convert.ToInt32(SessionHelper.Current.FinYear) <= 2014)
        {
            if (_formType == Jalsano.Framework.FormType.Form26) //26Q
            {
                if (sections.FindIndex(item => item.TaxName == "4DA") > -1)
                {
                    sections.RemoveAt(sections.FindIndex(item => item.TaxName == "4DA"));
                }
                if (sections.FindIndex(item => item.TaxName == "4BA") > -1)
                {
                    sections.RemoveAt(sections.FindIndex(item => item.TaxName == "4BA"));
                }
            }
            else if (_formType == Jalsano.Framework.FormType.Form27)
            {
                if (sections.FindIndex(item => item.TaxName == "4BA") > -1)
                {
                    sections.RemoveAt(sections.FindIndex(item => item.TaxName == "4BA"));
                }


            }
        }

        // Up to 2014, for every quarter, 92D and LBB are hidden on Form26 and LBB alone on Form27.
        if (Convert.ToInt32(SessionHelper.Current.FinYear) <= 2014)
        {
            if (_formType == Jalsano.Framework.FormType.Form26) //26Q
            {
                if (sections.FindIndex(item => item.TaxName == "92D") > -1)
                {
                    sections.RemoveAt(sections.FindIndex(item => item.TaxName == "92D"));
                }
                if (sections.FindIndex(item => item.TaxName == "LBB") > -1)
                {
                    sections.RemoveAt(sections.FindIndex(item => item.TaxName == "LBB"));
                }
            }
            else if (_formType == Jalsano.Framework.FormType.Form27)
            {
                if (sections.FindIndex(item => item.TaxName == "LBB") > -1)
                {
                    sections.RemoveAt(sections.FindIndex(item => item.TaxName == "LBB"));
                }
            }
        }

        // 9IA is hidden before 2013 on every form except Form26.
        if (Common.ConvertToInt(SessionHelper.Current.FinYear) < 2013 && _formType != Jalsano.Framework.FormType.Form26)
        {
            if (sections.FindIndex(item => item.TaxName == "9IA") > -1)
            {
                sections.RemoveAt(sections.FindIndex(item => item.TaxName == "9IA"));
            }
        }

        // 4IC is hidden on Form26 before 2017.
        if (Common.ConvertToInt(SessionHelper.Current.FinYear) < 2017 && _formType == Jalsano.Framework.FormType.Form26)
        {
            if (sections.FindIndex(item => item.TaxName == "4IC") > -1)
            {
                sections.RemoveAt(sections.FindIndex(item => item.TaxName == "4IC"));
            }
        }


        // Same label rule as in LoadSection, applied here to the dropdowns.
        if (hdnAllow92A92B.Value == "1" && _formType == FormType.Form24)
        {
            ddlSection.DataSource = sections.Select(ts => new { SectionId = ts.SectionId, SectionName = ts.ShortDesc == string.Empty ? ts.TaxName + " - " + ts.Description : ts.SectionName + " - " + ts.ShortDesc });
        }
        else
        {
            ddlSection.DataSource = sections.Select(ts => new { SectionId = ts.SectionId, SectionName = ts.ShortDesc == string.Empty ? ts.SectionName + " - " + ts.Description : ts.SectionName + " - " + ts.ShortDesc });
        }
        ddlSection.DataTextField = "SectionName";
        ddlSection.DataValueField = "SectionId";
        ddlSection.DataBind();
        // The "Select" item with value -1 is inserted after DataBind so it stays first and is not
        // replaced by the bound items.
        ddlSection.Items.Insert(0, new ListItem("Select", "-1"));

        // The search dropdown is bound to the same Select query, which is evaluated again during
        // its own DataBind. Its placeholder has to be added separately because inserted items are
        // not part of the data source.
        ddlSearchSection.DataSource = ddlSection.DataSource;
        ddlSearchSection.DataTextField = "SectionName";
        ddlSearchSection.DataValueField = "SectionId";
        ddlSearchSection.DataBind();
        ddlSearchSection.Items.Insert(0, new ListItem("Select", "-1"));
    }
    /// <summary>
    /// Replaces the section dropdown's items with the BGL codes for formID. The codes are projected
    /// to the same SectionId/SectionName fields the section binding uses. The search dropdown is
    /// not changed.
    /// </summary>
    private void LoadBGLCodes(int formID)
    {
        List<TDSRate> bglcodes = new TDSRateFacade().GetBGLCodeFENNORIX(formID);
        var result = bglcodes.Select(ts => new { SectionId = ts.BGLCodeID, SectionName = ts.BGLCode }).ToList();
        ddlSection.DataSource = result;

        ddlSection.DataTextField = "SectionName";
        ddlSection.DataValueField = "SectionId";
        ddlSection.DataBind();
        ddlSection.Items.Insert(0, new ListItem("Select", "-1"));
    }
    /// <summary>
    /// Maps a stored reason value to its display text through the enum for the current form type.
    /// Form types without a case return an empty string.
    /// </summary>
    private string GetNonDeductionReason(object nonDedReason,int sectionID)
    {
        // The unboxing cast needs nonDedReason to be a boxed int; any other boxed type throws
        // InvalidCastException. A value of 0, the same value as the entry dropdown's "Select"
        // item, means no reason and yields "".
        if ((int)nonDedReason == 0)
        {
            return "";
        }
        string reasonText = string.Empty;
        switch (_formType)
        {
            case FormType.Form24:
                NonDeductionReasonForForm24 nonDedReasonForForm24 = ((NonDeductionReasonForForm24)nonDedReason);
                reasonText = EnumToHumanReadable.StringFor(nonDedReasonForForm24);
                break;
            case FormType.Form26:
                // From 2017, value 2 on section id 16 shows a fixed call-centre text instead of
                // the Form26 enum text. Other sections and years use the enum.
                if (System.Convert.ToInt32(SessionHelper.Current.FinYear) >= 2017 && sectionID == 16 && (int)nonDedReason == 2)
                {
                    reasonText = "LOWER/NO DEDUCTION ON ACCOUNT OF BUSINESS OF OPERATION OF CALL CENTRE";
                }
                else
                {
                    NonDeductionReasonForForm26 nonDedReasonForForm26 = ((NonDeductionReasonForForm26)nonDedReason);
                    reasonText = EnumToHumanReadable.StringFor(nonDedReasonForForm26);
                }
                break;
            case FormType.Form27:
                NonDeductionReasonForForm27 nonDedReasonForForm27 = ((NonDeductionReasonForForm27)nonDedReason);
                reasonText = EnumToHumanReadable.StringFor(nonDedReasonForForm27);
                break;
            case FormType.Form27E:
                NonDeductionReasonForForm27E nonDedReasonForForm27E = ((NonDeductionReasonForForm27E)nonDedReason);
                reasonText = EnumToHumanReadable.StringFor(nonDedReasonForForm27E);
                break;
            default:
                break;
        }

        return reasonText;
    }
    /// <summary>
    /// Binds the entry and search reason dropdowns to the enum for the current form type. For
    /// Form26 it first drops reasons that do not apply to the session financial year or quarter.
    /// </summary>
    private void LoadNonDeductionReason()
    {
        DataTable nonDeductionReasons = null;
        if (_formType == FormType.Form24)
        {
            nonDeductionReasons = EnumConvertor.ToDataTable(typeof(NonDeductionReasonForForm24), typeof(HumanReadableAttribute));

            ddlSearchNonDedReason.DataSource = nonDeductionReasons;
            ddlNonDeductionReason.DataSource = nonDeductionReasons;
        }
        else if (_formType == FormType.Form26)
        {
            nonDeductionReasons = EnumConvertor.ToDataTable(typeof(NonDeductionReasonForForm26), typeof(HumanReadableAttribute));
            // The enum table is projected into a Name/Value list so the year filters below can use
            // Where. The field names stay the same, so the shared DataTextField and DataValueField
            // settings still work.
            var result = nonDeductionReasons.AsEnumerable().Select(tbl => new { Name = tbl.Field<String>("Name"), Value = tbl.Field<Int32>("Value") }).ToList();
            if (Common.ConvertToInt(SessionHelper.Current.FinYear) < 2013) //Remove lower deduction on account of dividends reason
            {
                result = result.Where(item => item.Value != (int)NonDeductionReasonForForm26.DeductionLowerByDividend).ToList();
            }
            if (Common.ConvertToInt(SessionHelper.Current.FinYear) < 2018) //Remove FISCS reason
            {
                result = result.Where(item => item.Value != (int)NonDeductionReasonForForm26.FISCS).ToList();
            }
            if (Common.ConvertToInt(SessionHelper.Current.FinYear) < 2019 || (Common.ConvertToInt(SessionHelper.Current.FinYear) == 2019 && _quarter < Quarter.Quarter2)) //Remove LowerDeductionDueToBusiness reason
            {
                result = result.Where(item => item.Value != (int)NonDeductionReasonForForm26.LowerDeductionDueToBusiness).ToList();
            }

            ddlSearchNonDedReason.DataSource = result;
            ddlNonDeductionReason.DataSource = result;
        }
        else if (_formType == FormType.Form27)
        {
            nonDeductionReasons = EnumConvertor.ToDataTable(typeof(NonDeductionReasonForForm27), typeof(HumanReadableAttribute));
            ddlSearchNonDedReason.DataSource = nonDeductionReasons;
            ddlNonDeductionReason.DataSource = nonDeductionReasons;
        }
        else if (_formType == FormType.Form27E)
        {
            nonDeductionReasons = EnumConvertor.ToDataTable(typeof(NonDeductionReasonForForm27E), typeof(HumanReadableAttribute));
            ddlSearchNonDedReason.DataSource = nonDeductionReasons;
            ddlNonDeductionReason.DataSource = nonDeductionReasons;
        }
        ddlNonDeductionReason.DataTextField = "Name";
        ddlNonDeductionReason.DataValueField = "Value";
        ddlNonDeductionReason.DataBind();
        // The entry placeholder uses "0", matching the no-reason value handled in
        // GetNonDeductionReason. The search placeholder below uses "-1" instead, and that value is
        // passed unchanged to the count query.
        ddlNonDeductionReason.Items.Insert(0, new ListItem("Select", "0"));
        foreach (ListItem item in ddlNonDeductionReason.Items)
        {
            // The title attribute gives each option its full text as a browser tooltip, which
            // helps when the dropdown is narrower than the reason text.
            item.Attributes.Add("title", item.Text);
        }

        ddlSearchNonDedReason.DataTextField = "Name";
        ddlSearchNonDedReason.DataValueField = "Value";
        ddlSearchNonDedReason.DataBind();
        ddlSearchNonDedReason.Items.Insert(0, new ListItem("Select", "-1"));
        foreach (ListItem item in ddlSearchNonDedReason.Items)
        {
            item.Attributes.Add("title", item.Text);
        }


        // Allow from 2010 to 2009 removed last element 
        if (hdnFinYear.Value == "2009")
        {
            // Removes the last one or two items from the entry dropdown only; the search dropdown
            // keeps them, and Form27E is not trimmed. The removal depends on item order, so
            // appending enum values changes what is dropped. For Form26, the year filters above
            // have already removed three reasons before this runs.
            switch (_formType)
            {
                case FormType.Form24:
                    ddlNonDeductionReason.Items.RemoveAt(ddlNonDeductionReason.Items.Count - 1);
                    break;
                case FormType.Form26:
                    ddlNonDeductionReason.Items.RemoveAt(ddlNonDeductionReason.Items.Count - 1);
                    ddlNonDeductionReason.Items.RemoveAt(ddlNonDeductionReason.Items.Count - 1);
                    break;
                case FormType.Form27:
                    ddlNonDeductionReason.Items.RemoveAt(ddlNonDeductionReason.Items.Count - 1);
                    break;
            }
        }
    }
    #endregion
}
