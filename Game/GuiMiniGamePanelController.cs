/*
 * Slides the mini-game panel in and out with a TweenPosition on rootPanel, activating
 * containObjects only while it is shown. Start subscribes to GuiEventer events: the panel hides
 * when the store or a popup opens, and the root is deactivated during a mini-game. Update runs
 * only while the panel is shown and hides it on any touch when input has no focus.
 * SetDisableInBriginf locks the colliders and dragging and suppresses these automatic hides.
 */
using UnityEngine;

public class GuiMiniGamePanelController : MonoBehaviour {
	public GameObject[] containObjects;
	public GameObject rootPanel;
	public UISprite background;
	public UIDraggablePanel draggablePanel;
	public UIImageButton leftButton;
	public UIImageButton rightButton;
	
	TweenPosition m_tweenPosition;
	bool m_isDisabled;

	SpringPanel m_springPanel;

	public SpringPanel springPanel{
		get{
			// Looked up lazily; while the component is absent, each access repeats the lookup and
			// returns null.
			if(m_springPanel==null) {
				m_springPanel=draggablePanel.GetComponent<SpringPanel>();
			}
			return m_springPanel;
		}
	}
	void Awake () {
		m_tweenPosition=rootPanel.GetComponent<TweenPosition>();
		// Snaps the panel to the tween's start position, which is where Hide sends it back to.
		rootPanel.transform.localPosition=m_tweenPosition.from;
		m_isDisabled=false;
	}
	
	void Start () {
		foreach(GameObject gameObject in containObjects){
			gameObject.SetActive(false);
		}
		GuiEventer.OnShowStore+=OnShowStore;
		GuiEventer.OnShowPopupWindow+=OnShowPopupWindow;
		GuiEventer.OnToMiniGame+=OnToMiniGame;
		GuiEventer.OnOutMiniGame+=OnOutMiniGame;
		// Update stays off until Show enables it.
		enabled=false;
	}
	
	void Update () {
		bool isTouching=false;
		if(Input.touchCount>0) {
			isTouching=true;
		}
		if(!m_isDisabled && isTouching && !Singleton<InputController>.Instance.isFocus) {
			Hide();
		}
	}
	
	void OnToMiniGame()
	{
		// Hides before deactivating the root, so content and Update are already off for the
		// mini-game.
		Hide();
		rootPanel.SetActive(false);
	}
	void OnOutMiniGame()
	{
		rootPanel.SetActive(true);
	}

	void OnShowStore()
	{
		if(!m_isDisabled) {
			Hide();
		}
	}
	
	void OnShowPopupWindow(GameObject gameObject)
	{
		if(!m_isDisabled){
			Hide();
		}
	}
	/// <summary>
	/// Closes the store first, only when it is not already hidden, then shows this panel.
	/// </summary>
	void OnPressed()
	{
		HideStore();
		Show();
	}
	void HideStore()
	{
		if(!StoreController.Instance.IsHideStore){
			StoreController.Instance.HideStore(true);
		}
	}

	public void Show()
	{
		m_tweenPosition.Play(true);
		foreach(GameObject gameObject in containObjects) {
			gameObject.SetActive(true);
		}
		enabled=true;
		if(GuiEventer.OnShwoMiniGamePanel!=null) {
			GuiEventer.OnShwoMiniGamePanel();
		}
		if(springPanel!=null) {
			springPanel.enabled=true;
		}
	}

	public void Hide()
	{
		m_tweenPosition.Play(false);
		foreach(GameObject gameObject in containObjects) {
			gameObject.SetActive(false);
		}
		enabled=false;
	}
	public void SetDisableInBriginf(bool state)
	{
		m_isDisabled=state;
		if(m_isDisabled) {
			background.collider.enabled=false;
			draggablePanel.enabled=false;
			leftButton.collider.enabled=false;
			rightButton.collider.enabled=false;
		} else {
			background.collider.enabled=true;
			draggablePanel.enabled=true;
			leftButton.collider.enabled=true;
			rightButton.collider.enabled=true;
		}
	}
}
