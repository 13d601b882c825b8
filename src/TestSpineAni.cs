/*
 * Lists the field names of AniName, lowercased, in a Dropdown and plays the chosen name through
 * AniControl with no callback.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public class TestSpineAni : MonoBehaviour
{
    public GameObject handle;
    public Dropdown dropdown;
    private AniControl aniControl;

    void Start()
    {
        aniControl = new AniControl();
        aniControl.Init(handle);
        AniName aniName = new AniName();
        List<Dropdown.OptionData> dropdownItems = new List<Dropdown.OptionData>();
        // GetFields with no flags returns public fields, both instance and static, in no
        // guaranteed order.
        FieldInfo[] fields = aniName.GetType().GetFields();
        for (int i = 0; i < fields.Length; i++)
        {
            Dropdown.OptionData item = new Dropdown.OptionData();
            item.text = fields[i].Name.ToLower();
            dropdownItems.Add(item);
        }
        dropdown.options = dropdownItems;
        dropdown.onValueChanged.AddListener(PlayAni);
    }

    public void PlayAni(int index)
    {
        // Plays by the lowercased option text.
        aniControl.Play(dropdown.options[index].text, null);
    }
}
