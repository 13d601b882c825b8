/*
 * Pooled alert text that plays a one-shot animation and returns itself to UIUtils.alertPool when
 * the attached clip callback fires.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlertTipPopUp : MonoBehaviour {

    Text txtAlertDes;
    Animation ani;
    ClipEventAttach clipEventAttach;
	// Use this for initialization
	void Start () {
		
	}

    //初始化数据
    public void InitData()
    {
        // Must run before ShowAlert, which uses the cached text and animation references.
        txtAlertDes = transform.Find("txtAlertDes").GetComponent<Text>();
        ani = transform.GetComponent<Animation>();
        clipEventAttach = transform.GetComponent<ClipEventAttach>();
        clipEventAttach.SetEventBack(OnAniOver);
    }

    public void ShowAlert(string des)
    {
        txtAlertDes.text = des;
        ani.Play("AlertAni");
        transform.gameObject.SetActive(true);
    }

    void OnAniOver(AnimationEvent evt)
    {
        transform.gameObject.SetActive(false);
        // Position is reset before the object goes back to the pool, so the next use starts from
        // the origin.
        transform.localPosition = Vector3.zero;
        UIUtils.alertPool.Add(transform.gameObject);
    }

	// Update is called once per frame
	void Update () {
		
	}
}
