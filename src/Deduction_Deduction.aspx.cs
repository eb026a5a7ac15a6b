/*
 * Reacts to changes of the section and quarter drop-downs on a deduction entry page and keeps the
 * dependent fields consistent. A section change settles the section ID, enables the quarter and
 * challan fields, rebuilds the non-deduction reason list by financial year and section, and sets
 * the income tax and cess rates. The non-null event argument separates user postbacks from calls
 * made with null: only postbacks clear the challan, amount, date and rate fields. A quarter change
 * clears the same challan fields. Every drop-down bound through ddlDetails_DataBound gets
 * tooltips.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Jalsano.Framework;
using Jalsano.TDS.BusinessObjects;
using Jalsano.TDS.BusinessLayer.Facade;
using System.Linq;
using System.Web.DynamicData;
using AjaxControlToolkit;


public partial class Deduction_Deduction : BasePage, System.Web.UI.ICallbackEventHandler
{
    /// <summary>
    /// A null event argument skips every clearing step and the rate lookup, so calling this from
    /// code only refreshes the enabled states, reason list, reference field and cash-drawn row.
    /// </summary>
    protected void ddlSection_SelectedIndexChanged(object sender, EventArgs e)
    {
        TaxSections ts = new TaxSections();
        string sectionID;
        // For CBI on Form26 or Form27 the selected value is a lookup key. The section ID comes
        // from the returned TaxSections, and the hidden BGL code keeps the raw selection;
        // otherwise the selected value is the section ID itself.
        if (this.hdnIsCBI.Value == "1" && (this._formType == FormType.Form26 || this._formType == FormType.Form27))
        {
            ts = new TDSRateFacade().GetSectionNameCBI(Common.ConvertToInt(this.ddlSection.SelectedValue));
            sectionID = ts.SectionId.ToString();
            this.lblBGLCode.Text = ts.Description;
            this.lblBGLCodeDescription.Text = "Description";
            this.hdnBGLCodeID.Value = this.ddlSection.SelectedValue;
        }
        else
            sectionID = this.ddlSection.SelectedValue;

        this.chkPartPayment.Checked = false;
        // Quarter and challan serial number are usable only once an entry past the first is
        // chosen.
        if (this.ddlSection.SelectedIndex > 0)
        {
            this.ddlQuarter.Enabled = true;
            this.txtChallanSlNo.Enabled = true;
        }
        else
        {
            this.ddlQuarter.Enabled = false;
            this.txtChallanSlNo.Enabled = false;
        }

        PrepareAutoCompleteParameterList();

        if (e != null)
        {
            // The quarter always returns to its first entry, which is why the challan fields below
            // are cleared with it.
            this.ddlQuarter.SelectedIndex = 0;
            // "-1" is the same no-challan value the quarter handler writes.
            this.hdnChallanID.Value = "-1";
            this.txtChallanSlNo.Text = string.Empty;
            this.txtChallanNo.Text = string.Empty;
            this.txtChallanDate.Text = string.Empty;
            this.txtTotalAmount.Text = string.Empty;
            this.hdnSectionID.Value = sectionID;
            this.ddlSection.Focus();
        }
        CheckLicenseForIB();
        // Section IDs for which reason "1" is kept or put back from financial year 2013 on.
        string[] nationals = { "1", "2", "3", "4", "5", "8", "9", "13", "14", "15", "16", "17", "22", "23", "24" };
        // Reason "2" survives only for the sections listed, with 9, 15, 23 and 24 allowed only
        // from 2017. Reason "9" is dropped for items whose text lacks "194N", but only from 2019
        // quarter 2 onward.
        if (Common.ConvertToInt(SessionHelper.Current.FinYear) > 2012 && this._formType == FormType.Form26)
        {
            this.LoadNonDeductionReason();
            if (sectionID != "3" && sectionID != "4" && sectionID != "5" && !(Common.ConvertToInt(SessionHelper.Current.FinYear) >= 2017 && sectionID == "9") && sectionID != "11" && sectionID != "40" && sectionID != "43" && sectionID != "46" && !(Common.ConvertToInt(SessionHelper.Current.FinYear) >= 2017 && (sectionID == "15" || sectionID == "23" || sectionID == "24")))
                this.ddlNonDeductionReason.Items.RemoveAt(this.ddlNonDeductionReason.Items.IndexOf(this.ddlNonDeductionReason.Items.FindByValue("2")));
            if (!this.ddlSection.SelectedItem.Text.Contains("194N") && (Common.ConvertToInt(SessionHelper.Current.FinYear) == 2019 && this._quarter >= Quarter.Quarter2 || Common.ConvertToInt(SessionHelper.Current.FinYear) > 2019))
                this.ddlNonDeductionReason.Items.RemoveAt(this.ddlNonDeductionReason.Items.IndexOf(this.ddlNonDeductionReason.Items.FindByValue("9")));
            // Restores the reason held in the hidden field if it is still listed. Example: hidden
            // "2" after "2" was removed gives index -1, so the first entry is selected and the
            // certificate number is cleared.
            int index = this.ddlNonDeductionReason.Items.IndexOf(this.ddlNonDeductionReason.Items.FindByValue(this.hdnNonDedReason.Value));
            this.ddlNonDeductionReason.SelectedIndex = index > -1 ? index : 0;
            if (this.ddlNonDeductionReason.SelectedIndex == 0)
                this.txtCertNo.Text = string.Empty;
        }

        if (Common.ConvertToInt(SessionHelper.Current.FinYear) > 2011)
        {
            // Section "27" loses reason "3". Any other section reloads the list when "3" is
            // missing, so a later section regains the entry.
            if (sectionID == "27")
            {
                if (this.ddlNonDeductionReason.Items.IndexOf(this.ddlNonDeductionReason.Items.FindByValue("3")) != -1)
                    this.ddlNonDeductionReason.Items.RemoveAt(this.ddlNonDeductionReason.Items.IndexOf(this.ddlNonDeductionReason.Items.FindByValue("3")));
            }
            else if (this.ddlNonDeductionReason.Items.IndexOf(this.ddlNonDeductionReason.Items.FindByValue("3")) == -1)
                this.LoadNonDeductionReason();
        }

        if (Common.ConvertToInt(SessionHelper.Current.FinYear) > 2012)
        {
            // A missing "1" is put back at position 1 with fixed text, because the reload above
            // may not have restored it.
            if(!nationals.Contains(sectionID))
            {
                if (this.ddlNonDeductionReason.Items.IndexOf(this.ddlNonDeductionReason.Items.FindByValue("1")) != -1)
                    this.ddlNonDeductionReason.Items.RemoveAt(this.ddlNonDeductionReason.Items.IndexOf(this.ddlNonDeductionReason.Items.FindByValue("1")));
            }
            else if (this.ddlNonDeductionReason.Items.IndexOf(this.ddlNonDeductionReason.Items.FindByValue("1")) == -1)
                this.ddlNonDeductionReason.Items.Insert(1,new System.Web.UI.WebControls.ListItem("LOWER DEDUCTION/NO DEDUCTION U/S 197", "1"));
        }
        // From 2017 section "16" gets reason "2" at position 2 when absent, after the checks above
        // have run.
        if (Common.ConvertToInt(SessionHelper.Current.FinYear) >= 2017 && sectionID == "16" && this.ddlNonDeductionReason.Items.FindByValue("2") == null)
        {
            this.ddlNonDeductionReason.Items.Insert(2, new System.Web.UI.WebControls.ListItem("LOWER/NO DEDUCTION ON ACCOUNT OF BUSINESS OF OPERATION OF CALL CENTRE", "2"));
        }

        if (e != null)
        {
            this.txtAmountOfPayment.Text = "";
            this.txtAmtCashDrawn.Text = "";
            this.txtCreditedDate.Text = "";
            this.txtTaxDedDate.Text = "";
            if (this.ddlSection.SelectedValue != "-1")
            {
                if (this._formType == FormType.Form26 || this._formType == FormType.Form27)
                {
                    // Hidden PAN state "-1" or "1" uses the looked-up rate, with section 8 handled
                    // by name. Any other state sets a floor of 20: a looked-up 10 becomes 20,
                    // while 30 stays 30.
                    if (this.hdnIsValidPAN.Value == "-1" || this.hdnIsValidPAN.Value == "1")
                    {
                        if (sectionID == "8" && this.txtName.Text != string.Empty)
                        {
                            // The character four places after the last '-' in the name (the PAN's
                            // fourth) decides the rate. Section 8 gets 1 when it is "P" or "H" and 2
                            // otherwise, also when the name is too short to have it.
                            if (this.txtName.Text.ElementAtOrDefault(this.txtName.Text.LastIndexOf('-') + 4) == 'P' || this.txtName.Text.ElementAtOrDefault(this.txtName.Text.LastIndexOf('-') + 4) == 'H')
                            {
                                this.hdnITRate.Value = "1";
                                this.txtITRate.Text = "1";
                            }
                            else
                            {
                                this.hdnITRate.Value = "2";
                                this.txtITRate.Text = "2";
                            }
                        }
                        else
                        {
                            double ITRate = new DeductionFacade().GetTaxRate(System.Convert.ToInt16(sectionID));
                            this.hdnITRate.Value = ITRate.ToString();
                            this.txtITRate.Text = ITRate.ToString();
                            if(this._formType == FormType.Form27)
                            {
                                // Cess is 4 from financial year 2018 and 3 before; only Form27
                                // sets it, and Form26 clears it.
                                this.txtEduCessRate.Text = Convert.ToInt32(SessionHelper.Current.FinYear) >= 2018 ? "4" : "3";
                            }
                            else
                                this.txtEduCessRate.Text = string.Empty;
                        }
                    }
                    else
                    {
                        double ITRate = new DeductionFacade().GetTaxRate(System.Convert.ToInt16(sectionID));
                        if (ITRate > 20)
                        {
                            this.hdnITRate.Value = ITRate.ToString();
                            this.txtITRate.Text = this.hdnITRate.Value;
                        }
                        else
                        {
                            this.hdnITRate.Value = "20";
                            this.txtITRate.Text = this.hdnITRate.Value;
                        }
                        if (this._formType == FormType.Form27)
                        {
                            this.txtEduCessRate.Text = Convert.ToInt32(SessionHelper.Current.FinYear) >= 2018 ? "4" : "3";
                        }
                        else
                            this.txtEduCessRate.Text = string.Empty;
                    }
                }
                else
                    this.txtITRate.Text = string.Empty;
            }
            else
            {
                this.txtITRate.Text = string.Empty;
                this.txtEduCessRate.Text = string.Empty;
            }
        }

        // For CBI, sections "5" and "17" disable and empty the reference number.
        if (this.hdnIsCBI.Value == "1")
        {
            if (sectionID == "5" || sectionID == "17")
            {
                this.txtReferenceNo.Text = string.Empty;
                this.txtReferenceNo.Enabled = false;
            }
            else
            {
                this.txtReferenceNo.Enabled = true;
            }
        }
        // Same 194N year and quarter test as the reason filter above, here showing the cash-drawn
        // row. Both branches register CalculateValues under one key, so the client recalculates
        // after the row is shown or hidden and its text cleared.
        if (ddlSection.SelectedItem.Text.Contains("194N") && (Common.ConvertToInt(SessionHelper.Current.FinYear) == 2019 && this._quarter >= Quarter.Quarter2 || Common.ConvertToInt(SessionHelper.Current.FinYear) > 2019))
        {
            trAmtCashDrawn.Visible = true;
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "CalculateValues", "CalculateValues();", true);
        }
        else
        {
            this.txtAmtCashDrawn.Text = string.Empty;
            trAmtCashDrawn.Visible = false;
            ScriptManager.RegisterStartupScript(Page, Page.GetType(), "CalculateValues", "CalculateValues();", true);
        }
        
    }

    /// <summary>
    /// Each item's title repeats its text, so the browser shows the whole text on hover even when
    /// the list cuts it off.
    /// </summary>
    protected void ddlDetails_DataBound(object sender, EventArgs e)
    {
        DropDownList ddl = (sender as DropDownList);
        if (ddl != null)
        {
            foreach (ListItem li in ddl.Items)
            {
                li.Attributes["title"] = li.Text;
            }
        }
    }

    /// <summary>
    /// Unlike a section change, this leaves section, rates and amounts as they are. It re-checks
    /// the license, enables the serial number only past the first quarter entry, then clears the
    /// chosen challan.
    /// </summary>
    protected void ddlQuarter_SelectedIndexChanged(object sender, EventArgs e)
    {
        CheckLicenseForIB();
        this.txtChallanSlNo.Enabled = this.ddlQuarter.SelectedIndex <= 0 ? false : true;
        PrepareAutoCompleteParameterList();
        this.hdnChallanID.Value = "-1";
        this.txtChallanSlNo.Text = string.Empty;
        this.txtChallanNo.Text = string.Empty;
        this.txtChallanDate.Text = string.Empty;
        this.txtTotalAmount.Text = string.Empty;
    }
}
