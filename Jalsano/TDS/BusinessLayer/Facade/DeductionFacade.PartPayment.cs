using System;
using System.Collections.Generic;
using System.Data;
using Jalsano.Framework;
using Jalsano.TDS.BusinessObjects;

namespace Jalsano.TDS.BusinessLayer.Facade
{
    public partial class DeductionFacade
    {
        public PartPaymentAmount GetPartPaymentAmount(int branchID, int formType, int quarter, int deductionID, int partPaymentID) { throw new NotImplementedException(); }

        public Deduction GetDeductionDetail(int deductionID) { throw new NotImplementedException(); }

        public bool IsPartPaymentDetailAvailable(int branchID, int formType, int quarter, int partPaymentID) { throw new NotImplementedException(); }

        public bool DeleteDeductionDetail(int deductionID, bool isPartPayment) { throw new NotImplementedException(); }

        public List<Deduction> GetPartPaymentDeductionDetails(int branchID, int formType, int quarter, int partPaymentID) { throw new NotImplementedException(); }
    }
}
