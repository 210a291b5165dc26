/*
 * Sets InputController focus while the pointer is over or pressing this widget. A held press keeps
 * focus when the pointer leaves, and a release clears focus 0.1 s later.
 */
using UnityEngine;

public class GuiUpdateFocus : MonoBehaviour 
{
    public bool isTap;
    
	void Awake () 
    {
        isTap = false;
    }
    
    void OnHover (bool isOver)
	{
		if (isOver)
			InputController.Instance.isFocus = true;
        else
        {
            if (!isTap)
			    InputController.Instance.isFocus = false;
        }
	}

	void OnPress (bool isDown)
	{       
        if (isDown)
        {
            isTap = true;
        }
        else    
        {
            isTap = false;
            Invoke("OutFocus", 0.1f);
        }
	}
    
    void OutFocus ()
    {
        InputController.Instance.isFocus = false;
    }
}
