/*
 * Each test exercises the branch-input flow at a reporting branch. xUnit builds a fresh instance
 * for every fact, so the constructor resets the database and signs in as admin of ZO001 for 2019
 * each time. OpenBranchInput then grants the licence features and opens the 26Q Q1 page with the
 * list of reported payments. Select, Value and Site.Sql are used to pick a payment by its bill
 * number, read the form it fills, and check the rows saved in the deduction and reportpayment
 * tables.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Deduction.Tests
{
    /// <summary>Branch inputs: at a reporting branch, the payments its branches reported are listed, searched and taken as deductions.</summary>
    public class BranchInputTests
    {
        /// <summary>
        /// The page's usual features plus Form16BranchInput; tests that must see the page without
        /// branch input use OpenPageTests.Features alone.
        /// </summary>
        private static readonly string[] Features = OpenPageTests.Features.Concat(new[] { "Form16BranchInput" }).ToArray();

        public BranchInputTests()
        {
            // Rows inserted or updated by an earlier test (EarlierPayments, the generated INV-3xx
            // payments) would otherwise change the counts and amounts asserted here.
            Site.ResetDatabase();
            Site.Proxy.SignInAs("admin", "ZO001", "2019");
        }

        /// <summary>The 26Q Q1 page of ZO001 with the list of branch inputs open.</summary>
        private static Browser OpenBranchInput()
        {
            // The licence is set for 2019, the same year the constructor signs in with, and before
            // the page opens.
            Site.Proxy.SetLicence(2019, Features);
            Browser page = OpenPageTests.Open("Form26", "Quarter1");
            page.Submit("btnBranchInput");
            return page;
        }

        /// <summary>Clicks Select on the listed payment of that bill.</summary>
        private static Browser Select(Browser page, string bill)
        {
            // The tempered token (?:(?!</tr>).)* keeps the match from starting in an earlier row
            // and running across its </tr>. The lazy .*?</tr> then ends it at the close of the row
            // holding the bill. Singleline lets . cross line breaks.
            string row = Regex.Match(page.Last.Text, "<tr>(?:(?!</tr>).)*" + bill + ".*?</tr>", RegexOptions.Singleline).Value;
            // The Select link's href holds __doPostBack with HTML-encoded quotes (&#39;). Group 1
            // is the first postback target in the row, and that is what Click posts back.
            page.Click(Regex.Match(row, @"__doPostBack\(&#39;([^&]+)&#39;").Groups[1].Value);
            return page;
        }

        /// <summary>The value the page shows in that text box (a disabled one too).</summary>
        private static string Value(Browser page, string id)
        {
            // Matches the input whose id ends in "_" plus the given id, since the rendered id
            // carries its naming-container prefix. Reading the value attribute from the HTML also
            // gives the value of a disabled box.
            return Browser.Attribute(Regex.Match(page.Last.Text, "<input[^>]*id=\"[^\"]*_" + id + "\"[^>]*>").Value, "value");
        }

        /// <summary>
        /// Global Consultants' earlier 194C payments: 20000 untaxed on 20/04/2019, before its certificate (valid from
        /// 01/05/2019), and 80000 at the contract rate of 1% within it, so its 50000 of INV-2002 crosses the limit of 100000.
        /// </summary>
        private static void EarlierPayments()
        {
            // Rows 11 and 12 add 20000 + 80000 = 100000 for deductee 4 under section 4. The taxed
            // one holds 80000 × 1% = 800 as both income tax and tax deducted.
            Site.Sql(@"INSERT INTO deduction (partpaymentid, branchid, formtype, quarter, serialno, deducteeid, sectionid, paymentmade, paymentdate,
                                 incometaxrate, incometax, taxdeductedrate, taxdeducted, deducteddate, originalpaymentmade) VALUES
                (11, 1, 2, 1, 11, 4, 4, 20000, '2019-04-20', 0, 0, 0, 0, NULL, 20000),
                (12, 1, 2, 1, 12, 4, 4, 80000, '2019-06-01', 1, 800, 1, 800, '2019-06-01', 80000)");
        }

        [Fact]
        public void AReportedPaymentIsTakenAsADeduction()
        {
            Browser page = OpenBranchInput();
            // With the seeded data three payments are pending, and INV-1999 must not be among
            // them.
            Assert.Contains("Showing 1-3 of 3 [Page 1 of 1]", page.Last.Text);
            Assert.DoesNotContain("INV-1999", page.Last.Text);

            Select(page, "INV-2001");
            // The page's error, if any, is passed as the failure message.
            Assert.True(page.Last.Error == null, page.Last.Error);
            Assert.Equal("Ravi Kumar (2)-BCDPK2345G", Value(page, "txtName"));
            Assert.Equal("1248", Value(page, "txtTaxDeducted"));
            Assert.Contains("Record Saved successfully.", page.Submit("btnSave").Text);

            string list = page.Submit("btnClear").Text;
            Assert.Contains("DeductionTotal : Rs. 13248", list);
            page.Submit("btnBranchInput");
            // Once saved, the payment leaves the list: three become two and INV-2001 is gone.
            Assert.Contains("Showing 1-2 of 2 [Page 1 of 1]", page.Last.Text);
            Assert.DoesNotContain("INV-2001", page.Last.Text);
        }

        [Fact]
        public void BranchInputNeedsItsLicenceFeatureAndAReportingBranch()
        {
            // withoutFeature is captured at ZO001 before the licence gains Form16BranchInput. The
            // second page is opened at BR002 with the feature, so each condition is checked alone.
            Site.Proxy.SetLicence(2019, OpenPageTests.Features);
            string withoutFeature = OpenPageTests.Open("Form26", "Quarter1").Last.Text;
            Site.Proxy.SetLicence(2019, Features);
            Site.Proxy.SignInAs("admin", "BR002", "2019");
            foreach (string html in new[] { withoutFeature, OpenPageTests.Open("Form26", "Quarter1").Last.Text })
            {
                Assert.Contains("btnSave", html);
                Assert.DoesNotContain("btnBranchInput", html);
            }
        }

        [Fact]
        public void APaymentCrossingTheContractLimitIsSplitOnConfirmationTakingInTheEarlierPayments()
        {
            EarlierPayments();
            Browser page = Select(OpenBranchInput(), "INV-2002");
            // Selecting INV-2002 makes the page emit a ConfirmSelect() call; the following Click
            // sends the Select that goes on after that prompt.
            Assert.Contains("ConfirmSelect();", page.Last.Text);
            page.Click("", "Select");
            Assert.True(page.Last.Error == null, page.Last.Error);
            // Up to the limit at the contract rate with its certificate; beyond it at 2% on 30000 and the untaxed 20000.
            Assert.Equal(new[] { "20000", "208", "LDC1900004", "30000", "1040" },
                new[] { "txtAmountOfPayment", "txtTaxDeducted", "txtCertNo", "txtPaymentMade", "txtSecTaxDeducted" }.Select(id => Value(page, id)));
            Assert.Contains("Record Saved successfully.", page.Submit("btnSave").Text);

            // The save writes two rows in deductionid order. The first has 20000 with certificate
            // detail 1 and isincludeddeduction false; the second has 30000 with certdetailid -1
            // and isincludeddeduction true.
            Assert.Equal("20000.00 208.00 1 f|30000.00 1040.00 -1 t", Site.Sql(@"SELECT string_agg(concat_ws(' ', paymentmade, taxdeducted,
                certdetailid, isincludeddeduction), '|' ORDER BY deductionid) FROM deduction WHERE reportpaymentid = 2"));
            // The earlier deductions linked to the second split row sum to 20000, the amount of
            // the untaxed payment.
            Assert.Equal(20000, Site.Sql(@"SELECT sum(paymentmade)::int FROM deduction
                WHERE includedindeductionid = (SELECT max(deductionid) FROM deduction WHERE reportpaymentid = 2)"));
            Assert.Equal(true, Site.Sql("SELECT istaken FROM reportpayment WHERE reportpaymentid = 2"));
        }

        [Fact]
        public void APaymentTaxedFromTheFirstRupeeIsSplitAtWhatItsCertificateHasLeft()
        {
            // The untaxed payment before the certificate is one crore, so the split passes it: 194C's surcharge is 10%.
            EarlierPayments();
            // With maketdsfromfirstpayment set, the expected figures are traced at each rate:
            // 20000 × 1% = 200 income tax and 30000 × 2% = 600. The surcharge rate set here shows
            // as 10.00.
            Site.Sql(@"UPDATE deduction SET paymentmade = 10000000, originalpaymentmade = 10000000 WHERE partpaymentid = 11;
                UPDATE reportpayment SET maketdsfromfirstpayment = true WHERE reportpaymentid = 2; UPDATE taxsection SET surchargerate = 10 WHERE sectionid = 4");
            Browser page = Select(OpenBranchInput(), "INV-2002");
            page.Click("", "Select");
            Assert.True(page.Last.Error == null, page.Last.Error);
            Assert.Equal(new[] { "20000", "200", "30000", "600", "10.00" },
                new[] { "txtAmountOfPayment", "txtIncomeTaxAmount", "txtPaymentMade", "txtRateAmount", "txtSecSurchargeRate" }.Select(id => Value(page, id)));
        }

        [Fact]
        public void AReportPaymentDeletedByTheBranchOrAlreadyTakenIsNotSaved()
        {
            EarlierPayments();
            // All three browsers open the list and select INV-2002 before any of them saves, so
            // each holds the same report payment.
            Browser[] pages = Enumerable.Range(0, 3).Select(i => Select(OpenBranchInput(), "INV-2002")).ToArray();
            foreach (Browser page in pages)
            {
                page.Click("", "Select");
            }
            // pages[0] saves while the payment is flagged deleted and is refused. After the flag
            // is cleared, pages[1] saves, and pages[2] then fails because the payment is already
            // taken.
            Site.Sql("UPDATE reportpayment SET isdeleted = true WHERE reportpaymentid = 2");
            Assert.Contains("Selected Report Payment record is deleted by Branch.", pages[0].Submit("btnSave").Text);
            Site.Sql("UPDATE reportpayment SET isdeleted = false WHERE reportpaymentid = 2");
            Assert.Contains("Record Saved successfully.", pages[1].Submit("btnSave").Text);
            Assert.Contains("Saving Failed.", pages[2].Submit("btnSave").Text);
            // Two rows means exactly one save took effect: the single split pair written by
            // pages[1].
            Assert.Equal(2L, Site.Sql("SELECT count(*) FROM deduction WHERE reportpaymentid = 2"));
        }

        [Fact]
        public void TheSearchNarrowsTheListAndItsPages()
        {
            // Adds ten payments, INV-310 to INV-319, at 10000 to 19000 in steps of 1000. With the
            // three seeded ones that makes 13, which the list shows as 10 on the first page and 3
            // on the second.
            Site.Sql(@"INSERT INTO reportpayment (branchid, frombranchid, formtype, deducteeid, sectionid, bglcodeid, billnumber,
                paymentamount, excludeservicetax, thresholdlimit) SELECT 1, 2, 2, 2, 3, 1, 'INV-3' || n, 1000 * n, 1000 * n, 5000 FROM generate_series(10, 19) n");
            Browser page = OpenBranchInput();
            Assert.Contains("Showing 1-10 of 13 [Page 1 of 2]", page.Last.Text);
            Assert.Contains("INV-319", page.Submit("btnBranchInputNext").Text);
            Assert.Contains("Showing 11-13 of 13 [Page 2 of 2]", page.Last.Text);

            page.Submit("btnSearchBranchInput");
            // The PAN is typed in lower case and still finds INV-2002 alone.
            page.Set("txtSearchVendorPAN", "cdefg3456h");
            string found = page.Submit("btnSearchPaymentDetails").Text;
            Assert.Contains("Showing 1-1 of 1 [Page 1 of 1]", found);
            Assert.Contains("INV-2002", found);
            // The PAN box is emptied so that only the amount range narrows this search.
            page.Set("txtSearchVendorPAN", "");
            page.Set("txtAmountEnteredFrom", "8000");
            page.Set("txtAmountEnteredTo", "12000");
            Assert.Contains("Showing 1-5 of 5 [Page 1 of 1]", page.Submit("btnSearchPaymentDetails").Text);
            // Clearing the search brings back all 13 payments over two pages.
            Assert.Contains("Showing 1-10 of 13 [Page 1 of 2]", page.Submit("btnSearchBranchInputClear").Text);
        }
    }
}
