/*
 * Exercises the deduction list's search panel and paging on 26Q quarter 2 through one Browser per
 * test, opened in the constructor after a reset and an admin sign-in. Press posts a button and
 * reads the listed ids back from the "Deduction ID n" texts. Search sets field pairs, searches,
 * then blanks them, so the next search starts empty. Status reads the grid's "Showing a-b of n"
 * label. Some tests open a second Browser to show that another session's search or Show All leaves
 * this page's list unchanged.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Deduction.Tests
{
    /// <summary>Searching the deduction list and paging through it, on 26Q quarter 2 of the demo data.</summary>
    public class SearchTests
    {
        /// <summary>
        /// Each post updates page.Last, which Ids and Status read, so they reflect only the latest
        /// response.
        /// </summary>
        private readonly Browser page;

        public SearchTests()
        {
            Site.ResetDatabase();
            Site.Proxy.SignInAs("admin", "ZO001", "2019");
            Site.Proxy.SetLicence(2019, OpenPageTests.Features);
            page = OpenPageTests.Open("Form26", "Quarter2");
        }

        /// <summary>Posts with the button, checks the page ran, answers the listed deduction IDs.</summary>
        private int[] Press(string button)
        {
            page.Submit(button);
            Assert.True(page.Last.Error == null, page.Last.Error);
            return Ids();
        }

        private int[] Ids()
        {
            // Ids come back in page order. The list is newest first, so quarter 2's ids 601 to 612
            // appear as 612 downward.
            return Regex.Matches(page.Last.Text, "Deduction ID (\\d+)").Cast<Match>().Select(m => int.Parse(m.Groups[1].Value)).ToArray();
        }

        private string Status()
        {
            return Regex.Match(page.Last.Text, "lblGridStatus\">([^<]*)<").Groups[1].Value;
        }

        /// <summary>Searches with the given fields set (id, value, ...), then empties them again.</summary>
        private int[] Search(params string[] fields)
        {
            // fields alternates id and value, so i steps by 2. The fields must come in pairs; an
            // odd count would index past the end at fields[i + 1].
            for (int i = 0; i < fields.Length; i += 2)
            {
                page.Set(fields[i], fields[i + 1]);
            }
            int[] ids = Press("btnSearch");
            for (int i = 0; i < fields.Length; i += 2)
            {
                // Drop-downs, named with a ddl prefix, go back to -1 and text boxes to empty.
                page.Set(fields[i], fields[i].StartsWith("ddl") ? "-1" : "");
            }
            return ids;
        }

        [Fact]
        public void SearchByNameAndAmountThenPageThroughTheList()
        {
            // The name ravi with amounts from 5000 to 12000 finds two rows.
            Assert.Equal(new[] { 612, 608 }, Search("txtSearchName", "ravi", "txtSearchAmountFrom", "5000", "txtSearchAmountTo", "12000"));
            Assert.Equal("Showing 1-2 of 2 [Page 1 of 1]", Status());

            // Show All lists 12 rows, 10 per page: 612 down to 603 on page 1, then 602 and 601 on
            // page 2. Next, Previous, Last and First move between the two pages, and the status
            // follows each move.
            Assert.Equal(Enumerable.Range(603, 10).Reverse(), Press("btnClear"));
            Assert.Equal("Showing 1-10 of 12 [Page 1 of 2]", Status());
            Assert.Equal(new[] { 602, 601 }, Press("btnNext"));
            Assert.Equal("Showing 11-12 of 12 [Page 2 of 2]", Status());
            Assert.Equal(10, Press("btnPrevious").Length);
            Assert.Equal("Showing 1-10 of 12 [Page 1 of 2]", Status());
            Assert.Equal(new[] { 602, 601 }, Press("btnLast"));
            Assert.Equal("Showing 11-12 of 12 [Page 2 of 2]", Status());
            Assert.Equal(612, Press("btnFirst")[0]);
            Assert.Equal("Showing 1-10 of 12 [Page 1 of 2]", Status());
        }

        [Fact]
        public void EachFilterNarrowsTheListAndAnEmptySearchListsAll()
        {
            // An empty search lists everything, like Show All. Each filter below is tried alone,
            // because Search clears its fields afterwards.
            Assert.Equal(10, Search().Length);
            Assert.Equal("Showing 1-10 of 12 [Page 1 of 2]", Status());
            Assert.Equal(new[] { 611, 609, 607, 605, 603, 601 }, Search("ddlSearchPAN", "0"));
            Assert.Equal(new[] { 611, 607, 603 }, Search("ddlSearchPAN", "1"));
            Assert.Equal(new[] { 611, 607, 603 }, Search("ddlSearchPAN", "1", "txtPANRefNo", "PR0601"));
            // A PAN reference that matches nothing leaves an empty grid, and the status shows 0-0
            // of 0 on page 0 of 0.
            Assert.Empty(Search("ddlSearchPAN", "1", "txtPANRefNo", "PR9999"));
            Assert.Equal("Showing 0-0 of 0 [Page 0 of 0]", Status());
            // A name holding an apostrophe is searched as text and finds its three rows.
            Assert.Equal(new[] { 611, 607, 603 }, Search("txtSearchName", "D'Souza"));
            Assert.Equal(new[] { 607 }, Search("txtSearchDedSerialNo", "7"));
            Assert.Equal(new[] { 606, 605, 604 }, Search("txtSearchPaidDateFrom", "05/07/2019", "txtSearchPaidDateTo", "07/07/2019"));
            Assert.Equal(new[] { 611, 610 }, Search("txtSrchTaxDeductedFrom", "1000", "txtSrchTaxDeductedTo", "1100"));
            // With only a from date the range is open-ended, so the two latest rows are found.
            Assert.Equal(new[] { 612, 611 }, Search("txtSrchTaxDateFrom", "12/07/2019"));
            Assert.Equal(new[] { 609 }, Search("txtSearchReferenceNo", "R-2009"));
        }

        [Fact]
        public void TheSectionPickerFiltersBySectionName()
        {
            // btnOpenSearch shows the panel with the section boxes. chkSections$1 is the post name
            // of the second box.
            Press("btnOpenSearch");
            // What the client's SetSection writes when the second box (194C - Contractor) is ticked.
            page.Set("chkSections$1", "4");
            // After the search the page calls SetSection again and keeps the box ticked. Show All
            // unticks it.
            Assert.Equal(new[] { 610, 607, 604, 601 }, Search("txtSection", "194C,"));
            Assert.Contains("SetSection();", page.Last.Text);
            Assert.Matches("chkSections_1\"[^>]*checked", page.Last.Text);

            Assert.Equal(10, Press("btnClear").Length);
            Assert.DoesNotMatch("chkSections_1\"[^>]*checked", page.Last.Text);
        }

        [Fact]
        public void ShowAllAndCloseClearTheFilters()
        {
            Assert.Equal(3, Search("txtSearchName", "kiran").Length);
            page.Set("txtSearchName", "kiran");
            // Show All empties the name and sets hdnIsSearchActive to 0.
            Assert.Equal(10, Press("btnClear").Length);
            Assert.Equal("", page.Get("txtSearchName"));
            Assert.Equal("0", page.Get("hdnIsSearchActive"));

            page.Set("txtSearchName", "kiran");
            Assert.Equal(3, Press("btnSearch").Length);
            // Close hides the panel and clears the name, so First lists all 12 rows again.
            Press("btnClose");
            Assert.Equal("", page.Get("txtSearchName"));
            Assert.Matches("id=\"[^\"]*pnlSearch\"[^>]*display:none", page.Last.Text);
            Assert.Equal(10, Press("btnFirst").Length);
            Assert.Equal("Showing 1-10 of 12 [Page 1 of 2]", Status());
        }

        [Fact]
        public void BranchSearchTakesTheLowerBranches()
        {
            // The branch buttons are shown under the A/B concept (granted once the page is open: opening it so would
            // ask for a lump-sum deductor, which the demo data do not have).
            Browser other = OpenPageTests.Open("Form26", "Quarter2");
            Site.Proxy.SetLicence(2019, OpenPageTests.Features.Concat(new[] { "ABConcept" }).ToArray());
            Assert.Equal(new[] { 607 }, Search("txtSearchAmountFrom", "7000", "txtSearchAmountTo", "7000"));
            page.Set("txtSearchAmountFrom", "7000");
            page.Set("txtSearchAmountTo", "7000");
            // The branch search also finds 613, a row from a lower branch. Both sides are sorted,
            // so the order is ignored. Show All Branch then counts 13 rows.
            Assert.Equal(new[] { 613, 607 }.OrderBy(i => i), Press("btnSearchBranch").OrderBy(i => i));
            Press("btnShowAllBranch");
            Assert.Equal("Showing 1-10 of 13 [Page 1 of 2]", Status());

            // Another user's Show All between two pages leaves this list as it was.
            other.Submit("btnClear");
            Press("btnNext");
            Assert.Equal("Showing 11-13 of 13 [Page 2 of 2]", Status());
        }

        [Fact]
        public void AnotherUsersSearchLeavesThisListsPagesAsTheyWere()
        {
            Press("btnClear");
            Browser other = OpenPageTests.Open("Form26", "Quarter2");
            other.Set("txtSearchName", "ravi");
            other.Set("txtSearchAmountFrom", "5000");
            other.Set("txtSearchAmountTo", "12000");
            other.Submit("btnSearch");
            // The other session's search leaves this page's Show All list unchanged, and page 2
            // still holds 602 and 601.
            Assert.Equal(new[] { 602, 601 }, Press("btnNext"));
            Assert.Equal("Showing 11-12 of 12 [Page 2 of 2]", Status());
        }

        [Fact]
        public void GoToPageIsClampedToTheList()
        {
            Press("btnClear");
            // Page 9 of 2 is clamped to the last page, and the box then shows 2. Both abc and 0
            // leave it at 2.
            page.Set("txtGoToPage", "9");
            page.Click(page.Name("txtGoToPage"));
            Assert.Equal(new[] { 602, 601 }, Ids());
            Assert.Equal("2", page.Get("txtGoToPage"));
            foreach (string wrong in new[] { "abc", "0" })
            {
                page.Set("txtGoToPage", wrong);
                page.Click(page.Name("txtGoToPage"));
                Assert.Equal("2", page.Get("txtGoToPage"));
            }

            // ddlGoTo sets the page size. With 20 per page, all 12 rows fit on one page.
            page.Set("ddlGoTo", "20");
            page.Click(page.Name("ddlGoTo"));
            Assert.Equal(12, Ids().Length);
            Assert.Equal("Showing 1-12 of 12 [Page 1 of 1]", Status());
        }
    }
}
