/*
 * Saves a branch's report payment as one or two deductions in a single PostgreSQL statement, so
 * claiming the payment, inserting the parts and linking earlier payments happen together or not at
 * all. Chained data-modifying CTEs pass the claimed payment's deductee, section and form to the
 * insert and to the linking update. Linked rows are original entries of that deductee, section and
 * form, in this or an earlier quarter, with no tax deducted and not yet linked. Without a
 * certificate, the date window runs from 1 April of finYear to 31 March of finYear + 1.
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
        /// Takes a branch's report payment that crosses the deductee's contract limit, in one statement: the report payment
        /// is marked as taken and saved as the deduction the page filled (the part within the limit) and, with
        /// isMultiplePayment, a second deduction for the part beyond it with the given amounts and no certificate. The
        /// deductee's earlier untaxed payments whose tax a part took in (IsIncludedDeduction of the deduction, secondIncluded
        /// of the second part) are marked with that part: for the first those within the validity of its certificate, for
        /// the second those outside it. Returns the new deduction IDs; -2 when the branch has deleted the report payment,
        /// -1 when it is missing or already taken.
        /// </summary>
        public int[] SaveDeductionDetail(Deduction deduction, double paymentMade, double rate, double rateAmount, double excludeST, double serviceTax, int nonDeductionReason, DateTime taxDeductedDate, int finYear, bool secondIncluded, bool isMultiplePayment, double secondSurchargeRate, double secondSurcharge, double secondCessRate, double secondCess, double secondTaxDeducted, double secondTaxDeductedRate)
        {
            // The payment CTE claims the report payment only while it is neither taken nor
            // deleted. Every later step joins to it, so a failed claim inserts and links nothing,
            // and a second save finds istaken already set. Each part uses its sequence value as
            // both deductionid and partpaymentid. Serialno adds n to the current maximum, so a
            // maximum of 14 gives 15 and 16, because the CTEs all see the table as it was before
            // the statement. Only the first part gets cash drawn. The second part's deducted date
            // is NULL unless secondTaxDeducted is above zero.
            DataTable saved = Db.Table(@"
                WITH payment AS (
                    UPDATE reportpayment SET istaken = true
                    WHERE reportpaymentid = @reportpayment AND NOT istaken AND NOT isdeleted
                    RETURNING deducteeid, sectionid, formtype),
                part AS (
                    SELECT nextval('deduction_deductionid_seq')::int AS id, v.*
                    FROM payment, (VALUES
                        (1, @paid1::numeric, @itrate1::numeric, @it1::numeric, @surrate1::numeric, @sur1::numeric, @cessrate1::numeric, @cess1::numeric,
                         @taxrate1::numeric, @tax1::numeric, @deducted1::date, @reason1, @excludest1::numeric, @st1::numeric, @included1, @cert1, @certno1),
                        (2, @paid2, @itrate2, @it2, @surrate2, @sur2, @cessrate2, @cess2,
                         @taxrate2, @tax2, @deducted2::date, @reason2, @excludest2, @st2, @included2, -1, '')
                    ) v(n, paid, itrate, it, surrate, sur, cessrate, cess, taxrate, tax, deducted, reason, excludest, st, included, cert, certno)
                    WHERE v.n = 1 OR @multiple),
                inserted AS (
                    INSERT INTO deduction (deductionid, partpaymentid, branchid, formtype, quarter, serialno, deducteeid, sectionid, bglcodeid,
                        entrytype, mode, paymentmade, amtcashdrawn, paymentdate, incometaxrate, incometax, surchargerate, surcharge,
                        educationcessrate, educationcess, taxdeductedrate, taxdeducted, deducteddate, originalpaymentmade, originalincometax,
                        originalsurcharge, originaleducationcess, originaltaxdeducted, istaxinfoeditable, bookentry, grossingup,
                        nondeductionreason, certno, certdetailid, ackno, tdsrateasper, remittanceid, countryid, additionalfield1, utn,
                        emailded, contactnoded, addressded, identnumded, excludest, servicetax, reportpaymentid, isthresholdcrossed,
                        isincludeddeduction, rtbranchid)
                    SELECT id, id, @branch, @form, @quarter,
                           (SELECT COALESCE(max(serialno), 0) FROM deduction WHERE branchid = @branch AND formtype = @form AND quarter = @quarter) + n,
                           @deductee, @section, @bglcode, @entrytype, @mode, paid, CASE WHEN n = 1 THEN @cashdrawn ELSE 0 END, @paymentdate,
                           itrate, it, surrate, sur, cessrate, cess, taxrate, tax, deducted, paid, it, sur, cess, tax, @editable, @bookentry,
                           @grossingup, reason, certno, cert, @ackno, @rateasper, @remittance, @country, @additional1, @utn,
                           @email, @contact, @address, @ident, excludest, st, @reportpayment, @threshold, included, @rtbranch
                    FROM part),
                taken_in AS (
                    UPDATE deduction d SET includedindeductionid = part.id
                    FROM payment, part LEFT JOIN certdetail c ON c.certdetailid = @cert1
                    WHERE part.included AND d.deducteeid = payment.deducteeid AND d.sectionid = payment.sectionid
                      AND d.formtype = payment.formtype AND d.isoriginalentry = 1 AND d.quarter <= @quarter
                      AND d.taxdeducted = 0 AND d.includedindeductionid = 0
                      AND (part.n = 1) = (d.paymentdate BETWEEN COALESCE(c.validfrom, @yearstart) AND COALESCE(c.validto, @yearend)))
                SELECT id FROM part ORDER BY n",
                "@reportpayment", deduction.ReportPaymentID, "@multiple", isMultiplePayment,
                "@paid1", deduction.PaymentMade, "@itrate1", deduction.IncomeTaxRate, "@it1", deduction.IncomeTax,
                "@surrate1", deduction.SurchargeRate, "@sur1", deduction.Surcharge, "@cessrate1", deduction.EducationCessRate,
                "@cess1", deduction.EducationCess, "@taxrate1", deduction.TaxDeductedRate, "@tax1", deduction.TaxDeducted,
                "@deducted1", Date(deduction.DeductedDate),
                "@reason1", deduction.NonDeductionReason, "@excludest1", deduction.ExcludeST, "@st1", deduction.ServiceTax,
                "@included1", deduction.IsIncludedDeduction, "@cert1", deduction.CertDetailID, "@certno1", deduction.CertNo ?? "",
                "@paid2", paymentMade, "@itrate2", rate, "@it2", rateAmount, "@surrate2", secondSurchargeRate, "@sur2", secondSurcharge,
                "@cessrate2", secondCessRate, "@cess2", secondCess, "@taxrate2", secondTaxDeductedRate, "@tax2", secondTaxDeducted,
                "@deducted2", secondTaxDeducted > 0 ? (object)taxDeductedDate : null, "@reason2", nonDeductionReason,
                "@excludest2", excludeST, "@st2", serviceTax, "@included2", secondIncluded,
                "@branch", deduction.BranchId, "@form", (int)deduction.FormType, "@quarter", (int)deduction.Quarter,
                "@deductee", deduction.DeducteeID, "@section", deduction.SectionID, "@bglcode", deduction.BGLCodeID,
                "@entrytype", deduction.EntryType, "@mode", deduction.Mode ?? "", "@cashdrawn", deduction.AmtCashDrawn,
                "@paymentdate", deduction.PaymentDate, "@editable", deduction.IsTaxInfoEditable, "@bookentry", deduction.BookEntry,
                "@grossingup", deduction.GrossingUp, "@ackno", deduction.AckNo ?? "", "@rateasper", deduction.TDSRateasPer.ToString(),
                "@remittance", deduction.RemittanceID, "@country", deduction.CountryID, "@additional1", deduction.AdditionalField1 ?? "",
                "@utn", deduction.UTN ?? "", "@email", deduction.emailDed ?? "", "@contact", deduction.contactNoDed ?? "",
                "@address", deduction.addressDed ?? "", "@ident", deduction.identNumDed ?? "", "@threshold", deduction.IsThresholdCrossed,
                "@rtbranch", deduction.RTBranchID, "@yearstart", new DateTime(finYear, 4, 1), "@yearend", new DateTime(finYear + 1, 3, 31));
            // Any successful claim inserts at least the first part, so an empty result always
            // means nothing was saved, even with isMultiplePayment.
            if (saved.Rows.Count > 0)
            {
                // Gives one ID, or two with isMultiplePayment, in part order: the part within the
                // limit first, then the part beyond it.
                return saved.AsEnumerable().Select(row => row.Field<int>("id")).ToArray();
            }
            // This runs after the statement, so it reads the report payment's current state;
            // Scalar gives null when no such row exists, which leads to -1.
            object deleted = Db.Scalar("SELECT isdeleted FROM reportpayment WHERE reportpaymentid = @id", "@id", deduction.ReportPaymentID);
            return new[] { deleted != null && (bool)deleted ? -2 : -1 };
        }
    }
}
