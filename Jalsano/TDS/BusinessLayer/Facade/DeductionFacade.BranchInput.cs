using System;
using System.Collections.Generic;
using System.Data;
using Jalsano.Framework;
using Jalsano.TDS.BusinessObjects;

namespace Jalsano.TDS.BusinessLayer.Facade
{
    public partial class DeductionFacade
    {
        public int[] SaveDeductionDetail(Deduction deduction, double paymentMade, double rate, double rateAmount, double excludeST, double serviceTax, int nonDeductionReason, DateTime taxDeductedDate, int finYear, bool secondIncluded, bool isMultiplePayment, double secondSurchargeRate, double secondSurcharge, double secondCessRate, double secondCess, double secondTaxDeducted, double secondTaxDeductedRate) { throw new NotImplementedException(); }
    }
}
