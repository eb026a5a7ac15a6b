using System;
using System.Collections.Generic;
using System.Data;
using Jalsano.Framework;
using Jalsano.TDS.BusinessObjects;

namespace Jalsano.TDS.BusinessLayer.Facade
{
    public partial class TDSRateFacade
    {
        public List<Deduction> GetDeductionDetailForReport(int branchID, int formType, int quarter, string ids, bool isDeductionID) { throw new NotImplementedException(); }
    }
}
