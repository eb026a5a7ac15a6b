/*
 * Builds the filtered, paged search of original deductions for a form and quarter, and the count
 * of that same search. Both queries join SearchFrom with SearchWhere and take their values from
 * SearchParameters, so a filter changed in one place changes the list and the count alike.
 * GetDeductionDetails adds the challan columns, the sort and the page window; GetDeductionsCount
 * wraps the same text in count(*).
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Jalsano.Framework;
using Jalsano.TDS.BusinessObjects;

namespace Jalsano.TDS.BusinessLayer.Facade
{
    public partial class DeductionFacade
    {
        /// <summary>
        /// These are inner joins, so a deduction whose deductee or tax section row is missing drops
        /// out of both the list and the count. SearchWhere and the select list rely on the aliases
        /// d, e and t.
        /// </summary>
        private const string SearchFrom = @"
                FROM deduction d
                JOIN deductee e ON e.deducteeid = d.deducteeid
                JOIN taxsection t ON t.sectionid = d.sectionid";

        /// <summary>
        /// The search of the deduction list. Neutral values switch a filter off: -1 (serial no., PAN status, reason,
        /// entry type), 0 (amounts), "" (texts), the default date (dates). PAN status is the view's ddlSearchPAN:
        /// 0 = no valid PAN, 1 = deductees with a PAN reference number. Sections are the section (or tax) names that
        /// the picker writes into txtSection, comma separated. Under the A/B concept a branch's entries are kept at
        /// its reporting branch with the branch as their RT branch, so they belong to its list too. The branches below
        /// the branch come in with showLowerBranches, except on a ZO click (btnSearch, btnClear: the branch's own list).
        /// </summary>
        private const string SearchWhere = @"
                WHERE d.isoriginalentry = 1 AND d.formtype = @form AND d.quarter = @quarter
                  AND (d.branchid = @branch OR (@ab AND d.rtbranchid = @branch)
                       OR (@lower AND d.branchid IN (SELECT branchid FROM companybranch WHERE parentbranchid = @branch)))
                  AND (@serialno < 0 OR d.serialno = @serialno)
                  AND (@name = '' OR strpos(lower(e.name), lower(@name)) > 0)
                  AND (@pan < 0 OR (@pan = 0 AND e.pan IN ('PANAPPLIED', 'PANNOTAVBL', 'PANINVALID')) OR (@pan = 1 AND e.panreference <> ''))
                  AND (@sections = '' OR EXISTS (SELECT 1 FROM unnest(string_to_array(@sections, ',')) s
                                                 WHERE upper(trim(s)) IN (upper(t.sectionname), upper(t.taxname))))
                  AND (@amountfrom = 0 OR d.originalpaymentmade >= @amountfrom) AND (@amountto = 0 OR d.originalpaymentmade <= @amountto)
                  AND (@paidfrom::date IS NULL OR d.paymentdate >= @paidfrom) AND (@paidto::date IS NULL OR d.paymentdate <= @paidto)
                  AND (@taxfrom = 0 OR d.taxdeducted >= @taxfrom) AND (@taxto = 0 OR d.taxdeducted <= @taxto)
                  AND (@taxdatefrom::date IS NULL OR d.deducteddate >= @taxdatefrom) AND (@taxdateto::date IS NULL OR d.deducteddate <= @taxdateto)
                  AND (@reason < 0 OR d.nondeductionreason = @reason)
                  AND (@refno = '' OR d.additionalfield1 = @refno OR d.referenceno = @refno OR e.custreferenceno = @refno)
                  AND (@entrytype < 0 OR d.entrytype = @entrytype)
                  AND (@rtbranch = '' OR d.rtbranchid IN (SELECT branchid FROM companybranch WHERE upper(branchcode) = upper(@rtbranch)))
                  AND (@accno = '' OR e.accountno = @accno)
                  AND (@uniqueref = '' OR d.uniquereferenceno = @uniqueref)
                  AND (@panref = '' OR e.panreference = @panref)";

        /// <summary>The parameters of SearchWhere. The name comes with its quotes doubled (EscapeSingleQuotes).</summary>
        private static object[] SearchParameters(int branchID, int formType, int quarter, bool showLowerBranches, int serialNo, string name, int panStatus, string sections, double amountFrom, double amountTo, DateTime paidFrom, DateTime paidTo, double taxFrom, double taxTo, DateTime taxDateFrom, DateTime taxDateTo, int nonDeductionReason, string referenceNo, int entryType, bool abConcept, int hoBranchID, bool isZoClick, string rtBranchCode, string accountNo, string uniqueReferenceNo, string panReferenceNo)
        {
            // The values are flat name/value pairs using SearchWhere's parameter names. A
            // hoBranchID above 0 replaces branchID as the branch searched. The lower-branch filter
            // is on only when showLowerBranches is set and isZoClick is not. The doubled quotes
            // are undone because the name goes in as a parameter, not as SQL text: D''Souza
            // becomes D'Souza. Default dates become NULL through Date, and the ::date IS NULL
            // tests read NULL as no filter. The text filters are trimmed, except the name.
            return new object[]
            {
                "@form", formType, "@quarter", quarter, "@branch", hoBranchID > 0 ? hoBranchID : branchID, "@ab", abConcept,
                "@lower", showLowerBranches && !isZoClick, "@serialno", serialNo, "@name", (name ?? "").Replace("''", "'"),
                "@pan", panStatus, "@sections", sections ?? "", "@amountfrom", amountFrom, "@amountto", amountTo,
                "@paidfrom", Date(paidFrom), "@paidto", Date(paidTo), "@taxfrom", taxFrom, "@taxto", taxTo,
                "@taxdatefrom", Date(taxDateFrom), "@taxdateto", Date(taxDateTo), "@reason", nonDeductionReason, "@refno", (referenceNo ?? "").Trim(),
                "@entrytype", entryType, "@rtbranch", (rtBranchCode ?? "").Trim(), "@accno", (accountNo ?? "").Trim(),
                "@uniqueref", (uniqueReferenceNo ?? "").Trim(), "@panref", (panReferenceNo ?? "").Trim()
            };
        }

        /// <summary>
        /// Returns one page of matches ordered by deduction serial number. Each row also carries
        /// recordcount, the total number of matches before paging, so a grid can size its pager
        /// from this call alone.
        /// </summary>
        public List<Deduction> GetDeductionDetails(int pageIndex, int pageSize, int branchID, int formType, int quarter, bool showLowerBranches, int serialNo, string name, int panStatus, string sections, double amountFrom, double amountTo, DateTime paidFrom, DateTime paidTo, double taxFrom, double taxTo, DateTime taxDateFrom, DateTime taxDateTo, bool isAccessByUser, int nonDeductionReason, string referenceNo, int entryType, string direction, bool abConcept, int hoBranchID, bool isZoClick, string rtBranchCode, string accountNo, string uniqueReferenceNo, string panReferenceNo)
        {
            // The page size and offset are appended after these pairs, because SearchWhere does
            // not use them.
            object[] parameters = SearchParameters(branchID, formType, quarter, showLowerBranches, serialNo, name, panStatus, sections, amountFrom, amountTo, paidFrom, paidTo, taxFrom, taxTo, taxDateFrom, taxDateTo, nonDeductionReason, referenceNo, entryType, abConcept, hoBranchID, isZoClick, rtBranchCode, accountNo, uniqueReferenceNo, panReferenceNo);
            // direction is pasted into the SQL text, so only the two literals can reach it:
            // anything other than exactly DESC, including desc or null, sorts ascending.
            string order = direction == "DESC" ? "DESC" : "ASC";
            // The lateral join takes a single challan per deduction, the link with the lowest
            // linkid, so a deduction linked to several challans still gives one row. Because it is
            // a LEFT join, a deduction with no challan stays with empty challan columns.
            // deductionid breaks ties between equal serial numbers so rows do not shift between
            // pages. The offset counts from page 1: page 3 with 20 rows skips 40, and page 0 or
            // below is read as page 1.
            return Map.List<Deduction>(Db.Table(@"
                SELECT d.deductionid, d.partpaymentid, d.branchid, d.serialno AS deductionserialno, d.sectionid, t.sectionname,
                       e.name AS deducteename, e.pan AS deducteepan, e.serialno AS deducteeserialno, d.paymentdate, d.paymentmade,
                       d.originalpaymentmade, d.incometaxrate, d.originalincometax, d.surchargerate, d.originalsurcharge,
                       d.educationcessrate, d.originaleducationcess, d.taxdeductedrate, d.taxdeducted, d.deducteddate, d.bookentry,
                       d.nondeductionreason, d.grossingup, d.entrytype, d.valueofpurchase, d.certdate,
                       c.challanno AS bankchallanno, to_char(c.paiddate, 'DD/MM/YYYY') AS challanpaiddate, c.bsrcode,
                       count(*) OVER () AS recordcount" + SearchFrom + @"
                LEFT JOIN LATERAL (SELECT c.challanno, c.paiddate, c.bsrcode FROM challandeductionlink l JOIN challan c ON c.challanid = l.challanid
                                   WHERE l.deductionid = d.deductionid ORDER BY l.linkid LIMIT 1) c ON true" + SearchWhere + @"
                ORDER BY d.serialno " + order + ", d.deductionid " + order + @"
                LIMIT @size OFFSET @skip",
                parameters.Concat(new object[] { "@size", pageSize, "@skip", (Math.Max(pageIndex, 1) - 1) * pageSize }).ToArray()));
        }

        /// <summary>
        /// Counts the matches with the same FROM and WHERE text as the list, without the challan
        /// join, the sort or the paging.
        /// </summary>
        public int GetDeductionsCount(int branchID, int formType, int quarter, bool showLowerBranches, int serialNo, string name, int panStatus, string sections, double amountFrom, double amountTo, DateTime paidFrom, DateTime paidTo, double taxFrom, double taxTo, DateTime taxDateFrom, DateTime taxDateTo, bool isAccessByUser, int nonDeductionReason, string referenceNo, int entryType, bool abConcept, int hoBranchID, bool isZoClick, string rtBranchCode)
        {
            // The account number, unique reference and PAN reference filters are passed as empty
            // text, which switches them off for this count.
            return Convert.ToInt32(Db.Scalar("SELECT count(*)" + SearchFrom + SearchWhere,
                SearchParameters(branchID, formType, quarter, showLowerBranches, serialNo, name, panStatus, sections, amountFrom, amountTo, paidFrom, paidTo, taxFrom, taxTo, taxDateFrom, taxDateTo, nonDeductionReason, referenceNo, entryType, abConcept, hoBranchID, isZoClick, rtBranchCode, "", "", "")));
        }
    }
}
