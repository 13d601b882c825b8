/*
 * Shows a floating text tip above a given transform. Its background is sized to the text length,
 * and the tip faces one way or the other by the sign of its world x.
 */
using UnityEngine;
using UnityEngine.UI;

public class EffectTipPopUp : MonoBehaviour {

    Text txtEffectDes;
    Image imgBg;
    Animation ani;
    Vector3 position;
    Vector3 rotation;
	// Use this for initialization
	void Start () {
		
	}

    //初始化数据
    public void InitData()
    {
        txtEffectDes = transform.Find("imgBg/txtEffectDes").GetComponent<Text>();
        imgBg = transform.Find("imgBg").GetComponent<Image>();
        ani = transform.GetComponent<Animation>();
        rotation = new Vector3(0, 180,0);
    }

    public void ShowAlert(string des,Transform parent = null)
    {
        // A null parent only hides the tip; nothing else is set.
        if(parent == null)
        {
            gameObject.SetActive(false);
            return;
        }

        if (ani.isPlaying)
            ani.Stop();
        ani.Play("EffectAni");
        // The tip is placed half the parent's rect height above the parent's pivot position.
        position = new Vector3(parent.position.x, parent.position.y + parent.GetComponent<RectTransform>().rect.height /2, parent.position.z);
        gameObject.SetActive(true);

        txtEffectDes.text = des;

        transform.position = position;
        // Widths scale with character count. Font size 20 and a three-character string give a
        // background of 80 and a text width of 60, leaving one character of margin.
        int width = txtEffectDes.fontSize * (des.Length + 1);
        imgBg.transform.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
        width = txtEffectDes.fontSize * des.Length;
        txtEffectDes.transform.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);

        if(transform.position.x > 0)
        {
            transform.localEulerAngles = rotation;
            // The text gets the same 180-degree turn as its parent, so the two turns cancel and
            // the letters stay unmirrored.
            txtEffectDes.transform.localEulerAngles = rotation;
        }
        else
        {
            transform.localEulerAngles = Vector3.zero;
            txtEffectDes.transform.localEulerAngles = Vector3.zero;
        }

        transform.gameObject.SetActive(true);
    }

    void OnAniOver(AnimationEvent evt)
    {
    }

	// Update is called once per frame
	void Update () {
		
	}
}
