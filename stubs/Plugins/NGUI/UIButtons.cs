// Stand-in for the NGUI plug-in: button components (UIButton, UIButtonMessage, UIImageButton, UIButtonSound, UIButtonScale).
using UnityEngine;

public class UIButton : MonoBehaviour
{
    public Color pressed = Color.white;
}

public class UIButtonMessage : MonoBehaviour
{
    public GameObject target;
    public string functionName;

    private void OnClick()
    {
        if (!enabled || string.IsNullOrEmpty(functionName))
            return;
        GameObject receiver = target != null ? target : gameObject;
        receiver.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
    }
}

public class UIImageButton : MonoBehaviour
{
    public string normalSprite;
    public string hoverSprite;
    public string pressedSprite;
}

/// <summary>
/// Empty here, so no sound plays; NGUI's UIButtonSound plays its clip on click.
/// </summary>
public class UIButtonSound : MonoBehaviour
{
}

public class UIButtonScale : MonoBehaviour
{
}
