using System;
using System.Collections.Generic;
using Jalsano.Framework;
using Jalsano.Framework.Utils;

namespace Jalsano.TDS.BusinessObjects
{
    public class TaxSections
    {
        public int SectionId { get; set; }
        public string SectionName { get; set; }
        public string ShortDesc { get; set; }
        public string TaxName { get; set; }
        public string Description { get; set; }
    }

    /// <summary>A payee of the branch.</summary>
    public class Deductee
    {
        public int DeducteeID { get; set; }
        public string DeducteeName { get; set; }
        public int SerialNumber { get; set; }
        public string PAN { get; set; }
        public string BankName { get; set; }
        /// <summary>The branch of the deductee's bank.</summary>
        public string BranchName { get; set; }
    }

    /// <summary>A deductee who is not an employee (26Q, 27Q, 27EQ).</summary>
    public class NonEmployee : Deductee
    {
        public bool IsTransporter { get; set; }
        public string PANReference { get; set; }
        public double TaxRate { get; set; }
        public double TaxRateLimit { get; set; }
        public string BenificiaryAccNo { get; set; }
        public string IFSCCode { get; set; }
    }

    /// <summary>A payment that a branch reported (branch input), with its vendor, section and BGL code.</summary>
    public class TDSRate : NonEmployee
    {
        public int ID { get; set; }
        /// <summary>The company branch that reported the payment.</summary>
        public new string BranchName { get; set; }
        public string BranchCode { get; set; }
        public int SectionID { get; set; }
        public string SectionName { get; set; }
        public int BGLCodeID { get; set; }
        public string BGLCode { get; set; }
        public DateTime CreatedOn { get; set; }
        public string BillNumber { get; set; }
        public DateTime BillDate { get; set; }
        public double PaymentAmount { get; set; }
        public double IncludedAmount { get; set; }
        public double TDSMADE { get; set; }
        public double DedAmount { get; set; }
        public int ModeOfPayment { get; set; }
        public double ThresholdLimit { get; set; }
        public double ITRate { get; set; }
        public double CurrentPaymentMade { get; set; }
        public bool MakeTDSFromFirstPayment { get; set; }
        public bool IsThresholdCrossed { get; set; }
        public bool IsConTaxLimitCrossed { get; set; }
        public double ExcludeServiceTax { get; set; }
        public double ServiceTax { get; set; }
        public string STRegNo { get; set; }
    }

    public class Challan
    {
        public int ChallanID { get; set; }
        public int SerialNo { get; set; }
        public string ChallanNo { get; set; }
        public DateTime PaidDate { get; set; }
        public double TotalAmount { get; set; }

        /// <summary>What the page's challan lookup sends to the browser: "challanID|challanNo|dd/MM/yyyy|total".</summary>
        public string FormattedDetails
        {
            get { return ChallanID + "|" + ChallanNo + "|" + PaidDate.ToString("dd/MM/yyyy") + "|" + TotalAmount.ToString("0.00"); }
        }
    }

    public class ChallanDeductionLink
    {
        public int BranchID { get; set; }
        public Challan Challan { get; set; }
        public List<DeductionLink> DeductionLinks { get; set; }
    }

    public class DeductionLink
    {
        public int DeductionLinkID { get; set; }
        public Deduction Deduction { get; set; }
    }

    public class CompanyBranch
    {
        public int ID { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
    }

    /// <summary>The deductor (the branch as the one who deducts) of one return.</summary>
    public class DeductorDetail
    {
        public int StatusID { get; set; }
        public string CategoryCode { get; set; }
    }

    public class DefaultSettings
    {
        public string RoundOff { get; set; }
        public bool EnableReference { get; set; }
        public bool Allow92A92B { get; set; }
        public bool LockQ1 { get; set; }
        public bool LockQ2 { get; set; }
        public bool LockQ3 { get; set; }
        public bool LockQ4 { get; set; }
        public string LockedMonths { get; set; }
    }

    public class UserRoles
    {
        public List<UserFeature> Features { get; set; } = new List<UserFeature>();
    }

    public class UserFeature
    {
        public string FeatureName { get; set; }
        public bool IsAssigned { get; set; }
    }

    public class PartPaymentAmount
    {
        public double IncomeTax { get; set; }
        public double Surcharge { get; set; }
        public double EducationCess { get; set; }
    }

    public class DeductionAmount
    {
        public double TaxDeducted { get; set; }
    }

    public class AutoCompleteParameter
    {
        public AutoCompleteParameterEnum DisplayName { get; set; }
        public string Value { get; set; }
    }

    public enum AutoCompleteParameterEnum
    {
        TDSTDSTypeID,
        TDSQuarterID,
        TDSSectionID
    }

    /// <summary>How a deduction came in.</summary>
    public enum EntryType
    {
        ManualEntry = 1,
        BranchInput = 2,
        Upload = 3,
        Import = 4
    }

    public enum deductionChallanLinkType
    {
        ManualEntry = 1,
        BranchInput = 2,
        Upload = 3,
        Import = 4
    }

    public enum deductionOperation
    {
        Edit,
        Delete
    }

    public enum NonDeductionReasonForForm24
    {
        [HumanReadable("LOWER DEDUCTION/NO DEDUCTION U/S 197")] LowerDeduction = 1,
        [HumanReadable("NO DEDUCTION U/S 197A")] NoDeduction = 2,
        [HumanReadable("DEDUCTION AT HIGHER RATE DUE TO NON-AVAILABILITY OF PAN")] HigherRate = 3
    }

    public enum NonDeductionReasonForForm26
    {
        [HumanReadable("LOWER DEDUCTION/NO DEDUCTION U/S 197")] LowerDeduction = 1,
        [HumanReadable("NO DEDUCTION U/S 197A")] NoDeduction = 2,
        [HumanReadable("DEDUCTION AT HIGHER RATE DUE TO NON-AVAILABILITY OF PAN")] HigherRate = 3,
        [HumanReadable("NO DEDUCTION U/S 194C(6) TRANSPORTER")] Transporter = 4,
        [HumanReadable("THRESHOLD NOT CROSSED")] ThresholdNotCrossed = 5,
        [HumanReadable("LOWER DEDUCTION ON ACCOUNT OF DIVIDEND")] DeductionLowerByDividend = 6,
        [HumanReadable("NO DEDUCTION U/S 194J SOFTWARE")] Software = 7,
        [HumanReadable("NO DEDUCTION ON PAYMENT TO FISCS")] FISCS = 8,
        [HumanReadable("LOWER/NO DEDUCTION U/S 194N")] LowerDeductionDueToBusiness = 9
    }

    public enum NonDeductionReasonForForm27
    {
        [HumanReadable("LOWER DEDUCTION/NO DEDUCTION U/S 197")] LowerDeduction = 1,
        [HumanReadable("NO DEDUCTION U/S 197A")] NoDeduction = 2,
        [HumanReadable("DEDUCTION AT HIGHER RATE DUE TO NON-AVAILABILITY OF PAN")] HigherRate = 3,
        [HumanReadable("NO DEDUCTION ON ACCOUNT OF DTAA")] Treaty = 4,
        [HumanReadable("THRESHOLD NOT CROSSED")] ThresholdNotCrossed = 5
    }

    public enum NonDeductionReasonForForm27E
    {
        [HumanReadable("LOWER COLLECTION U/S 206C(9)")] LowerCollection = 1,
        [HumanReadable("NON COLLECTION U/S 206C(1A)")] NoCollection = 2,
        [HumanReadable("COLLECTION AT HIGHER RATE DUE TO NON-AVAILABILITY OF PAN")] HigherRate = 3
    }
}
