// Stand-in for the NGUI plug-in: widgets (UIWidget, UILabel, UISprite, UITexture) that only hold their values.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
    public int depth;
}

public class UILabel : UIWidget
{
    public string text = string.Empty;
}

public class UISprite : UIWidget
{
    public string spriteName;

    // No atlas here: the pixel size is whatever the scene put in localScale (x, y); z becomes 1.
    public void MakePixelPerfect()
    {
        Vector3 scale = transform.localScale;
        transform.localScale = new Vector3(scale.x, scale.y, 1f);
    }
}

public class UITexture : UIWidget
{
    private Material m_material;

    public Material material
    {
        get
        {
            if (m_material == null)
                m_material = new Material();
            return m_material;
        }
        set { m_material = value; }
    }
}
