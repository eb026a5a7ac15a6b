using System;
using System.Collections.Generic;
using System.Data;
using Jalsano.Framework;
using Jalsano.TDS.BusinessObjects;

namespace Jalsano.TDS.BusinessLayer.Facade
{
    public partial class TDSRateFacade
    {
        public List<TDSRate> GetBranchInputDetailsPaged(int pageIndex, int pageSize, int branchID, int formType, string branchName, string branchCode, string vendorName, string vendorPAN, double amountFrom, double amountTo, string bglCode, DateTime creationDate) { throw new NotImplementedException(); }

        public int GetBranchInputDetailsCount(int branchID, int formType, string branchName, string branchCode, string vendorName, string vendorPAN, double amountFrom, double amountTo, string bglCode, DateTime creationDate) { throw new NotImplementedException(); }

        public DataSet GetSelectPaymentDetail(int reportPaymentID, int finYear, int quarter) { throw new NotImplementedException(); }

        public TDSRate GetBranchInputDetail(int id) { throw new NotImplementedException(); }

        public int GetRelatedDeductionsCount(int branchID, int formType, int deducteeID, int sectionID, int reportPaymentID) { throw new NotImplementedException(); }
    }
}
