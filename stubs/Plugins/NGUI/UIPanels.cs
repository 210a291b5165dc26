// Stand-in for the NGUI plug-in: panel and layout components (UIDraggablePanel, SpringPanel, UIGrid, UISlider).
using UnityEngine;

public class UIDraggablePanel : MonoBehaviour
{
}

public class SpringPanel : MonoBehaviour
{
}

public class UIGrid : MonoBehaviour
{
}

public class UISlider : MonoBehaviour
{
    public float sliderValue = 1f;
}
