using System.Collections.Generic;

namespace Jalsano.WebLicense
{
    /// <summary>The features that the product licence grants or refuses.</summary>
    public enum Access
    {
        ABConcept, ADD_INFO, ADD_INFO_WITH_BANKADROLE, AccountNo, Advanced_27EQ_13A_Form, Advanced_28AS_Reconciliation,
        Advanced_AutoGenChallan, Advanced_IncomeTaxChallan, Advanced_TDSChallan, Budgeting, CITI_BANK_CUSTOMIZATION,
        CanAdministerDeductions, DEDUCTION_AMENDMENT, DeductionTransfer, Form12BA, Form16, Form16A, Form16BranchInput,
        GalvetroBank, INTUIT_FEATURE, IsABCBS, IsACCMaintained, IsFENNORIX, IsFENNORIXConcept, IsReportingBranch,
        IsSPBMaintained, IsUCOBANKCBS, IsVALLARA, ModuleWritetoAutoCplusdbf, PREVENT_ACCD_DELETION, Print, Quarter,
        QuavaroBank, SENIOR_CITIZEN, ShowAccountNo, UPLOAD_SERVER_XLS, Vendors, ViewLowerHierarchy, ZORoAllTransaction
    }

    /// <summary>
    /// The product licence: for each financial year, the features its key grants. The key is issued by the
    /// product's maker and is not part of this code, so the licence this application loads grants nothing and
    /// every feature is refused.
    /// </summary>
    public class License
    {
        private readonly Dictionary<int, Feature> features = new Dictionary<int, Feature>();

        public static License Load()
        {
            return new License();
        }

        public IndexedFeatures Features
        {
            get { return new IndexedFeatures(this); }
        }

        public class IndexedFeatures
        {
            private readonly License license;

            internal IndexedFeatures(License license)
            {
                this.license = license;
            }

            public Feature this[int financialYear]
            {
                get
                {
                    lock (license.features)
                    {
                        Feature feature;
                        if (!license.features.TryGetValue(financialYear, out feature))
                        {
                            feature = new Feature();
                            license.features[financialYear] = feature;
                        }
                        return feature;
                    }
                }
            }
        }
    }

    /// <summary>The features of one financial year.</summary>
    public class Feature
    {
        public AccessControlList AccessControls { get; } = new AccessControlList();
    }

    public class AccessControlList
    {
        private readonly HashSet<Access> granted = new HashSet<Access>();

        public bool this[Access access]
        {
            get { lock (granted) { return granted.Contains(access); } }
            set { lock (granted) { if (value) granted.Add(access); else granted.Remove(access); } }
        }
    }
}
