using System;
using System.Collections.Generic;
using System.Data;
using Jalsano.Framework;
using Jalsano.TDS.BusinessObjects;

namespace Jalsano.TDS.BusinessLayer.Facade
{
    public partial class DeductionFacade
    {
        public Deduction GetDeductionDetailOnPartPaymentID(int branchID, int formType, int quarter, int partPaymentID) { throw new NotImplementedException(); }

        public bool DeleteDeductionDetail(int branchID, int formType, int quarter, int partPaymentID, bool isPartPayment) { throw new NotImplementedException(); }

        public bool DeleteDeductionDetails(int deductionID, bool isPartPayment) { throw new NotImplementedException(); }

        public bool IsDeductionUsed(int partPaymentID, int branchID, int formType, int quarter) { throw new NotImplementedException(); }

        public int CheckForTransfer(int branchID, int formType, int quarter, int partPaymentID) { throw new NotImplementedException(); }
    }

    public class F005_ImportFacade
    {
        public bool CheckEntryType(int branchID, int formType, int quarter, int partPaymentID) { throw new NotImplementedException(); }
    }
}
