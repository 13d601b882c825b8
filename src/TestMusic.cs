/*
 * Fills a Dropdown with sound config names and plays the chosen sound's id through SoundMgr; every
 * log message is also appended to txtText.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(SoundMgr))]
public class TestMusic : MonoBehaviour
{
    private Dropdown dropdown;
    private SoundConf[] soundConfs;
    public Text txtText;
    void Start()
    {
        dropdown = GetComponent<Dropdown>();
        List<Dropdown.OptionData> dropdownItems = new List<Dropdown.OptionData>();
        soundConfs = Singleton<SoundConfMgr>.Instance.GetAllModel();
        for (int i = 0; i < soundConfs.Length; i++)
        {
            Dropdown.OptionData item = new Dropdown.OptionData();
            // Options follow the order of soundConfs, so the chosen index maps straight back to
            // its config.
            item.text = soundConfs[i].name;
            dropdownItems.Add(item);
        }
        dropdown.options = dropdownItems;
        dropdown.onValueChanged.AddListener(PlayMusic);

        // Removed again in OnDestroy, so it stops firing once this object is destroyed.
        Application.logMessageReceived += Logs;
    }

    void OnDestroy()
    {
        Application.logMessageReceived -= Logs;
    }

    void PlayMusic(int index)
    {
        SingletonMono<SoundMgr>.Instance.PlaySound(soundConfs[index].id);
    }

    void Logs(string condition, string stackTrace, LogType type)
    {
        // Each message adds a line, so the text keeps growing while the object lives.
        UIExp.setText(txtText, txtText.text + "\n" + condition);
    }
}
