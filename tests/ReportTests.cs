/*
 * Checks the reporting branch's reports: the daily payment sheet, the zipped CBS transaction files
 * with their no-check-digit summary, and the deduction report preview. The constructor resets the
 * data, deletes CBSTRANS.xml and the FlatFile folder, and inserts three payments dated 15/06/2019.
 * Generate posts btnDailyReportPreview with a report type: 1 answers the Excel sheet and 2 writes
 * the CBS zip. ZipEntries reads back the zip written for that date.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ICSharpCode.SharpZipLib.Zip;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;

namespace Deduction.Tests
{
    /// <summary>The reports of a reporting branch: deduction report preview, daily payment report, CBS posting file.</summary>
    public class ReportTests
    {
        private static readonly string FlatFiles = Path.Combine(Site.Root, "web", "UserFiles", "2019-20", "1", "FlatFile");

        public ReportTests()
        {
            Site.ResetDatabase();
            Site.Proxy.SignInAs("admin", "ZO001", "2019");
            Site.Proxy.SetLicence(2019, OpenPageTests.Features);
            // File.Delete does nothing when the file is absent, so only the folder needs an
            // existence check. Clearing both keeps files from another test from being read back
            // here.
            File.Delete(Path.Combine(Site.Root, "web", "UserFiles", "2019-20", "CBSTRANS.xml"));
            if (Directory.Exists(FlatFiles))
            {
                Directory.Delete(FlatFiles, true);
            }
            // Payments of 15/06/2019 at ZO001 (GL code 12345): its own, one that BR002 (12346) made, and one without a BGL code.
            Site.Sql(@"INSERT INTO deduction (partpaymentid, branchid, formtype, quarter, serialno, deducteeid, sectionid, bglcodeid, paymentdate, incometaxrate,
                           paymentmade, originalpaymentmade, incometax, originalincometax, taxdeducted, originaltaxdeducted, deducteddate, excludest, servicetax, rtbranchid) VALUES
                (11, 1, 2, 1, 11, 2, 3, 1, '2019-06-15', 10, 10000, 10000, 1000, 1000, 1000, 1000, '2019-06-15', 10000, 1800, 1),
                (12, 1, 2, 1, 12, 5, 4, 2, '2019-06-15', 2, 5000, 5000, 100, 100, 100, 100, '2019-06-15', 5000, 0, 2),
                (13, 1, 2, 1, 13, 3, 4, 0, '2019-06-15', 2, 3000, 3000, 60, 60, 60, 60, '2019-06-15', 3000, 0, 1)");
        }

        private static Browser Generate(int reportType, string date)
        {
            Browser page = OpenPageTests.Open("Form26", "Quarter1");
            page.Set("hdnReportType", reportType.ToString());
            page.Set("txtDate", date);
            // Each report is posted with 16/06/2019 as the transaction date, the day after the
            // payments.
            page.Set("txtTransDate", "16/06/2019");
            page.Submit("btnDailyReportPreview");
            Assert.True(page.Last.Error == null, page.Last.Error);
            return page;
        }

        private static Dictionary<string, string> ZipEntries()
        {
            using (var zip = new ZipFile(Path.Combine(FlatFiles, "Zonal Office_ZO001_15062019.zip")))
            {
                // Reads every entry into a name-to-text dictionary while the zip is still open.
                // ToDictionary runs at once, so the using closes the zip only after all entries
                // are read.
                return zip.Cast<ZipEntry>().ToDictionary(e => e.Name, e => new StreamReader(zip.GetInputStream(e)).ReadToEnd());
            }
        }

        [Fact]
        public void DailyReportAndCbsFileOfADate()
        {
            // The CBS button is rendered for the admin at ZO001.
            Assert.Matches("name=\"[^\"]*\\$btnCBSFile\"", OpenPageTests.Open("Form26", "Quarter1").Last.Text);

            Response excel = Generate(1, "15/06/2019").Last;
            Assert.Equal("application/ms-excel", excel.Header("Content-Type"));
            // The Excel body is read with NPOI. Row 1 holds the date, rows 3 and 4 have the same
            // width, rows 4 to 6 hold the three payees, and row 7 does not exist, so only these
            // three are listed.
            ISheet sheet = new HSSFWorkbook(new MemoryStream(excel.Body)).GetSheet("Daily Report");
            Assert.Equal("Date :15/06/2019", sheet.GetRow(1).GetCell(0).StringCellValue);
            Assert.Equal(sheet.GetRow(3).LastCellNum, sheet.GetRow(4).LastCellNum);
            Assert.Equal(new[] { "Ravi Kumar", "Suresh Patel", "Meena Traders" }, Enumerable.Range(4, 3).Select(r => sheet.GetRow(r).GetCell(3).StringCellValue));
            Assert.Equal(10000, sheet.GetRow(4).GetCell(7).NumericCellValue);
            Assert.Null(sheet.GetRow(7));

            string html = Generate(2, "15/06/2019").Last.Text;
            Assert.Contains("CBS Transaction file generated successfully.", html);
            Assert.Matches("hlinkDownloadFile\" href=\"[^\"]*Download.aspx\\?URL=", html);
            Dictionary<string, string> files = ZipEntries();
            // The zip holds two text files, and the one with _ZORO_ in its name carries ZO001's
            // own payment. The other carries a credit of 4900.00, which is BR002's 5000 payment
            // less its 100 tax.
            Assert.Equal(new[] { "Zonal Office_ZO001_15062019_1.txt", "Zonal Office_ZO001_15062019_ZORO_1.txt" }, files.Keys.OrderBy(k => k));
            // ZO001's own payment: BGL account debited 10000.00 (excl. service tax), service tax 1800.00; TDS 1000.00 and net 10800.00 credited.
            string[] lines = files["Zonal Office_ZO001_15062019_ZORO_1.txt"].Split('\n');
            // The 16-digit amount fields carry two implied decimals, so 0000000001000000 is
            // 10000.00. The net 10800.00 is 10000 plus 1800 service tax less 1000 TDS.
            Assert.StartsWith("5400000040101123459" + "0000000001000000" + "Interest paid o-Ravi Kumar", lines[0]);
            Assert.StartsWith("5400000099632123453" + "0000000000180000", lines[1]);
            Assert.StartsWith("0400000098949123453" + "0000000000100000", lines[2]);
            Assert.StartsWith("0400000098742123452" + "0000000001080000", lines[3]);
            // The reference ends in a running number, 0001 here. The next test sees it continue to
            // 0002, 0003 and 0004 across files and regenerations.
            Assert.Contains("23451906162345880001", lines[3]);
            // The expected header total is the sum of figures the code picks from each of the four
            // lines. The header carries it left-padded to 18 digits after 29 zeros.
            long total = (9 + 40101123459 + 1000000) + (9 + 99632123453 + 180000) + (4 + 98949123453 + 100000) + (4 + 98742123452 + 1080000);
            Assert.StartsWith("H" + new string('0', 29) + total.ToString().PadLeft(18, '0') + "000000004", lines[4]);
            Assert.Contains("0400000086903123460" + "0000000000490000", files["Zonal Office_ZO001_15062019_1.txt"]);

            // The NoCheckDigit summary lists the payment without a BGL code (serial 13) and not
            // ZO001's own. Afterwards only serials 11 and 12 are flagged isflatfilegenerated.
            string summary = File.ReadAllText(Path.Combine(FlatFiles, "Zonal Office_ZO001_15062019_NoCheckDigit.txt"));
            Assert.Matches("\n13 +\\^Meena Traders +\\^-194C +\\^3000.00", summary);
            Assert.DoesNotContain("Ravi Kumar", summary);
            Assert.Equal("11,12", Site.Sql("SELECT string_agg(serialno::text, ',' ORDER BY serialno) FROM deduction WHERE isflatfilegenerated"));
        }

        [Fact]
        public void RegeneratingTheCbsFileIsConfirmedAndContinuesTheRunningNumber()
        {
            Browser page = Generate(2, "15/06/2019");
            // The first generation gives 0002 to the non-ZORO file. A second press of the preview
            // asks for confirmation through GenerateCBSFile and writes nothing; the CBSFileGen
            // postback then regenerates with 0003 and 0004.
            Assert.Contains("23451906162346880002", ZipEntries()["Zonal Office_ZO001_15062019_1.txt"]);

            page.Submit("btnDailyReportPreview");
            Assert.Contains("GenerateCBSFile();", page.Last.Text);
            Assert.DoesNotContain("generated successfully", page.Last.Text);

            page.Click("", "CBSFileGen");
            Assert.Contains("CBS Transaction file generated successfully.", page.Last.Text);
            Dictionary<string, string> files = ZipEntries();
            Assert.Contains("23451906162345880003", files["Zonal Office_ZO001_15062019_ZORO_1.txt"]);
            Assert.Contains("23451906162346880004", files["Zonal Office_ZO001_15062019_1.txt"]);
        }

        [Fact]
        public void ReportPreviewOpensTheViewerWithTheFormAndDates()
        {
            Browser page = OpenPageTests.Open("Form26", "Quarter1");
            page.Submit("btnReport");
            page.Set("txtFromDate", "01/04/2019");
            page.Set("txtToDate", "30/06/2019");
            string html = page.Submit("btnPreview").Text;
            // The viewer link carries four encrypted query values. Decrypted with the base page's
            // Decrypt_Query_String_Master, they must give the report name, form id 2 and the two
            // dates.
            Match open = Regex.Match(html, "window.open\\('../ReportViewer/ReportViewer.aspx\\?rpt=([^&]*)&formID=([^&]*)&fromDate=([^&]*)&toDate=([^']*)','Reports'\\)");
            Assert.True(open.Success, html);
            var basePage = new Jalsano.TDS.Web.BasePage();
            Assert.Equal(new[] { "DeductionDetails", "2", "01/04/2019", "30/06/2019" }, open.Groups.Cast<Group>().Skip(1).Select(g => basePage.Decrypt_Query_String_Master(g.Value)));

            // btnBackTo leaves the date fields and returns to the entry form with its Save button.
            Assert.DoesNotContain("txtFromDate", page.Submit("btnBackTo").Text);
            Assert.Contains("$btnSave\"", page.Last.Text);
        }

        [Fact]
        public void NoReportsWithoutPaymentsOrAtABranchThatIsNotAReportingOne()
        {
            // There are no payments on 14/06/2019, so no zip is written. The && also passes when
            // the folder itself is absent.
            Assert.Contains("No Record(s) found to generate transaction file.", Generate(2, "14/06/2019").Last.Text);
            Assert.False(Directory.Exists(FlatFiles) && Directory.GetFiles(FlatFiles, "*.zip").Any());

            // At BR002 the entry form is shown but neither report button is.
            Site.Proxy.SignInAs("admin", "BR002", "2019");
            string html = OpenPageTests.Open("Form26", "Quarter1").Last.Text;
            Assert.Contains("$btnSave\"", html);
            Assert.DoesNotContain("$btnDailyReport\"", html);
            Assert.DoesNotContain("$btnReport\"", html);
        }
    }
}
