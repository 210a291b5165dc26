/*
 * One tab in a tab bar. Clicking asks the GuiTabController on the parent to select it. Activating
 * or deactivating shows or hides root together with any GuiTabController on root, which allows
 * nested tabs. The UIButtons under root are gathered once, on first access.
 */
using UnityEngine;

public class GuiTab : MonoBehaviour 
{
	public GameObject root;
	public UIGrid grid;
    
	private GuiTabController m_tabController;
	private GuiTabController m_rootTabController;
	private bool m_isEnabled;
	private UIButton[] m_buttons;
	
	public bool IsEnabled
	{
		get {return m_isEnabled;}
		set {m_isEnabled = value;}
	}
	
	public UIButton[] buttons
	{
		get
		{
	        // The first access collects the buttons and gives each one the store's pressed colour.
	        // The foreach reads the property again, but m_buttons is already set by then, so it
	        // does not recurse.
	        if (m_buttons == null)
		    {
			    m_buttons = root.GetComponentsInChildren<UIButton>();
			
			    foreach (UIButton button in buttons)
				    button.pressed = Singleton<StoreController>.Instance.buttonPressedColor;             
		    }
			
			return m_buttons;
		}
	}
	
    protected void Start () 
	{
		m_tabController = transform.parent.GetComponent<GuiTabController>();
		m_rootTabController = root.GetComponent<GuiTabController>();
		
		IsEnabled = true;		
	}
	
	void Update () 
	{
	}
	
	public virtual void Activate()
	{
		root.SetActive(true);
		root.SetActiveRecursively(true);	
		
		if (m_rootTabController)
			m_rootTabController.Activate();
        
		// Reading buttons after root is activated means the first lookup runs while root's
		// children are active.
		UIButton[] btns = buttons;
	}
	
	public virtual void Deactivate()
	{
		root.SetActive(false);
		root.SetActiveRecursively(false);
		
		if (m_rootTabController)
			m_rootTabController.Deactivate();
	}
	
	private void OnClick()
	{
		m_tabController.SelectTab(this);
	}
    
    public void SetEnabled(bool val)
    {
        // SetEnabled and SetEnabledRootButton do nothing while IsEnabled is false.
        if (m_isEnabled)
        {
            if (collider)
            	collider.enabled = val;
        
        	UIButton[] btns = buttons;
        	if (btns != null && btns.Length > 0)
        	{
        	    foreach(UIButton button in btns)
        	        button.collider.enabled = val;
        	}
        }
    }
    
    public void SetEnabledRootButton(bool val)
    {
        if (m_isEnabled)
        {
            if (collider)
                collider.enabled = val;
        }
    }
}
