using System;
using System.Collections.Generic;
using System.Data;
using Jalsano.Framework;
using Jalsano.TDS.BusinessObjects;

namespace Jalsano.TDS.BusinessLayer.Facade
{
    public partial class DeductionFacade
    {
        /// <summary>
        /// The listed (original) row of a deduction with its deductee, section and linked challan, as the Edit and View
        /// commands load it. Without a challan, ChallanID and DedChallanLinkID are -1 and ChallanPaidDate is the default date.
        /// </summary>
        public Deduction GetDeductionDetailOnPartPaymentID(int branchID, int formType, int quarter, int partPaymentID)
        {
            return Map.First<Deduction>(Db.Table(@"
                SELECT d.*, d.serialno AS deductionserialno,
                       e.name AS deducteename, e.pan AS deducteepan, e.serialno AS deducteeserialno, e.serialno::text AS nonemployeecode,
                       e.accountno, e.ifsccode, e.bankname, e.bankbranch AS deducteebranch, e.stregno,
                       t.sectionname, t.description, g.bglcode,
                       COALESCE(l.linkid, -1) AS dedchallanlinkid, COALESCE(c.challanid, -1) AS challanid, c.quarter AS challanquarter,
                       c.serialno AS challanserialno, c.challanno AS bankchallanno, c.bsrcode, c.bsrcode AS challancode,
                       COALESCE(to_char(c.paiddate, 'DD/MM/YYYY'), '01/01/0001') AS challanpaiddate,
                       c.incometax AS challanincometax, c.surcharge AS challansurcharge, c.educationcess AS challaneducess,
                       c.totalamount AS challantotal,
                       EXISTS (SELECT 1 FROM deduction p WHERE p.partpaymentid = d.partpaymentid AND p.branchid = d.branchid
                               AND p.formtype = d.formtype AND p.quarter = d.quarter AND p.isoriginalentry = 0) AS haspartpaymentdetail
                FROM deduction d
                JOIN deductee e ON e.deducteeid = d.deducteeid
                LEFT JOIN taxsection t ON t.sectionid = d.sectionid
                LEFT JOIN bglcode g ON g.bglcodeid = d.bglcodeid
                LEFT JOIN challandeductionlink l ON l.deductionid = d.deductionid
                LEFT JOIN challan c ON c.challanid = l.challanid
                WHERE d.branchid = @branch AND d.formtype = @form AND d.quarter = @quarter AND d.partpaymentid = @pp AND d.isoriginalentry = 1
                LIMIT 1",
                "@branch", branchID, "@form", formType, "@quarter", quarter, "@pp", partPaymentID));
        }

        /// <summary>
        /// Deletes the deduction (with its part payments when isPartPayment) and its challan links; a branch input it was
        /// taken from becomes pending again. True when a row was deleted.
        /// </summary>
        public bool DeleteDeductionDetail(int branchID, int formType, int quarter, int partPaymentID, bool isPartPayment)
        {
            return Convert.ToInt64(Db.Scalar(@"
                WITH gone AS (
                    DELETE FROM deduction WHERE branchid = @branch AND formtype = @form AND quarter = @quarter AND partpaymentid = @pp
                        AND (@all OR isoriginalentry = 1)
                    RETURNING reportpaymentid),
                freed AS (
                    UPDATE reportpayment SET istaken = false WHERE reportpaymentid IN (SELECT reportpaymentid FROM gone))
                SELECT count(*) FROM gone",
                "@branch", branchID, "@form", formType, "@quarter", quarter, "@pp", partPaymentID, "@all", isPartPayment)) > 0;
        }

        /// <summary>Deletes one deduction row, or with isPartPayment every row of its part-payment group.</summary>
        public bool DeleteDeductionDetails(int deductionID, bool isPartPayment)
        {
            return Convert.ToInt64(Db.Scalar(@"
                WITH target AS (SELECT deductionid, partpaymentid, branchid, formtype, quarter FROM deduction WHERE deductionid = @id),
                gone AS (
                    DELETE FROM deduction d USING target t
                    WHERE d.deductionid = t.deductionid
                       OR (@all AND d.partpaymentid = t.partpaymentid AND d.branchid = t.branchid AND d.formtype = t.formtype AND d.quarter = t.quarter)
                    RETURNING d.reportpaymentid),
                freed AS (
                    UPDATE reportpayment SET istaken = false WHERE reportpaymentid IN (SELECT reportpaymentid FROM gone))
                SELECT count(*) FROM gone",
                "@id", deductionID, "@all", isPartPayment)) > 0;
        }

        /// <summary>A deduction is in use once it has gone into a core-banking posting file (flat file generated).</summary>
        public bool IsDeductionUsed(int partPaymentID, int branchID, int formType, int quarter)
        {
            return Convert.ToBoolean(Db.Scalar(@"
                SELECT EXISTS (SELECT 1 FROM deduction WHERE branchid = @branch AND formtype = @form AND quarter = @quarter
                               AND partpaymentid = @pp AND isflatfilegenerated)",
                "@branch", branchID, "@form", formType, "@quarter", quarter, "@pp", partPaymentID));
        }

        /// <summary>
        /// How many rows of the deduction still belong to a branch that has not migrated (the branch that entered it, else
        /// the branch that holds it); 0 means its branch has moved its data elsewhere.
        /// </summary>
        public int CheckForTransfer(int branchID, int formType, int quarter, int partPaymentID)
        {
            return Convert.ToInt32(Db.Scalar(@"
                SELECT count(*) FROM deduction d
                JOIN companybranch b ON b.branchid = COALESCE(NULLIF(d.rtbranchid, 0), d.branchid)
                WHERE d.branchid = @branch AND d.formtype = @form AND d.quarter = @quarter AND d.partpaymentid = @pp AND NOT b.ismigrated",
                "@branch", branchID, "@form", formType, "@quarter", quarter, "@pp", partPaymentID));
        }
    }

    public class F005_ImportFacade
    {
        /// <summary>True when the deduction came in through the daily import (entry type Import).</summary>
        public bool CheckEntryType(int branchID, int formType, int quarter, int partPaymentID)
        {
            return Convert.ToBoolean(Db.Scalar(@"
                SELECT EXISTS (SELECT 1 FROM deduction WHERE branchid = @branch AND formtype = @form AND quarter = @quarter
                               AND partpaymentid = @pp AND entrytype = @import)",
                "@branch", branchID, "@form", formType, "@quarter", quarter, "@pp", partPaymentID, "@import", (int)EntryType.Import));
        }
    }
}
