/*
 * Shows one plot of the selected role. A completed plot shows its name and takes clicks; any other
 * shows a lock with its button disabled. A click stores the plot id in IllustratedComponent and
 * then dispatches OnSelectPlot, which IllustratedWin handles by opening the dialogue view.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class IllustratedPloteCell : ZScrollCell
{
    private Image imgLock;
    private Text txtPloteName;
    private Button btnOk;
    private int plotId;
    protected override void CacheComponents()
    {
        base.CacheComponents();
        imgLock = transform.Find("imgLock").GetComponent<Image>();
        txtPloteName = transform.Find("txtPloteName").GetComponent<Text>();
        btnOk = transform.Find("btnOk").GetComponent<Button>();
        btnOk.onClick.AddListener(OnClickOk);
    }

    public override void OnShow(int idx)
    {
        base.OnShow(idx);
        List<int> plots = Singleton<PlotComponent>.Instance.GetPlotsList(Singleton<IllustratedComponent>.Instance.selectRoleId);
        plotId = plots[idx];
        PlotConf plotInfo = Singleton<PlotConfMgr>.Instance.GetModel(plotId);

        if (Singleton<PlotComponent>.Instance.PlotComplated(plotId))
        {
            btnOk.enabled = true;
            txtPloteName.text = plotInfo.Name;
            txtPloteName.gameObject.SetActive(true);
            imgLock.gameObject.SetActive(false);
        }
        else
        {
            // Disabling the Button component stops clicks; the name text is left unset for a
            // locked plot.
            btnOk.enabled = false;
            txtPloteName.gameObject.SetActive(false);
            imgLock.gameObject.SetActive(true);
        }
    }

    private void OnClickOk()
    {
        // The id is stored before dispatching because listeners read selectplotId.
        Singleton<IllustratedComponent>.Instance.OnSelectPlotId(plotId);
        Singleton<EvtManager>.Instance.DispatchEvent(EvtName.OnSelectPlot);
    }
}
