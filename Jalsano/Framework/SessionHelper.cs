/*
 * Builds, once per web session, the user, branch and financial year that pages work with, and
 * caches the result in session state under "SessionHelper"; later reads return the cached object.
 * The first read takes the login name, branch code and year from SignIn, loads the user and branch
 * rows through Db and fails if either row is missing.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Web;
using Jalsano.TDS.BusinessObjects;

namespace Jalsano.Framework
{
    /// <summary>What the signed-in user works on: user, branch and financial year, kept in the session.</summary>
    public class SessionHelper
    {
        public int SelectedBranchID { get; set; }
        public int ParentBranchID { get; set; }
        public string BranchName { get; set; }
        public string FinYear { get; set; }
        /// <summary>
        /// Gives 0 when FinYear is null or not a whole number.
        /// </summary>
        public int FinancialYear { get { return Common.ConvertToInt(FinYear); } }
        public AuthenticationService AuthenticationService { get; set; }
        /// <summary>
        /// Created with each instance, so the list is never null, though it starts empty.
        /// </summary>
        public List<AutoCompleteParameter> AutoCompleteParameterList { get; } = new List<AutoCompleteParameter>();

        /// <summary>
        /// Sign-in stand-in: the login screen is part of the larger program, so a new session is signed in as the
        /// user, branch and financial year that web.config names (SignInUser, SignInBranch, SignInFinYear).
        /// </summary>
        public static Func<string[]> SignIn = () => new[]
        {
            ConfigurationManager.AppSettings["SignInUser"], ConfigurationManager.AppSettings["SignInBranch"],
            ConfigurationManager.AppSettings["SignInFinYear"]
        };

        public static SessionHelper Current
        {
            get
            {
                // Needs a request that has session state, because HttpContext.Current is null
                // outside a request.
                var session = HttpContext.Current.Session;
                var current = session["SessionHelper"] as SessionHelper;
                if (current == null)
                {
                    // SignIn is an assignable static delegate, so another source can supply the
                    // values. It must return at least three, in this order: login name, branch
                    // code, financial year.
                    string[] signIn = SignIn();
                    current = Load(signIn[0], signIn[1], signIn[2]);
                    session["SessionHelper"] = current;
                    // The theme is copied into the session only with this first load.
                    session["SelectTheme"] = ConfigurationManager.AppSettings["SelectTheme"];
                }
                return current;
            }
        }

        private static SessionHelper Load(string loginName, string branchCode, string finYear)
        {
            DataTable user = Db.Table("SELECT userid, issuperadmin, isbranchadmin, isactive FROM users WHERE loginname = @login", "@login", loginName);
            // COALESCE makes a branch without a parent its own parent, so ParentBranchID always
            // has a value.
            DataTable branch = Db.Table("SELECT branchid, branchname, COALESCE(parentbranchid, branchid) AS parentbranchid FROM companybranch WHERE branchcode = @code", "@code", branchCode);
            if (user.Rows.Count == 0 || branch.Rows.Count == 0)
            {
                // Nothing is cached when this throws, so the next read of Current tries the load
                // again.
                throw new InvalidOperationException("The sign-in user or branch named in web.config is not in the database.");
            }
            // Only the first matching row of each table is used, and the bool casts need non-null
            // flag columns.
            return new SessionHelper
            {
                SelectedBranchID = Convert.ToInt32(branch.Rows[0]["branchid"]),
                ParentBranchID = Convert.ToInt32(branch.Rows[0]["parentbranchid"]),
                BranchName = Convert.ToString(branch.Rows[0]["branchname"]),
                FinYear = finYear,
                AuthenticationService = new AuthenticationService
                {
                    AuthenticatedUser = new AuthenticatedUser
                    {
                        UserID = Convert.ToInt32(user.Rows[0]["userid"]),
                        IsSuperAdmin = (bool)user.Rows[0]["issuperadmin"],
                        IsBranchAdmin = (bool)user.Rows[0]["isbranchadmin"],
                        IsActive = (bool)user.Rows[0]["isactive"]
                    }
                }
            };
        }
    }

    public class AuthenticationService
    {
        public AuthenticatedUser AuthenticatedUser { get; set; }
    }

    public class AuthenticatedUser
    {
        public int UserID { get; set; }
        public bool IsSuperAdmin { get; set; }
        public bool IsBranchAdmin { get; set; }
        public bool IsActive { get; set; }
    }
}
