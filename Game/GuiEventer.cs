/*
 * Static delegate fields used as global UI events. Listeners subscribe with +=, and a raiser must
 * check for null first, because a delegate with no subscribers is null.
 */
using UnityEngine;

public class GuiEventer : MonoBehaviour {
	public delegate void OnShowStoreDelegate();
	public delegate void OnShwoPopupWindowDelegate(GameObject gameObject);
	public delegate void OnShowMiniGamePanelDelegate();
	public delegate void OnToMiniGameDelegate();
	public delegate void OnOutMiniGameDelegate();

	static public OnShwoPopupWindowDelegate OnShowPopupWindow;
	static public OnShowStoreDelegate OnShowStore;
	static public OnShowMiniGamePanelDelegate OnShwoMiniGamePanel;
	static public OnToMiniGameDelegate OnToMiniGame;
	static public OnOutMiniGameDelegate OnOutMiniGame;
}
