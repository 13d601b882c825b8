using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
public class BatterTip : MonoBehaviour
{
    public List<Sprite> lines;
    public List<Sprite> linebgs;
    public List<Font> fonts;
    public List<int> audioClips;
    public Text txtNumber;
    public Text txtAdd;
    public Text txtBnumber;
    public Image line1;
    public Image line2;
    public Image line3;
    public Image lineBg;
    public void Play(int gold)
    {
        int batterNum = Singleton<MissionComponent>.Instance.BatterNum.Value;
        // The combo count picks one of four styles in a cycle. It is clamped when fewer than four
        // sprites are set. Example: batterNum 5 gives index 2.
        int index = (batterNum + 1) % 4;
        if (index >= lines.Count)
        {
            index = lines.Count - 1;
        }
        Sprite line = lines[index];
        line1.sprite = line;
        line2.sprite = line;
        line3.sprite = line;
        lineBg.sprite = linebgs[index];
        Font font = fonts[index];
        txtNumber.font = font;
        UIExp.setText(txtNumber, batterNum);
        UIExp.setText(txtBnumber, batterNum);
        UIExp.setText(txtAdd, gold);
        SingletonMono<SoundMgr>.Instance.PlaySound(audioClips[index]);

    }

    public void OnPlayEnd()
    {
        Singleton<ResMgr>.Instance.RecycleObj(gameObject);
    }
}
