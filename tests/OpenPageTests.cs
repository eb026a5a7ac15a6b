/*
 * Checks what the deduction page does when opened for a form and quarter. It redirects when the
 * licence or the deductor is missing, renders the lists and captions, and disables buttons by
 * rights, quarter lock or filed return. Every test starts from a reset database with the admin at
 * ZO001 signed in. Features and Open are shared with the other test classes.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace Deduction.Tests
{
    /// <summary>Opening the deduction page for a return: the licence, the lists and the page's rules.</summary>
    public class OpenPageTests
    {
        /// <summary>
        /// With an empty licence the page redirects home, as the first test shows. The other
        /// classes use these features and add to them.
        /// </summary>
        public static readonly string[] Features = { "Form12BA", "Form16", "Form16A", "Vendors", "IsReportingBranch", "Print" };

        public OpenPageTests()
        {
            Site.ResetDatabase();
            Site.Proxy.SignInAs("admin", "ZO001", "2019");
        }

        public static Browser Open(string form, string quarter)
        {
            // A new Browser on each call, so nothing from an earlier page carries over.
            // Site.PageQuery builds the query for the given form and quarter.
            var browser = new Browser();
            browser.Get("Deduction/Deduction.aspx", Site.PageQuery(form, quarter));
            return browser;
        }

        [Fact]
        public void TheLicenceThatShipsRefusesThePage()
        {
            Site.Proxy.SetLicence(2019, new string[0]);
            Browser page = Open("Form26", "Quarter1");
            // The body is passed as the message, so a failure shows what came back instead of the
            // redirect.
            Assert.True(302 == page.Last.Status, page.Last.Text);
            Assert.EndsWith("/Shared/Home.aspx", page.Last.Header("Location"));
            // Under the empty licence the branch page method answers an empty list.
            Assert.Equal("{\"d\":[]}", page.PageMethod("GetAllNonEmployeeBranch", "{\"prefixText\":\"ra\",\"count\":10}"));
        }

        [Fact]
        public void ShowAllListsTheReturnsDeductionsWithTheirTotal()
        {
            Site.Proxy.SetLicence(2019, Features);
            Browser page = Open("Form26", "Quarter1");
            Assert.Equal(200, page.Last.Status);
            Assert.Contains(">194A - Interest</option>", page.Last.Text);
            Assert.Contains(">Q1</option>", page.Last.Text);
            Assert.Contains("NO DEDUCTION U/S 197A", page.Last.Text);
            Assert.Contains("Form26Q -> Quarter1 ->  Deduction Details", page.Last.Text);

            // The rows are listed only after btnClear. The return's two deductees are shown and a
            // third deductee of the demo data is not.
            string html = page.Submit("btnClear").Text;
            Assert.True(page.Last.Error == null, page.Last.Error);
            Assert.Contains("Ravi Kumar", html);
            Assert.Contains("Meena Traders", html);
            Assert.DoesNotContain("Asha Verma", html);
            Assert.Contains("DeductionTotal : Rs. 12000", html);
        }

        [Theory]
        [InlineData("Form24", "Income Tax")]
        [InlineData("Form27", "Grossing Up")]
        [InlineData("Form27E", "Tax Collected Date")]
        public void EachFormOpensWithItsOwnFields(string form, string label)
        {
            Site.Proxy.SetLicence(2019, Features);
            // Every form is opened at Quarter4, and its caption shows the form name followed by Q.
            Browser page = Open(form, "Quarter4");
            Assert.True(page.Last.Error == null, page.Last.Error);
            Assert.Contains(form + "Q -> Quarter4", page.Last.Text);
            Assert.Contains(label, page.Last.Text);
        }

        [Fact]
        public void AReturnWithoutADeductorSendsTheUserToTheDeductorScreen()
        {
            Site.Proxy.SetLicence(2019, Features);
            // Only quarter 2's deductor is removed, so Quarter2 redirects to the deductor screen
            // while Quarter1 still opens.
            Site.Sql("DELETE FROM deductor WHERE branchid = 1 AND quarter = 2");
            Response response = Open("Form26", "Quarter2").Last;
            Assert.Equal(302, response.Status);
            Assert.EndsWith("/Deductor/Deductor.aspx", response.Header("Location"));
            Assert.Equal(200, Open("Form26", "Quarter1").Last.Status);
        }

        [Fact]
        public void ALockedQuarterAFiledReturnOrNoRightToSaveLeaveTheDataViewOnly()
        {
            Site.Proxy.SetLicence(2019, Features);
            Assert.DoesNotMatch("<input[^>]*btnSave\"[^>]*disabled", Open("Form26", "Quarter1").Last.Text);
            // The clerk gets a disabled Save. The admin signs in again before the lock cases.
            Site.Proxy.SignInAs("clerk", "ZO001", "2019");
            Assert.Matches("<input[^>]*btnSave\"[^>]*disabled", Open("Form26", "Quarter1").Last.Text);
            Site.Proxy.SignInAs("admin", "ZO001", "2019");

            // A quarter lock for Quarter1 disables Save and shows the bulk challan message. A
            // filed return for Quarter3 makes the data view-only and disables New as well.
            Site.Sql("INSERT INTO quarterlock VALUES (1, 2, 1)");
            string html = Open("Form26", "Quarter1").Last.Text;
            Assert.Contains("Quarter has locked in Bulk challan", html);
            Assert.Matches("<input[^>]*btnSave\"[^>]*disabled", html);

            Site.Sql("INSERT INTO ereturn VALUES (1, 2, 3)");
            html = Open("Form26", "Quarter3").Last.Text;
            Assert.Contains("Data can only be viewed.", html);
            Assert.Matches("<input[^>]*btnNew\"[^>]*disabled", html);
            Assert.Matches("<input[^>]*btnSave\"[^>]*disabled", html);
        }
    }
}
