using Jalsano.WebLicense;

namespace Jalsano
{
    /// <summary>
    /// The application-wide state: the product licence that the application loads once.
    /// </summary>
    public class ApplicationHelper
    {
        private static readonly ApplicationHelper current = new ApplicationHelper();

        public static ApplicationHelper Current
        {
            get { return current; }
        }

        public License License { get; private set; }

        private ApplicationHelper()
        {
            License = License.Load();
        }
    }
}
