// Stand-in for the NGUI plug-in: the UI camera that turns touches on its colliders into OnPress/OnHover/OnClick messages.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    // Object pressed by each finger (null when the touch began on nothing).
    private Dictionary<int, GameObject> m_pressed = new Dictionary<int, GameObject>();

    public static UICamera FindCameraForLayer(int layer)
    {
        int bit = 1 << layer;
        foreach (UICamera uiCamera in FindObjectsOfType(typeof(UICamera)))
        {
            if (uiCamera.enabled && uiCamera.camera != null && (uiCamera.camera.cullingMask & bit) != 0)
                return uiCamera;
        }
        return null;
    }

    private GameObject Raycast(Vector2 position)
    {
        Camera cam = camera;
        if (cam == null)
            return null;
        RaycastHit hit;
        if (Physics.Raycast(cam.ScreenPointToRay(position), out hit, 1000f, cam.cullingMask))
            return hit.collider.gameObject;
        return null;
    }

    /// <summary>
    /// Only Input.touches are read, with no mouse and no OnDrag or OnSelect messages, unlike NGUI's
    /// UICamera; OnClick is sent when the release ray hits the object that was pressed.
    /// </summary>
    private void Update()
    {
        foreach (Touch touch in Input.touches)
        {
            if (touch.phase == TouchPhase.Began)
            {
                if (m_pressed.ContainsKey(touch.fingerId))
                    continue;
                GameObject go = Raycast(touch.position);
                m_pressed[touch.fingerId] = go;
                if (go != null)
                {
                    go.SendMessage("OnHover", true, SendMessageOptions.DontRequireReceiver);
                    go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
                }
            }
            else if (touch.phase == TouchPhase.Ended)
            {
                GameObject go;
                if (!m_pressed.TryGetValue(touch.fingerId, out go))
                    continue;
                m_pressed.Remove(touch.fingerId);
                if (go == null)
                    continue;
                bool isClick = Raycast(touch.position) == go;
                go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
                go.SendMessage("OnHover", false, SendMessageOptions.DontRequireReceiver);
                if (isClick && go != null)
                    go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
