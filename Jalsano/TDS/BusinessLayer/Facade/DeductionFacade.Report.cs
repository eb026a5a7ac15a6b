using System;
using System.Collections.Generic;
using System.Data;
using Jalsano.Framework;
using Jalsano.TDS.BusinessObjects;

namespace Jalsano.TDS.BusinessLayer.Facade
{
    public partial class DeductionFacade
    {
        public bool IsFlatFileGenerated(int branchID, int formType, int quarter, DateTime date) { throw new NotImplementedException(); }

        public DataSet GetDailyReportOnPayment(int branchID, int formType, int quarter, DateTime date, short reportType) { throw new NotImplementedException(); }

        public void UpdateGenerateStatus(string deductionIDs) { throw new NotImplementedException(); }
    }
}
