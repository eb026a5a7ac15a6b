using System.Web.UI;
using System.Web.UI.WebControls;

/// <summary>
/// Master page of the site (web/SaralTDS.master). It holds the form, the ScriptManager and the page
/// heading; pages set the heading through <see cref="PanelHeader"/>.
/// </summary>
public class SaralTDS : MasterPage
{
    protected Label lblPanelHeader;

    /// <summary>The heading shown above the page's content. It is kept in the label's view state, so
    /// a value set on the first request stays on postbacks.</summary>
    public string PanelHeader
    {
        get { return lblPanelHeader != null ? lblPanelHeader.Text : (string)ViewState["PanelHeader"]; }
        set
        {
            if (lblPanelHeader != null)
                lblPanelHeader.Text = value;
            else
                ViewState["PanelHeader"] = value;
        }
    }
}
