using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Deduction.Tests
{
    /// <summary>Entering a new deduction and saving it (issue 4).</summary>
    public class NewDeductionTests
    {
        public NewDeductionTests()
        {
            Site.ResetDatabase();
            Site.Proxy.SignInAs("admin", "ZO001", "2019");
            Site.Proxy.SetLicence(2019, OpenPageTests.Features);
        }

        /// <summary>Opens the return, clicks New, picks the deductee (as the view does) and the section.</summary>
        public static Browser New(string form, string deductee, string id, string section)
        {
            Browser page = OpenPageTests.Open(form, "Quarter1");
            page.Submit("btnNew");
            page.Set("txtName", deductee);
            page.Set("hdnDeducteeID", id);
            page.Set("hdnPAN", deductee.Substring(deductee.Length - 10));
            page.Set("hdnIsValidPAN", Regex.IsMatch(deductee, "PAN(NOTAVBL|APPLIED|INVALID)$") ? "0" : "1");
            page.Set("ddlSection", section);
            page.Click(page.Name("ddlSection"));
            return page;
        }

        public static void Amounts(Browser page, string amount, string tax, string date = "15/05/2019")
        {
            page.Set("txtAmountOfPayment", amount);
            page.Set("txtCreditedDate", date);
            page.Set("txtIncomeTaxAmount", tax);
            page.Set("txtTaxDeducted", tax);
        }

        /// <summary>Picks a quarter 1 challan as the view does: the callback's answer fills the challan boxes.</summary>
        public static void Challan(Browser page, string serial)
        {
            page.Set("ddlQuarter", "1");
            page.Click(page.Name("ddlQuarter"));
            string[] answer = page.Callback(serial).Split('|');
            page.Set("txtChallanSlNo", serial);
            page.Set("hdnChallanID", answer[1]);
            page.Set("txtChallanNo", answer[2]);
            page.Set("txtChallanDate", answer[3]);
            page.Set("txtTotalAmount", answer[4]);
            page.Set("hdnIsChallanModified", "1");
        }

        /// <summary>Clicks Save (or that button); answers the alerts the server sent.</summary>
        public static string Save(Browser page, string button = "btnSave")
        {
            page.Submit(button);
            Assert.True(page.Last.Error == null, page.Last.Error);
            return string.Join("\n", Regex.Matches(page.Last.Text, @"(?<=[;\n])alert\('((?:[^'\\]|\\.)*)'\);").Cast<Match>().Select(m => m.Groups[1].Value));
        }

        private static long Count(string where)
        {
            return (long)Site.Sql("SELECT count(*) FROM deduction WHERE " + where);
        }

        [Fact]
        public void NewThenSaveStoresA26QDeductionWithItsChallanLinkAndListsIt()
        {
            Browser page = New("Form26", "Ravi Kumar (2)-BCDPK2345G", "2", "3");
            Assert.Equal("{\"d\":[\"{\\\"First\\\":\\\"Ravi Kumar (2)-BCDPK2345G\\\",\\\"Second\\\":\\\"2\\\"}\"]}",
                page.PageMethod("GetAllNonEmployeeBranch", "{\"prefixText\":\"ra\",\"count\":10}"));
            Assert.Equal("10", page.Get("txtITRate"));
            Amounts(page, "10000", "1000");
            Challan(page, "1");
            Assert.Equal("00501", page.Get("txtChallanNo"));
            Assert.Contains("Record Saved successfully.", Save(page));

            Assert.Equal(1L, Site.Sql(@"SELECT count(*) FROM deduction d JOIN challandeductionlink l ON l.deductionid = d.deductionid AND l.challanid = 1
                WHERE d.partpaymentid = d.deductionid AND d.serialno = 3 AND d.deducteeid = 2 AND d.originaltaxdeducted = 1000 AND d.rtbranchid = 1"));
            Assert.Matches(@"<td>3</td>\s*<td>Ravi Kumar</td>\s*<td>BCDPK2345G</td>\s*<td>.*194A.*</td>\s*<td>00501</td>", page.Last.Text);
        }

        [Fact]
        public void TaxAboveWhatTheChallanHasLeftALockedQuarterOrAPaidMonthIsRefused()
        {
            // Challan 1 (5000) has 2000 linked already.
            Browser page = New("Form26", "Ravi Kumar (2)-BCDPK2345G", "2", "3");
            Amounts(page, "35000", "3500");
            Challan(page, "1");
            Assert.Contains("Tax Deducted is more than the Challan amount", Save(page));

            Site.Sql("UPDATE defaultsettings SET lockq1 = true");
            page = New("Form26", "Ravi Kumar (2)-BCDPK2345G", "2", "3");
            Amounts(page, "10000", "1000");
            Assert.Contains("Quarter is locked. Cannot save deduction.", Save(page));
            Site.Sql("UPDATE defaultsettings SET lockq1 = false");

            // Under budgeting, a month whose deductions are already paid by challan (May) takes no new ones.
            Site.Proxy.SetLicence(2019, OpenPageTests.Features.Concat(new[] { "Budgeting" }).ToArray());
            page = New("Form26", "Ravi Kumar (2)-BCDPK2345G", "2", "3");
            Amounts(page, "10000", "1000");
            Assert.Contains("Challan payment has been done for the month", Save(page));
            Amounts(page, "10000", "1000", "15/06/2019");
            Assert.Contains("Record Saved successfully.", Save(page));
            Assert.Equal(3, Count("formtype = 2 AND quarter = 1"));
        }

        [Fact]
        public void AnInvalidPANTakesAtLeast20PercentAndNoExemptionReason()
        {
            Site.Proxy.SetLicence(2019, OpenPageTests.Features.Concat(new[] { "IsUCOBANKCBS" }).ToArray());
            Browser page = New("Form26", "Meena Traders (3)-PANNOTAVBL", "3", "3");
            Amounts(page, "10000", "1500");
            page.Set("txtITRate", "15");
            Assert.Contains("TDS has to be deducted at the rate of 20% and above.", Save(page));

            page = New("Form26", "Meena Traders (3)-PANNOTAVBL", "3", "3");
            Amounts(page, "10000", "2000");
            page.Set("txtITRate", "20");
            page.Set("ddlNonDeductionReason", "1");
            Assert.Contains("Deductee is not having Valid PAN.", Save(page));
            Assert.Equal(2, Count("formtype = 2 AND quarter = 1"));
        }

        [Fact]
        public void A15GOr15HUINBelongsToOneDeductee()
        {
            Site.Sql("UPDATE deduction SET nondeductionreason = 2, certno = 'G000000001' WHERE deductionid = 1");
            Browser page = New("Form26", "Global Consultants (4)-CDEFG3456H", "4", "3");
            Amounts(page, "10000", "0");
            page.Set("ddlNonDeductionReason", "2");
            page.Set("txtCertNo", "G000000001");
            Assert.Contains("Given 15G/15H UIN is already assigned for different Deductee Master.", Save(page));

            page = New("Form26", "Ravi Kumar (2)-BCDPK2345G", "2", "3");
            Amounts(page, "10000", "0");
            page.Set("ddlNonDeductionReason", "2");
            page.Set("txtCertNo", "G000000002");
            Assert.Contains("UIN already exists for this Deductee/Vendor.", Save(page));

            page.Click(page.Name("txtCertNo").Replace("txtCertNo", "lnkGetUIN"));
            Assert.Equal("G000000001", page.Get("txtCertNo"));
            Assert.Contains("Record Saved successfully.", Save(page));

            page = New("Form26", "Global Consultants (4)-CDEFG3456H", "4", "3");
            page.Click(page.Name("txtCertNo").Replace("txtCertNo", "lnkGetUIN"));
            Assert.Equal("G000000002", page.Get("txtCertNo"));
        }

        [Fact]
        public void A24QDeductionFallsInTheEmploymentPeriodOfAnEmployee()
        {
            Browser page = OpenPageTests.Open("Form24", "Quarter1");
            Assert.Contains("Asha Verma (1)-ABCPV1234F", page.PageMethod("GetAllEmployeeBranch", "{\"prefixText\":\"a\",\"count\":10}"));
            Assert.DoesNotContain("Asha", page.PageMethod("GetAllNonEmployeeBranch", "{\"prefixText\":\"a\",\"count\":10}"));

            page = New("Form24", "Asha Verma (1)-ABCPV1234F", "1", "2");
            Amounts(page, "50000", "5000", "15/03/2019");
            Assert.Contains("should be within Employement From Date and Employement To Date.", Save(page));
            Amounts(page, "50000", "5000", "15/06/2019");
            Assert.Contains("Record Saved successfully.", Save(page));
            Assert.Equal(1, Count("formtype = 1 AND deducteeid = 1 AND paymentdate = '2019-06-15' AND serialno = 2"));
        }

        [Fact]
        public void ADeductionOfAnAutoGeneratedChallanIsSavedOnlyAfterTheConfirmation()
        {
            Site.Sql("UPDATE challan SET isautogenerated = true WHERE challanid = 1; UPDATE defaultsettings SET auditcodes = ''");
            Site.Proxy.SetLicence(2019, OpenPageTests.Features.Concat(new[] { "Advanced_27EQ_13A_Form" }).ToArray());
            Browser page = New("Form26", "Ravi Kumar (2)-BCDPK2345G", "2", "3");
            // Deduction 1 (2000 of challan 1) as Edit loads it, its amount changed.
            page.Set("hdnDeductionID", "1");
            page.Set("hdnPartPaymentID", "1");
            page.Set("hdnLinkID", "1");
            page.Set("hdnTaxDeducted", "2000");
            Amounts(page, "30000", "3000");
            Challan(page, "1");
            Save(page);
            Assert.Contains("ConfirmEdit();", page.Last.Text);
            Assert.Equal(0, Count("paymentmade = 30000"));

            page.Click("", "Edit");
            Assert.True(page.Last.Error == null, page.Last.Error);
            Assert.Equal(1, Count("deductionid = 1 AND partpaymentid = 1 AND serialno = 1 AND paymentmade = 30000 AND originaltaxdeducted = 3000"));
            Assert.Equal(1L, Site.Sql("SELECT count(*) FROM challandeductionlink WHERE deductionid = 1 AND challanid = 1"));
        }

        [Fact]
        public void AnEmptySectionOrAmountIsAnsweredNotCrashed()
        {
            Browser page = OpenPageTests.Open("Form26", "Quarter1");
            page.Submit("btnNew");
            Amounts(page, "10000", "1000");
            Assert.Contains("Saving Failed.", Save(page));
            Assert.Equal(2, Count("formtype = 2 AND quarter = 1"));
            // The amount is checked before the page posts, by the view's ValidateSave.
            Assert.Matches("<input[^>]*onclick=\"return ValidateSave\\(\\);[^>]*btnSave\"", page.Last.Text);
            Assert.Contains("return stop('Enter the amount of payment.'", page.Last.Text);
        }
    }
}
