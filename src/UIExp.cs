using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// UI helpers, callable as UIExp.X(target, ...) or as extension methods.
/// </summary>
public static class UIExp
{
    /// <summary>
    /// Colours of graphics that are shown grey, restored when the grey look is removed.
    /// </summary>
    private static Dictionary<Graphic, Color> grayColors = new Dictionary<Graphic, Color>();

    public static void setText(this Text text, string value)
    {
        text.text = value;
    }

    public static void setText(this Text text, int value)
    {
        text.text = value.ToString();
    }

    public static void setTextColor(this Text text, Color color)
    {
        text.color = color;
    }

    /// <summary>
    /// Shows a graphic grey or restores its colour. A null graphic is ignored.
    /// </summary>
    public static void setGray(this Graphic graphic, bool gray)
    {
        if (graphic == null)
            return;
        Color old;
        bool isGray = grayColors.TryGetValue(graphic, out old);
        if (gray && !isGray)
        {
            grayColors[graphic] = graphic.color;
            graphic.color = new Color(0.5f, 0.5f, 0.5f, graphic.color.a);
        }
        else if (!gray && isGray)
        {
            grayColors.Remove(graphic);
            graphic.color = old;
        }
    }

    /// <summary>
    /// Loads the sprite by name through AtlasMgr, assigns it, then calls onLoaded.
    /// </summary>
    public static void setSprite(this Image img, string spriteName, Action onLoaded = null)
    {
        AtlasMgr.Instance.LoadSprite(spriteName, (Sprite sp) =>
        {
            if (img == null)
                return;
            img.sprite = sp;
            onLoaded?.Invoke();
        });
    }

    /// <summary>
    /// With true the image shows as a flat black silhouette; false restores its normal colour.
    /// </summary>
    public static void SetSolidColor(this Image img, bool solid)
    {
        if (img == null)
            return;
        float a = img.color.a;
        img.color = solid ? new Color(0, 0, 0, a) : new Color(1, 1, 1, a);
    }

    public static void addClick(this Button btn, UnityAction onClick)
    {
        btn.onClick.AddListener(onClick);
    }
}
