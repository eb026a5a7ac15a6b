/*
 * Integer codes for the return forms and quarters that deduction rows store; Quarter members carry
 * the short labels that lists show.
 */
using Jalsano.Framework.Utils;

namespace Jalsano.Framework
{
    /// <summary>The TDS/TCS return forms.</summary>
    public enum FormType
    {
        Form24 = 1,
        Form26 = 2,
        Form27 = 3,
        Form27E = 4
    }

    public enum Quarter
    {
        [HumanReadable("Q1")] Quarter1 = 1,
        [HumanReadable("Q2")] Quarter2 = 2,
        [HumanReadable("Q3")] Quarter3 = 3,
        [HumanReadable("Q4")] Quarter4 = 4
    }
}
