/*
 * Exercises the part payment view of deduction 2 through the browser: splitting its tax over
 * challans, editing and deleting parts, and the limits the page enforces. The constructor adds a
 * challan with serial 3 and number 00504 beside the demo data, so parts can go against serials 2
 * and 3. PartPayments opens the edit form and the part view. Part and Command then act on that
 * same page in order, each reading the last response.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace Deduction.Tests
{
    /// <summary>Part payments of a deduction: deduction 2 of the demo (26Q Q1, 194C, tax 10000, no challan).</summary>
    public class PartPaymentTests
    {
        public PartPaymentTests()
        {
            Site.ResetDatabase();
            Site.Proxy.SignInAs("admin", "ZO001", "2019");
            Site.Proxy.SetLicence(2019, OpenPageTests.Features);
            Site.Sql(@"INSERT INTO challan (branchid, formtype, quarter, sectionid, serialno, challanno, paiddate, incometax, totalamount)
                VALUES (1, 2, 1, 4, 3, '00504', '2019-06-10', 8000, 8000)");
        }

        /// <summary>Deduction 2 as Edit fills the form, Part Payment ticked (the view's "DeductionDetail" postback), then the Part Payment view.</summary>
        private static Browser PartPayments()
        {
            Browser page = OpenPageTests.Open("Form26", "Quarter1");
            page.Submit("btnClear");
            EditDeductionTests.Command(page, "Meena Traders", "Edit");
            page.Fields[page.Name("chkPartPayment")] = "on";
            page.Click("", "DeductionDetail");
            page.Submit("btnPartPayment");
            Assert.True(page.Last.Error == null, page.Last.Error);
            return page;
        }

        /// <summary>Enters a part (income tax, surcharge) against the challan of that serial number, picked through the callback as the view does, and saves it.</summary>
        private static string Part(Browser page, string incomeTax, string serial, string surcharge = "0")
        {
            page.Set("txtPPIncomeTax", incomeTax);
            page.Set("txtPPSurcharge", surcharge);
            // The total the view expects is income tax plus surcharge; for example, 2000 with the
            // default "0" gives 2000.
            page.Set("txtPPTotal", (double.Parse(incomeTax) + double.Parse(surcharge)).ToString());
            // The callback answers a |-separated string for the serial. Field 1 is the challan id
            // and field 2 its number; for serial 2 that number is 00502, as the first test checks.
            string[] answer = page.Callback(serial).Split('|');
            page.Set("txtPPChallanSlNo", serial);
            page.Set("hdnChallanID", answer[1]);
            page.Set("txtPPChallanNo", answer[2]);
            // The tests treat an empty answer from Save as a part that was accepted, and any other
            // text as the page's refusal.
            return NewDeductionTests.Save(page, "btnPPSave");
        }

        private static string Command(Browser page, string command, int row)
        {
            // Finds every link inside the part repeater whose name ends in the command, in page
            // order, and posts the row-th one. Regex.Matches indexes from 0, so 0 is the first
            // listed part.
            string link = Regex.Matches(page.Last.Text, @"__doPostBack\(&#39;([^&]*rptrPartPayment[^&]*" + command + ")&#39;")[row].Groups[1].Value;
            page.Click(link);
            Assert.True(page.Last.Error == null, page.Last.Error);
            return page.Last.Text;
        }

        [Fact]
        public void TwoPartsAgainstTwoChallansAreListedOneIsDeletedAndCloseShowsPartPaymentTicked()
        {
            Browser page = PartPayments();
            Assert.Equal("00502", page.Callback("2").Split('|')[2]);
            // The first part is accepted with no message. Each listed part then shows its amounts
            // and ends with Q1 and its challan serial.
            Assert.Equal("", Part(page, "2000", "2"));
            Part(page, "3000", "3");
            Assert.Matches(@"<td>2000</td>\s*<td>0</td>\s*<td>0</td>\s*<td>2000</td>\s*<td>Q1:2</td>", page.Last.Text);
            Assert.Matches(@"<td>3000</td>\s*<td>0</td>\s*<td>0</td>\s*<td>3000</td>\s*<td>Q1:3</td>", page.Last.Text);

            // Deleting the first part, the one on serial 2, leaves a single part row for deduction
            // 2: tax 3000, payment 15000, linked to the challan with serial 3.
            Assert.Contains("Data deleted successfully.", Command(page, "lnkDelete", 0));
            Assert.DoesNotContain("Q1:2", page.Last.Text);
            Assert.Contains("Q1:3", page.Last.Text);
            Assert.Equal(1L, Site.Sql(@"SELECT count(*) FROM deduction d JOIN challandeductionlink l ON l.deductionid = d.deductionid JOIN challan c ON c.challanid = l.challanid
                WHERE d.partpaymentid = 2 AND d.isoriginalentry = 0 AND d.taxdeducted = 3000 AND d.paymentmade = 15000 AND c.serialno = 3"));

            // Closing the part view returns to the edit form with Part Payment still ticked.
            page.Submit("btnPPClose");
            Assert.Matches("<input[^>]*chkPartPayment\"[^>]*checked", page.Last.Text);
        }

        [Fact]
        public void APartCannotTakeMoreThanIsLeftNorTheDeductionLessThanItsParts()
        {
            Browser page = PartPayments();
            // After a 6000 part, 4000 of the 10000 tax is left, so 5000 is refused. The surcharge
            // limit is 0, so 1 is refused too, and neither refusal adds a row.
            Part(page, "6000", "3");
            Assert.Contains("Income Tax cannot be greater than 4000", Part(page, "5000", "2"));
            Assert.Contains("Surcharge cannot be greater than 0", Part(page, "1000", "2", "1"));
            Assert.Equal(1L, Site.Sql("SELECT count(*) FROM deduction WHERE partpaymentid = 2 AND isoriginalentry = 0"));

            // Edited, a part may take what it had and what is left.
            Command(page, "lnkEdit", 0);
            // Edit loads the part back with two decimals and its challan number. Saving it at
            // 10000 passes because that is its own 6000 plus the 4000 left, and the parts then sum
            // to 10000.
            Assert.Equal("6000.00", page.Get("txtPPIncomeTax"));
            Assert.Equal("00504", page.Get("txtPPChallanNo"));
            Assert.Equal("", Part(page, "10000", "3"));
            Assert.Equal(10000m, Site.Sql("SELECT sum(incometax) FROM deduction WHERE partpaymentid = 2 AND isoriginalentry = 0"));

            // Back on the deduction, income tax below the parts' 10000 is refused.
            page.Submit("btnPPClose");
            page.Set("txtIncomeTaxAmount", "5000");
            Assert.Contains("Income Tax cannot be less than 10000", NewDeductionTests.Save(page));
        }

        [Fact]
        public void APartIsNotDeletedInALockedQuarter()
        {
            Browser page = PartPayments();
            Part(page, "2000", "2");
            // The lock is added after the part exists, so the delete is refused and the part
            // stays.
            Site.Sql("INSERT INTO quarterlock VALUES (1, 2, 1)");
            Assert.Contains("Respective Quarter has locked. Cannot Delete", Command(page, "lnkDelete", 0));
            Assert.Equal(1L, Site.Sql("SELECT count(*) FROM deduction WHERE partpaymentid = 2 AND isoriginalentry = 0"));
        }
    }
}
