using System;
using System.Collections.Generic;
using System.Data;
using Jalsano.Framework;
using Jalsano.TDS.BusinessObjects;

namespace Jalsano.TDS.BusinessLayer.Facade
{
    public partial class DeductionFacade
    {
        /// <summary>Whether the CBS file already took a payment of this date: one of the rows of the daily report is marked generated.</summary>
        public bool IsFlatFileGenerated(int branchID, int formType, int quarter, DateTime date)
        {
            return Convert.ToBoolean(Db.Scalar(@"
                SELECT EXISTS (SELECT 1 FROM deduction
                               WHERE branchid = @branch AND formtype = @form AND quarter = @quarter AND paymentdate = @date
                                 AND isoriginalentry = 1 AND isflatfilegenerated)",
                "@branch", branchID, "@form", formType, "@quarter", quarter, "@date", date.Date));
        }

        /// <summary>
        /// The payments of the branch made on the date, one row per deduction. Both report types take the same rows;
        /// the Excel report writes every column in this order under the headings of Daily Payments.xls. BRANCHCODE is
        /// the core-banking (GL) code of the branch that made the payment (the deduction's reporting-time branch),
        /// PARENTBRANCHCODE that of the branch whose return holds it; ISZORO (1/0) says whether the paying branch is a
        /// reporting branch. Net payable is the amount excluding service tax plus the service tax less the tax deducted.
        /// </summary>
        public DataSet GetDailyReportOnPayment(int branchID, int formType, int quarter, DateTime date, short reportType)
        {
            DataTable table = Db.Table(@"
                SELECT d.serialno, p.glcode AS parentbranchcode, b.glcode AS branchcode, e.name,
                       coalesce(g.bglcode, '') AS bglcode, coalesce(g.description, t.description) AS description, t.sectionname,
                       d.originalpaymentmade AS paymentmade, d.paymentdate, d.incometaxrate, d.originalincometax AS incometax,
                       d.originaltaxdeducted AS totaldeducted, coalesce(to_char(d.deducteddate, 'DD/MM/YYYY'), '') AS deducteddate,
                       e.accountno AS accountnumber, e.ifsccode, e.bankname, e.bankbranch AS branchname,
                       d.excludest AS excludeservicetax, d.servicetax, d.excludest + d.servicetax - d.originaltaxdeducted AS netamountpayable,
                       e.stregno, b.iszoro::integer AS iszoro, d.deductionid
                FROM deduction d
                JOIN companybranch p ON p.branchid = d.branchid
                JOIN companybranch b ON b.branchid = CASE WHEN d.rtbranchid > 0 THEN d.rtbranchid ELSE d.branchid END
                JOIN deductee e ON e.deducteeid = d.deducteeid
                JOIN taxsection t ON t.sectionid = d.sectionid
                LEFT JOIN bglcode g ON g.bglcodeid = d.bglcodeid
                WHERE d.branchid = @branch AND d.formtype = @form AND d.quarter = @quarter AND d.paymentdate = @date AND d.isoriginalentry = 1
                ORDER BY d.serialno",
                "@branch", branchID, "@form", formType, "@quarter", quarter, "@date", date.Date);
            var data = new DataSet();
            data.Tables.Add(table);
            return data;
        }

        /// <summary>Marks the deductions (IDs joined by commas) as taken into a CBS file.</summary>
        public void UpdateGenerateStatus(string deductionIDs)
        {
            Db.Execute("UPDATE deduction SET isflatfilegenerated = true WHERE deductionid = ANY (string_to_array(@ids, ',')::integer[])",
                "@ids", deductionIDs);
        }
    }
}
