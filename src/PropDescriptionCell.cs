/*
 * Scroll cell that shows one entry of the item config table: its name, its description, and an
 * icon that is either a sprite or a prefab instance under the icon image.
 */
using UnityEngine;
using UnityEngine.UI;

public class PropDescriptionCell : ZScrollCell
{
    private Image imgIcon;
    private Text txtName;
    private Text txtDes;
    protected override void CacheComponents()
    {
        base.CacheComponents();
        imgIcon = this.transform.Find("imgIcon").GetComponent<Image>();
        txtName = this.transform.Find("txtName").GetComponent<Text>();
        txtDes = this.transform.Find("txtDes").GetComponent<Text>();
    }
    public override void OnShow(int idx)
    {
        base.OnShow(idx);

        ItemConf[] datas = Singleton<ItemConfMgr>.Instance.GetAllModel();
        // idx indexes straight into GetAllModel, so it must be below the table's length, which
        // PropDescriptionWin uses as the cell count.
        ItemConf itemConf = datas[idx];

        // Cells are reused for other rows, so both branches recycle prefabs left under the icon. A
        // prefab icon also disables the Image, so only the instance is drawn.
        if (itemConf.icon.Contains("_Prefab") == true)
        {
        

            int childCoutN = imgIcon.transform.childCount;
            for (int i = 0; i < childCoutN; i++)
            {
                Singleton<ResMgr>.Instance.RecycleObj(imgIcon.transform.GetChild(i).gameObject);
            }

            Singleton<ResMgr>.Instance.InstantiateAsync(itemConf.icon, (obj) => {
                
                obj.transform.localPosition = Vector3.zero;

            }, imgIcon.transform, false);

             imgIcon.enabled = false; 

        }
        else {
            imgIcon.enabled = true;

            UIExp.setSprite(imgIcon, itemConf.icon, () => {
                imgIcon.SetNativeSize();
            }) ;

            int childCoutN = imgIcon.transform.childCount;
            for (int i = 0; i < childCoutN; i++)
            {
                Singleton<ResMgr>.Instance.RecycleObj(imgIcon.transform.GetChild(i).gameObject);
            }
        }



        txtName.text = datas[idx].Name;
        txtDes.text = datas[idx].Des;
    }
}
