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
        /// What is left of the deduction's income tax, surcharge and cess for a part payment: its amounts less those of its
        /// other part payments (all but deductionID, the part being edited); nothing when there is no such deduction.
        /// </summary>
        public PartPaymentAmount GetPartPaymentAmount(int branchID, int formType, int quarter, int deductionID, int partPaymentID)
        {
            return Map.First<PartPaymentAmount>(Db.Table(@"SELECT o.originalincometax - COALESCE(sum(p.incometax), 0) AS incometax,
                    o.originalsurcharge - COALESCE(sum(p.surcharge), 0) AS surcharge,
                    o.originaleducationcess - COALESCE(sum(p.educationcess), 0) AS educationcess
                FROM deduction o
                LEFT JOIN deduction p ON p.partpaymentid = o.partpaymentid AND p.branchid = o.branchid AND p.formtype = o.formtype
                    AND p.quarter = o.quarter AND p.isoriginalentry = 0 AND p.deductionid <> @id
                WHERE o.branchid = @b AND o.formtype = @f AND o.quarter = @q AND o.partpaymentid = @p AND o.isoriginalentry = 1
                GROUP BY o.deductionid",
                "@b", branchID, "@f", formType, "@q", quarter, "@id", deductionID, "@p", partPaymentID)) ?? new PartPaymentAmount();
        }

        /// <summary>One deduction row (a part payment) with its challan: ChallanID and DedChallanLinkID -1 and the default date when it has none.</summary>
        public Deduction GetDeductionDetail(int deductionID)
        {
            return Map.First<Deduction>(Db.Table(@"SELECT d.*, d.serialno AS deductionserialno,
                    COALESCE(l.challanid, -1) AS challanid, COALESCE(l.linkid, -1) AS dedchallanlinkid, COALESCE(c.quarter, 0) AS challanquarter,
                    COALESCE(c.serialno, 0) AS challanserialno, COALESCE(c.challanno, '') AS bankchallanno,
                    COALESCE(to_char(c.paiddate, 'DD/MM/YYYY'), '01/01/0001') AS challanpaiddate, COALESCE(c.incometax, 0) AS challanincometax,
                    COALESCE(c.surcharge, 0) AS challansurcharge, COALESCE(c.educationcess, 0) AS challaneducess, COALESCE(c.totalamount, 0) AS challantotal
                FROM deduction d
                LEFT JOIN challandeductionlink l ON l.deductionid = d.deductionid
                LEFT JOIN challan c ON c.challanid = l.challanid
                WHERE d.deductionid = @id", "@id", deductionID));
        }

        public bool IsPartPaymentDetailAvailable(int branchID, int formType, int quarter, int partPaymentID)
        {
            return Convert.ToInt64(Db.Scalar(@"SELECT count(*) FROM deduction
                WHERE branchid = @b AND formtype = @f AND quarter = @q AND partpaymentid = @p AND isoriginalentry = 0",
                "@b", branchID, "@f", formType, "@q", quarter, "@p", partPaymentID)) > 0;
        }

        /// <summary>Deletes the deduction row with its challan link; with isPartPayment only a part payment row.</summary>
        public bool DeleteDeductionDetail(int deductionID, bool isPartPayment)
        {
            return Db.Execute("DELETE FROM deduction WHERE deductionid = @id AND (isoriginalentry = 0 OR NOT @part)",
                "@id", deductionID, "@part", isPartPayment) > 0;
        }

        /// <summary>The part payments of the deduction, each with the quarter and serial number of its challan (0 when it has none).</summary>
        public List<Deduction> GetPartPaymentDeductionDetails(int branchID, int formType, int quarter, int partPaymentID)
        {
            return Map.List<Deduction>(Db.Table(@"SELECT d.deductionid, d.partpaymentid, d.branchid, d.formtype, d.quarter, d.incometax, d.surcharge,
                    d.educationcess, d.taxdeducted, COALESCE(c.quarter, 0) AS challanquarter, COALESCE(c.serialno, 0) AS challanserialno
                FROM deduction d
                LEFT JOIN challandeductionlink l ON l.deductionid = d.deductionid
                LEFT JOIN challan c ON c.challanid = l.challanid
                WHERE d.branchid = @b AND d.formtype = @f AND d.quarter = @q AND d.partpaymentid = @p AND d.isoriginalentry = 0
                ORDER BY d.deductionid",
                "@b", branchID, "@f", formType, "@q", quarter, "@p", partPaymentID));
        }
    }
}
