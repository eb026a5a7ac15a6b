using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Jalsano.Framework;
using Jalsano.TDS.BusinessObjects;

namespace Jalsano.TDS.BusinessLayer.Facade
{
    public partial class TDSRateFacade
    {
        /// <summary>
        /// The rows of the printed deduction report. ids is a comma list (a trailing comma allowed) of deduction IDs, or
        /// of part-payment IDs (then the listed original rows). A deduction taken from a branch input shows the branch
        /// that reported it; TotalAmount is the bill: amount excluding service tax plus the service tax.
        /// </summary>
        public List<Deduction> GetDeductionDetailForReport(int branchID, int formType, int quarter, string ids, bool isDeductionID)
        {
            int[] idList = (ids ?? "").Split(',').Where(id => id.Trim() != "").Select(id => Convert.ToInt32(id.Trim())).ToArray();
            return Map.List<Deduction>(Db.Table(@"
                SELECT COALESCE(p.branchname, '') AS parentbranchname, b.branchname, d.serialno, e.name AS deducteename, e.pan AS deducteepan,
                       t.sectionname, t.description, d.paymentmade, d.paymentdate, d.taxdeductedrate, d.taxdeducted, d.deducteddate,
                       e.accountno, e.ifsccode, d.excludest, d.servicetax, d.excludest + d.servicetax AS totalamount,
                       e.bankname, e.bankbranch AS deducteebranch, e.stregno
                FROM deduction d
                JOIN deductee e ON e.deducteeid = d.deducteeid
                LEFT JOIN taxsection t ON t.sectionid = d.sectionid
                LEFT JOIN reportpayment r ON r.reportpaymentid = d.reportpaymentid
                JOIN companybranch b ON b.branchid = COALESCE(r.frombranchid, d.branchid)
                LEFT JOIN companybranch p ON p.branchid = b.parentbranchid
                WHERE (d.branchid = @branch OR d.rtbranchid = @branch) AND d.formtype = @form AND d.quarter = @quarter
                  AND (CASE WHEN @bydeduction THEN d.deductionid ELSE d.partpaymentid END) = ANY (@ids)
                  AND (@bydeduction OR d.isoriginalentry = 1)
                ORDER BY d.serialno, d.deductionid",
                "@branch", branchID, "@form", formType, "@quarter", quarter, "@ids", idList, "@bydeduction", isDeductionID));
        }
    }
}
