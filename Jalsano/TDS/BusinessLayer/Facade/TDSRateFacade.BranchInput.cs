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
        /// The payments that branches reported to the branch for the form, not yet taken nor deleted, with the search
        /// filters: an empty text, an amount of -1 and the default date mean no filter.
        /// </summary>
        private const string BranchInputs = @"
            FROM reportpayment p
            JOIN companybranch b ON b.branchid = p.frombranchid
            JOIN deductee e ON e.deducteeid = p.deducteeid
            JOIN taxsection t ON t.sectionid = p.sectionid
            LEFT JOIN bglcode g ON g.bglcodeid = p.bglcodeid
            WHERE p.branchid = @branch AND p.formtype = @form AND NOT p.istaken AND NOT p.isdeleted
              AND (@branchname = '' OR b.branchname ILIKE '%' || @branchname || '%')
              AND (@branchcode = '' OR upper(b.branchcode) = upper(@branchcode))
              AND (@vendorname = '' OR e.name ILIKE '%' || @vendorname || '%')
              AND (@vendorpan = '' OR upper(e.pan) = upper(@vendorpan))
              AND (@amountfrom < 0 OR p.paymentamount >= @amountfrom) AND (@amountto < 0 OR p.paymentamount <= @amountto)
              AND (@bglcode = '' OR g.bglcode = @bglcode)
              AND (@created::date IS NULL OR p.createdon = @created)";

        private static object[] BranchInputFilters(int branchID, int formType, string branchName, string branchCode, string vendorName, string vendorPAN, double amountFrom, double amountTo, string bglCode, DateTime creationDate)
        {
            return new object[]
            {
                "@branch", branchID, "@form", formType, "@branchname", branchName ?? "", "@branchcode", branchCode ?? "",
                "@vendorname", vendorName ?? "", "@vendorpan", vendorPAN ?? "", "@amountfrom", amountFrom, "@amountto", amountTo,
                "@bglcode", bglCode ?? "", "@created", DeductionFacade.Date(creationDate)
            };
        }

        public List<TDSRate> GetBranchInputDetailsPaged(int pageIndex, int pageSize, int branchID, int formType, string branchName, string branchCode, string vendorName, string vendorPAN, double amountFrom, double amountTo, string bglCode, DateTime creationDate)
        {
            return Map.List<TDSRate>(Db.Table(@"
                SELECT p.reportpaymentid AS id, p.createdon, b.branchname, b.branchcode, e.name AS deducteename, e.pan, e.serialno AS serialnumber,
                       p.sectionid, t.sectionname, g.bglcode, p.billnumber, p.billdate, p.paymentamount" + BranchInputs + @"
                ORDER BY p.reportpaymentid
                LIMIT @size OFFSET @skip",
                BranchInputFilters(branchID, formType, branchName, branchCode, vendorName, vendorPAN, amountFrom, amountTo, bglCode, creationDate)
                    .Concat(new object[] { "@size", pageSize, "@skip", (Math.Max(pageIndex, 1) - 1) * pageSize }).ToArray()));
        }

        public int GetBranchInputDetailsCount(int branchID, int formType, string branchName, string branchCode, string vendorName, string vendorPAN, double amountFrom, double amountTo, string bglCode, DateTime creationDate)
        {
            return Convert.ToInt32(Db.Scalar("SELECT count(*)" + BranchInputs,
                BranchInputFilters(branchID, formType, branchName, branchCode, vendorName, vendorPAN, amountFrom, amountTo, bglCode, creationDate)));
        }

        /// <summary>
        /// Tables[0] "deductions": the deductee's earlier deductions for the payment's section and form up to the quarter.
        /// NONTDS is a payment on which no tax was deducted and that no later deduction has taken in yet, TDSMADEPAYMENT
        /// one on which tax was deducted. Tables[1] "selectPayment": the payment with its deductee, the contract rate and
        /// limit (-1: no contract), and one row per certificate of the deductee for the section in the financial year
        /// (COUNTID of them); with none, one row whose validity is the financial year and CERTDETAILID -1.
        /// </summary>
        public DataSet GetSelectPaymentDetail(int reportPaymentID, int finYear, int quarter)
        {
            DataTable deductions = Db.Table(@"
                SELECT d.paymentmade AS totalpayment, d.incometaxrate AS taxrate,
                       CASE WHEN d.taxdeducted = 0 AND d.includedindeductionid = 0 THEN d.paymentmade ELSE 0 END AS nontds,
                       CASE WHEN d.isincludeddeduction THEN d.incometax ELSE 0 END AS includedtds,
                       CASE WHEN d.taxdeducted > 0 THEN d.paymentmade ELSE 0 END AS tdsmadepayment,
                       d.incometax AS tds, d.surcharge AS prevtotsurcharge, d.paymentdate
                FROM reportpayment p
                JOIN deduction d ON d.deducteeid = p.deducteeid AND d.sectionid = p.sectionid AND d.formtype = p.formtype
                WHERE p.reportpaymentid = @id AND d.isoriginalentry = 1 AND d.quarter <= @quarter
                ORDER BY d.paymentdate, d.deductionid",
                "@id", reportPaymentID, "@quarter", quarter);
            DataTable payment = Db.Table(@"
                SELECT p.deducteeid, e.serialno, e.name, e.pan, p.paymentamount, p.excludeservicetax, p.servicetax, p.thresholdlimit,
                       e.taxrate AS contaxrate, CASE WHEN e.taxratelimit > 0 THEN e.taxratelimit ELSE -1 END AS conlimit, e.stregno,
                       COALESCE(g.bglcode, '') AS bglcode, p.sectionid, t.sectionname, COALESCE(p.bglcodeid, 0) AS bglcodeid,
                       e.accountno AS accountnumber, e.ifsccode, p.maketdsfromfirstpayment, e.bankname, e.bankbranch AS branchname,
                       p.modeofpayment, (count(c.certdetailid) OVER ())::int AS countid, t.taxrate, t.surchargerate,
                       COALESCE(c.certdetailid, -1) AS certdetailid, COALESCE(c.certno, '') AS certno,
                       COALESCE(c.validfrom, @yearstart) AS validfrom, COALESCE(c.validto, @yearend) AS validto
                FROM reportpayment p
                JOIN deductee e ON e.deducteeid = p.deducteeid
                JOIN taxsection t ON t.sectionid = p.sectionid
                LEFT JOIN bglcode g ON g.bglcodeid = p.bglcodeid
                LEFT JOIN certdetail c ON c.deducteeid = p.deducteeid AND c.sectionid = p.sectionid
                                      AND c.validfrom <= @yearend AND c.validto >= @yearstart
                WHERE p.reportpaymentid = @id
                ORDER BY c.validfrom DESC",
                "@id", reportPaymentID, "@yearstart", new DateTime(finYear, 4, 1), "@yearend", new DateTime(finYear + 1, 3, 31));
            deductions.TableName = "deductions";
            payment.TableName = "selectPayment";
            var set = new DataSet();
            set.Tables.Add(deductions);
            set.Tables.Add(payment);
            return set;
        }

        /// <summary>
        /// The payment with the branch that reported it and its deductee (whose BranchName is the bank's branch) and the deductee's earlier deductions
        /// for its section and form: PaymentAmount those without tax not yet taken in, TDSMADE those with tax,
        /// IncludedAmount those a later deduction took in, DedAmount the tax deducted on them.
        /// </summary>
        public TDSRate GetBranchInputDetail(int id)
        {
            DataTable table = Db.Table(@"
                SELECT p.reportpaymentid AS id, b.branchname, b.branchcode, p.deducteeid, e.name AS deducteename,
                       e.serialno AS serialnumber, e.pan, e.bankname, e.bankbranch, e.accountno AS benificiaryaccno, e.ifsccode,
                       e.stregno, e.taxrate, e.taxratelimit, p.sectionid, t.sectionname, t.taxrate AS itrate, COALESCE(p.bglcodeid, 0) AS bglcodeid,
                       COALESCE(g.bglcode, '') AS bglcode, p.createdon, p.billnumber, p.billdate, p.modeofpayment, p.thresholdlimit,
                       p.maketdsfromfirstpayment, p.excludeservicetax, p.servicetax, p.paymentamount AS currentpaymentmade,
                       COALESCE(sum(d.paymentmade) FILTER (WHERE d.taxdeducted = 0 AND d.includedindeductionid = 0), 0) AS paymentamount,
                       COALESCE(sum(d.paymentmade) FILTER (WHERE d.taxdeducted > 0), 0) AS tdsmade,
                       COALESCE(sum(d.paymentmade) FILTER (WHERE d.taxdeducted = 0 AND d.includedindeductionid > 0), 0) AS includedamount,
                       COALESCE(sum(d.taxdeducted), 0) AS dedamount,
                       COALESCE(sum(d.paymentmade), 0) > p.thresholdlimit AS isthresholdcrossed,
                       e.taxratelimit > 0 AND COALESCE(sum(d.paymentmade), 0) > e.taxratelimit AS iscontaxlimitcrossed
                FROM reportpayment p
                JOIN companybranch b ON b.branchid = p.frombranchid
                JOIN deductee e ON e.deducteeid = p.deducteeid
                JOIN taxsection t ON t.sectionid = p.sectionid
                LEFT JOIN bglcode g ON g.bglcodeid = p.bglcodeid
                LEFT JOIN deduction d ON d.deducteeid = p.deducteeid AND d.sectionid = p.sectionid AND d.formtype = p.formtype AND d.isoriginalentry = 1
                WHERE p.reportpaymentid = @id
                GROUP BY p.reportpaymentid, b.branchid, e.deducteeid, t.sectionid, g.bglcodeid",
                "@id", id);
            TDSRate rate = Map.First<TDSRate>(table);
            if (rate != null)
            {
                ((Deductee)rate).BranchName = (string)table.Rows[0]["bankbranch"];
            }
            return rate;
        }

        /// <summary>The deductee's deductions at the branch for the section and form other than those made from the report payment.</summary>
        public int GetRelatedDeductionsCount(int branchID, int formType, int deducteeID, int sectionID, int reportPaymentID)
        {
            return Convert.ToInt32(Db.Scalar(@"
                SELECT count(*) FROM deduction
                WHERE branchid = @branch AND formtype = @form AND deducteeid = @deductee AND sectionid = @section
                  AND isoriginalentry = 1 AND reportpaymentid <> @reportpayment",
                "@branch", branchID, "@form", formType, "@deductee", deducteeID, "@section", sectionID, "@reportpayment", reportPaymentID));
        }
    }
}
