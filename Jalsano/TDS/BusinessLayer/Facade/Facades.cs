using System;
using System.Collections.Generic;
using System.Data;
using Jalsano.Framework;
using Jalsano.TDS.BusinessObjects;

namespace Jalsano.TDS.BusinessLayer.Facade
{
    public class CompanyFacade
    {
        public bool IsBranchZORO(int branchID) 
        {
            return Convert.ToBoolean(Db.Scalar("SELECT iszoro FROM companybranch WHERE branchid = @id", "@id", branchID));
        }

        public bool IsExcludeChallanBranch(int branchID) 
        {
            return Convert.ToBoolean(Db.Scalar("SELECT isexcludechallan FROM companybranch WHERE branchid = @id", "@id", branchID));
        }

        public List<CompanyBranch> GetCompanyBranchesDetail() 
        {
            return Map.List<CompanyBranch>(Db.Table("SELECT branchid AS id, branchcode AS code, branchname AS name FROM companybranch ORDER BY branchid"));
        }

        public CompanyBranch GetCompanyBranch(int branchID) 
        {
            return Map.First<CompanyBranch>(Db.Table("SELECT branchid AS id, branchcode AS code, branchname AS name FROM companybranch WHERE branchid = @id", "@id", branchID));
        }
    }

    public class ChallanFacade
    {
        public bool LockUnlock(int branchID, int formType, int quarter) 
        {
            return Convert.ToInt64(Db.Scalar("SELECT count(*) FROM quarterlock WHERE branchid = @b AND formtype = @f AND quarter = @q",
                "@b", branchID, "@f", formType, "@q", quarter)) > 0;
        }

        public Challan GetChallanDetail(int challanID) 
        {
            return Map.First<Challan>(Db.Table("SELECT challanid, serialno, challanno, paiddate, totalamount FROM challan WHERE challanid = @id", "@id", challanID));
        }

        public Challan GetChallanDetail(int branchID, int formType, int quarter, int sectionID, int challanSerialNo) 
        {
            return Map.First<Challan>(Db.Table(@"SELECT challanid, serialno, challanno, paiddate, totalamount FROM challan
                WHERE branchid = @b AND formtype = @f AND quarter = @q AND sectionid = @s AND serialno = @n",
                "@b", branchID, "@f", formType, "@q", quarter, "@s", sectionID, "@n", challanSerialNo));
        }
    }

    public class ChallanDeductionLinkFacade
    {
        public void UnLink(int linkID) 
        {
            Db.Execute("DELETE FROM challandeductionlink WHERE linkid = @id", "@id", linkID);
        }

        public void Link(ChallanDeductionLink link, int linkID) 
        {
            foreach (DeductionLink deductionLink in link.DeductionLinks)
            {
                Db.Execute("DELETE FROM challandeductionlink WHERE deductionid = @d", "@d", deductionLink.Deduction.DeductionID);
                Db.Execute("INSERT INTO challandeductionlink (challanid, deductionid, branchid) VALUES (@c, @d, @b)",
                    "@c", link.Challan.ChallanID, "@d", deductionLink.Deduction.DeductionID, "@b", link.BranchID);
            }
        }
    }

    public class DeductorFacade
    {
        public int GetDeductorCount(int branchID, int quarter, bool isLumpsum) 
        {
            return Convert.ToInt32(Db.Scalar("SELECT count(*) FROM deductor WHERE branchid = @b AND quarter = @q AND islumpsum = @l",
                "@b", branchID, "@q", quarter, "@l", isLumpsum));
        }

        public DeductorDetail GetDeductorDetail(int branchID, int formType, Quarter quarter) 
        {
            return Map.First<DeductorDetail>(Db.Table("SELECT statusid, categorycode FROM deductor WHERE branchid = @b AND formtype = @f AND quarter = @q",
                "@b", branchID, "@f", formType, "@q", (int)quarter)) ?? new DeductorDetail();
        }

        public void SaveDataAudit(string code, int userID, string text, int branchID) 
        {
            Db.Execute("INSERT INTO dataaudit (code, userid, text, branchid) VALUES (@code, @user, @text, @branch)",
                "@code", code, "@user", userID, "@text", text, "@branch", branchID);
        }
    }

    public class DefaultSettingsFacade
    {
        public DefaultSettings GetDefaultSettings() 
        {
            return Map.First<DefaultSettings>(Db.Table("SELECT * FROM defaultsettings LIMIT 1"));
        }
    }

    public class CommonFacade
    {
        public bool IsEReturnGenerated(int branchID, int formType, int quarter) 
        {
            return Convert.ToInt64(Db.Scalar("SELECT count(*) FROM ereturn WHERE branchid = @b AND formtype = @f AND quarter = @q",
                "@b", branchID, "@f", formType, "@q", quarter)) > 0;
        }
    }

    public class UserRolesFacade
    {
        public UserRoles GetLicences(int userID) 
        {
            return new UserRoles { Features = Map.List<UserFeature>(Db.Table("SELECT featurename, isassigned FROM userfeatures WHERE userid = @u", "@u", userID)) };
        }
    }
}
