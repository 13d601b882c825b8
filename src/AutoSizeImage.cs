using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Loads a sprite by name into the Image on this object and gives it the sprite's native size.
/// </summary>
public class AutoSizeImage : MonoBehaviour
{
    public void SetSprite(string spriteName)
    {
        Image img = GetComponent<Image>();
        AtlasMgr.Instance.LoadSprite(spriteName, (Sprite sp) =>
        {
            if (img == null)
                return;
            img.sprite = sp;
            img.SetNativeSize();
        });
    }
}
