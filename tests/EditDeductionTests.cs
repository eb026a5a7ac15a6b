/*
 * Drives the deduction page through Browser to edit, view, delete and print listed rows, then
 * checks database and audit rows through Site.Sql. Each test starts from a reset database with the
 * admin signed in at ZO001 for 2019. List sets the licence, opens Form26 quarter 1 and lists its
 * rows with btnClear. Command finds a row's command link in the last response and posts it back,
 * so it must run after a listing; PartPaymentTests uses it too. Enabled reads whether an input in
 * returned HTML carries disabled.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Deduction.Tests
{
    /// <summary>Editing, viewing, deleting and printing a listed deduction.</summary>
    public class EditDeductionTests
    {
        /// <summary>Edit and Delete are offered; with branch input at the reporting branch, View and Print instead.</summary>
        private static readonly string[] Features = OpenPageTests.Features;
        /// <summary>
        /// Concat and ToArray build a new array, so adding Form16BranchInput leaves
        /// OpenPageTests.Features itself unchanged for the other test classes.
        /// </summary>
        private static readonly string[] BranchInput = Features.Concat(new[] { "Form16BranchInput" }).ToArray();

        /// <summary>
        /// xUnit makes a new instance for each test, so every test starts from a reset database and
        /// an admin session. Tests that switch to the clerk rely on this to get the admin back.
        /// </summary>
        public EditDeductionTests()
        {
            Site.ResetDatabase();
            Site.Proxy.SignInAs("admin", "ZO001", "2019");
        }

        /// <summary>
        /// The licence is set before the page is opened, since it must already be in force when the
        /// page loads. btnClear is the Show All post that fills the list Command searches.
        /// </summary>
        private static Browser List(string[] features)
        {
            Site.Proxy.SetLicence(2019, features);
            Browser page = OpenPageTests.Open("Form26", "Quarter1");
            page.Submit("btnClear");
            return page;
        }

        /// <summary>Clicks the command link (Edit, View, Delete, Print) of the listed row that shows the text.</summary>
        public static string Command(Browser page, string row, string command)
        {
            // Matches the smallest tr holding the row text: the tempered part (?:(?!</tr>).)*
            // cannot cross a closing tag, and Singleline lets . span newlines. The text goes in
            // unescaped, so it is read as a pattern, and only the first matching row is used.
            Match tr = Regex.Match(page.Last.Text, "<tr>(?:(?!</tr>).)*" + row + "(?:(?!</tr>).)*</tr>", RegexOptions.Singleline);
            // Takes the postback target from the encoded __doPostBack call whose name ends in $lnk
            // plus the command. With no such row or link the group is empty, and the next assert
            // fails with the command and row in its message.
            string target = Regex.Match(tr.Value, "__doPostBack\\(&#39;([^&]*\\$lnk" + command + ")&#39;").Groups[1].Value;
            Assert.True(target != "", command + " is not offered for " + row);
            // The HTML is returned only after Last is checked for an Error, so a server fault
            // fails here rather than in a later assert on the text.
            string html = page.Click(target).Text;
            Assert.True(page.Last.Error == null, page.Last.Error);
            return html;
        }

        private static bool Enabled(string html, string id)
        {
            // ASP.NET prefixes the ids of nested controls, so the input is found by an id ending
            // in _ plus the given id, and it counts as enabled unless its tag contains disabled.
            // If no input matches, the match is empty and the answer is true.
            return !Regex.IsMatch(Regex.Match(html, "<input[^>]*id=\"[^\"]*_" + id + "\"[^>]*>").Value, "disabled");
        }

        [Fact]
        public void EditSaveDeleteAndPrintAListedDeduction()
        {
            Browser page = List(Features);
            // Edit fills the form from deduction 1: the name shows serial and PAN after the payee,
            // the amount has two decimals, and the challan number and payment date appear as input
            // values.
            string html = Command(page, "Ravi Kumar", "Edit");
            Assert.Equal("Ravi Kumar (2)-BCDPK2345G", page.Get("txtName"));
            Assert.Equal("20000.00", page.Get("txtAmountOfPayment"));
            Assert.Contains("value=\"00501\"", html);
            Assert.Contains("value=\"07/06/2019\"", html);
            // The saved amount shows in the list only after btnClear lists the rows again.
            page.Set("txtAmountOfPayment", "25000");
            Assert.Contains("Record Saved successfully.", page.Submit("btnSave").Text);
            Assert.Contains("<td>25000</td>", page.Submit("btnClear").Text);

            // Deleting deduction 2 answers with its own message, drops the row from the list and
            // writes one DEDDEL audit row with its fields, form id and quarter.
            Assert.Contains("Data deleted successfully.", Command(page, "Meena Traders", "Delete"));
            Assert.DoesNotContain("Meena Traders", page.Submit("btnClear").Text);
            Assert.Equal("Deduction Record Deleted. 2-PANNOTAVBL-50000-20/05/2019-10000-20/05/2019.Form Id:2,Quarter:1",
                Site.Sql("SELECT text FROM dataaudit WHERE code = 'DEDDEL'"));

            // Listed again with branch input so that Print is offered. Print writes the report XML
            // under the year's UserFiles folder and opens the viewer; the XML carries the 25000
            // saved above.
            page = List(BranchInput);
            Assert.Contains("window.open('../ReportViewer/ReportViewer.aspx?rpt=", Command(page, "Ravi Kumar", "Print"));
            string report = Path.Combine(Site.Root, "web", "UserFiles", "2019-20", "1", "DeductionReport", "1.xml");
            string xml = File.ReadAllText(report);
            Assert.Contains("<DeducteeName>Ravi Kumar</DeducteeName>", xml);
            Assert.Contains("<PaymentMade>25000</PaymentMade>", xml);
            // A fresh load of the page must remove the printed file, which the last assert checks.
            OpenPageTests.Open("Form26", "Quarter1");
            Assert.False(File.Exists(report), "the first load clears the printed reports");
        }

        [Fact]
        public void SavingARowWithoutItsChallanUnlinksItAndAuditsTheChanges()
        {
            Browser page = List(Features);
            Command(page, "Ravi Kumar", "Edit");
            // The quarter drop-down is found by its name suffix because its prefix comes from the
            // control hierarchy. Setting it to -1 and posting back with it as the target drops the
            // challan before Save.
            string quarterField = page.Fields.Keys.First(name => name.EndsWith("$ddlQuarter"));
            page.Fields[quarterField] = "-1";
            page.Click(quarterField);
            Assert.Contains("Record Saved successfully.", page.Submit("btnSave").Text);
            // Deduction 1 loses its challan link, and the audit holds exactly two codes, sorted by
            // string_agg: the link deletion and the detail update.
            Assert.Equal(0L, Site.Sql("SELECT count(*) FROM challandeductionlink WHERE deductionid = 1"));
            Assert.Equal("DEDCHADEL,DEDDETAILUPD", Site.Sql("SELECT string_agg(code, ',' ORDER BY code) FROM dataaudit"));
        }

        [Fact]
        public void ViewAndAFiledReturnLeaveTheRowReadOnly()
        {
            Browser page = List(BranchInput);
            // View disables Save but still fills the form with the stored amount.
            Assert.False(Enabled(Command(page, "Ravi Kumar", "View"), "btnSave"));
            Assert.Equal("20000.00", page.Get("txtAmountOfPayment"));

            // Once the return is filed only a row without challan and tax may still be saved.
            Site.Sql("INSERT INTO ereturn VALUES (1, 2, 1); UPDATE deduction SET originaltaxdeducted = 0, taxdeducted = 0 WHERE deductionid = 2");
            // After these rows, deduction 1 still has its challan and tax, so Save stays disabled
            // for it, while deduction 2 now has neither and can still be saved.
            page = List(Features);
            Assert.False(Enabled(Command(page, "Ravi Kumar", "Edit"), "btnSave"));
            Assert.True(Enabled(Command(page, "Meena Traders", "Edit"), "btnSave"));
        }

        [Fact]
        public void AnAutoGeneratedRowLeavesItsPayeeOpenToABranchAdminOnly()
        {
            Site.Sql("UPDATE deduction SET isautogenerated = true WHERE deductionid = 1");
            string[] locking = Features.Concat(new[] { "SENIOR_CITIZEN" }).ToArray();
            string html = Command(List(locking), "Ravi Kumar", "Edit");
            Assert.True(Enabled(html, "txtName"));
            Assert.False(Enabled(html, "txtAmountOfPayment"));

            // For the clerk the same row locks the payee as well.
            Site.Proxy.SignInAs("clerk", "ZO001", "2019");
            Assert.False(Enabled(Command(List(locking), "Ravi Kumar", "Edit"), "txtName"));
        }

        [Fact]
        public void DeleteIsRefusedWhileLockedInUseOrMigrated()
        {
            // The page is opened and listed once and then reused for every case. Each case resets
            // the database first, so only that case's SQL is in force.
            Site.Proxy.SetLicence(2019, Features.Concat(new[] { "DeductionTransfer" }).ToArray());
            Browser page = OpenPageTests.Open("Form26", "Quarter1");
            page.Submit("btnClear");
            var refusals = new[]
            {
                new[] { "UPDATE defaultsettings SET lockq1 = true", "Quarter is locked. Cannot delete Deduction." },
                new[] { "INSERT INTO quarterlock VALUES (1, 2, 1)", "Cannot delete Respective quarter has Locked" },
                new[] { "UPDATE deduction SET isflatfilegenerated = true WHERE deductionid = 1", "Deduction is in use. Cannot delete deduction." },
                new[] { "UPDATE companybranch SET ismigrated = true WHERE branchid = 1", "Branch related to the deduction has migrated" },
                new[] { "UPDATE defaultsettings SET lockedmonths = 'Apr,May'", "Month is locked.\\nCannot delete deduction." }
            };
            // Each pair holds the SQL that sets up one refusal and the message the delete must
            // answer with. After every refusal, deduction 1 must still exist.
            foreach (string[] refusal in refusals)
            {
                Site.ResetDatabase();
                Site.Sql(refusal[0]);
                page.Set("hdnIsDRAROVIO", "1");
                Assert.Contains(refusal[1], Command(page, "Ravi Kumar", "Delete"));
                Assert.Equal(1L, Site.Sql("SELECT count(*) FROM deduction WHERE deductionid = 1"));
            }
            // Every pass resets the database, so this check covers the data of the last case only.
            Assert.Equal(0L, Site.Sql("SELECT count(*) FROM dataaudit"));
        }

        [Fact]
        public void ADeductionOnAnAutoGeneratedChallanIsDeletedOnlyAfterConfirmation()
        {
            Site.Sql("UPDATE challan SET isautogenerated = true WHERE challanid = 1");
            Browser page = List(Features);
            Assert.Contains("Since the Deduction is linked with Auto-generated Challan.\\n Cannot Delete", Command(page, "Ravi Kumar", "Delete"));

            page = List(Features.Concat(new[] { "DEDUCTION_AMENDMENT" }).ToArray());
            // With DEDUCTION_AMENDMENT the page asks for confirmation through the client's
            // ConfirmDelete and deletes nothing yet. The click that follows, with an empty target
            // and "Delete", performs the delete.
            Assert.Contains("ConfirmDelete();", Command(page, "Ravi Kumar", "Delete"));
            Assert.Equal(1L, Site.Sql("SELECT count(*) FROM deduction WHERE deductionid = 1"));
            Assert.Contains("Data deleted successfully.", page.Click("", "Delete").Text);
            Assert.Equal(0L, Site.Sql("SELECT count(*) FROM deduction WHERE deductionid = 1"));
        }
    }
}
