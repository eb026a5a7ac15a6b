using System;
using System.Collections.Generic;
using System.Data;
using Jalsano.Framework;
using Jalsano.TDS.BusinessObjects;

namespace Jalsano.TDS.BusinessLayer.Facade
{
    public partial class DeductionFacade
    {
        public List<Deduction> GetDeductionDetails(int pageIndex, int pageSize, int branchID, int formType, int quarter, bool showLowerBranches, int serialNo, string name, int panStatus, string sections, double amountFrom, double amountTo, DateTime paidFrom, DateTime paidTo, double taxFrom, double taxTo, DateTime taxDateFrom, DateTime taxDateTo, bool isAccessByUser, int nonDeductionReason, string referenceNo, int entryType, string direction, bool abConcept, int hoBranchID, bool isZoClick, string rtBranchCode, string accountNo, string uniqueReferenceNo, string panReferenceNo) 
        {
            int branch = hoBranchID > 0 ? hoBranchID : branchID;
            bool lowerBranches = showLowerBranches && !isZoClick;
            return Map.List<Deduction>(Db.Table(@"
                SELECT d.deductionid, d.partpaymentid, d.branchid, d.serialno AS deductionserialno, d.sectionid, t.sectionname,
                       e.name AS deducteename, e.pan AS deducteepan, e.serialno AS deducteeserialno, d.paymentdate, d.paymentmade,
                       d.originalpaymentmade, d.incometaxrate, d.originalincometax, d.surchargerate, d.originalsurcharge,
                       d.educationcessrate, d.originaleducationcess, d.taxdeductedrate, d.taxdeducted, d.deducteddate, d.bookentry,
                       d.nondeductionreason, d.grossingup, d.entrytype, d.valueofpurchase, d.certdate,
                       c.challanno AS bankchallanno, to_char(c.paiddate, 'DD/MM/YYYY') AS challanpaiddate, c.bsrcode,
                       count(*) OVER () AS recordcount
                FROM deduction d
                JOIN deductee e ON e.deducteeid = d.deducteeid
                JOIN taxsection t ON t.sectionid = d.sectionid
                LEFT JOIN challandeductionlink l ON l.deductionid = d.deductionid
                LEFT JOIN challan c ON c.challanid = l.challanid
                WHERE d.isoriginalentry = 1 AND d.formtype = @form AND d.quarter = @quarter
                  AND (d.branchid = @branch OR (@lower AND d.branchid IN (SELECT branchid FROM companybranch WHERE parentbranchid = @branch)))
                  AND (@serialno < 0 OR d.serialno = @serialno)
                  AND (@name = '' OR e.name ILIKE '%' || @name || '%')
                  AND (@pan < 1 OR (@pan = 1) = (e.pan IN ('PANAPPLIED', 'PANNOTAVBL', 'PANINVALID')))
                  AND (@sections = '' OR t.sectionname = ANY (string_to_array(@sections, ',')))
                  AND (@amountfrom = 0 OR d.originalpaymentmade >= @amountfrom) AND (@amountto = 0 OR d.originalpaymentmade <= @amountto)
                  AND (@paidfrom::date IS NULL OR d.paymentdate >= @paidfrom) AND (@paidto::date IS NULL OR d.paymentdate <= @paidto)
                  AND (@taxfrom = 0 OR d.taxdeducted >= @taxfrom) AND (@taxto = 0 OR d.taxdeducted <= @taxto)
                  AND (@taxdatefrom::date IS NULL OR d.deducteddate >= @taxdatefrom) AND (@taxdateto::date IS NULL OR d.deducteddate <= @taxdateto)
                  AND (@reason < 0 OR d.nondeductionreason = @reason)
                  AND (@refno = '' OR d.referenceno = @refno OR e.custreferenceno = @refno)
                  AND (@entrytype < 0 OR d.entrytype = @entrytype)
                  AND (@rtbranch = '' OR d.rtbranchid IN (SELECT branchid FROM companybranch WHERE branchcode = @rtbranch))
                  AND (@accno = '' OR e.accountno = @accno)
                  AND (@uniqueref = '' OR d.uniquereferenceno = @uniqueref)
                  AND (@panref = '' OR e.panreference = @panref)
                ORDER BY d.serialno " + (direction == "DESC" ? "DESC" : "ASC") + @"
                LIMIT @size OFFSET @skip",
                "@form", formType, "@quarter", quarter, "@branch", branch, "@lower", lowerBranches, "@serialno", serialNo, "@name", name ?? "",
                "@pan", panStatus, "@sections", sections ?? "", "@amountfrom", amountFrom, "@amountto", amountTo,
                "@paidfrom", Date(paidFrom), "@paidto", Date(paidTo), "@taxfrom", taxFrom, "@taxto", taxTo,
                "@taxdatefrom", Date(taxDateFrom), "@taxdateto", Date(taxDateTo), "@reason", nonDeductionReason, "@refno", referenceNo ?? "",
                "@entrytype", entryType, "@rtbranch", rtBranchCode ?? "", "@accno", (accountNo ?? "").Trim(), "@uniqueref", (uniqueReferenceNo ?? "").Trim(),
                "@panref", (panReferenceNo ?? "").Trim(), "@size", pageSize, "@skip", (Math.Max(pageIndex, 1) - 1) * pageSize));
        }

        public int GetDeductionsCount(int branchID, int formType, int quarter, bool isAccessByUser, int serialNo, string name, int panStatus, string sections, double amountFrom, double amountTo, DateTime paidFrom, DateTime paidTo, double taxFrom, double taxTo, DateTime taxDateFrom, DateTime taxDateTo, bool showLowerBranches, int nonDeductionReason, string referenceNo, int entryType, bool abConcept, int hoBranchID, bool isZoClick, string rtBranchCode) { throw new NotImplementedException(); }
    }
}
