using System.Web.UI;
using System.Web.UI.WebControls;

/// <summary>
/// Master page of the site (web/SaralTDS.master). It holds the form, the ScriptManager and the page
/// heading; pages set the heading through <see cref="PanelHeader"/>, which the label keeps across postbacks.
/// </summary>
public class SaralTDS : MasterPage
{
    protected Label lblPanelHeader;

    public string PanelHeader
    {
        get { return lblPanelHeader.Text; }
        set { lblPanelHeader.Text = value; }
    }
}
