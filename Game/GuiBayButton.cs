/*
 * Runs a store button that is either bought or for sale. It shows the caption and price on two
 * NGUI labels and keeps the bought state in PlayerPrefs under the button's name. A subclass calls
 * Init once. Init finds the "Caption" and "Price" children, places them from StoreController
 * settings and then assigns isBought. The isBought setter rewrites both labels and calls the
 * OnChangeState hook. ViewCalculateScale later sets and shrinks the preview sprite, and refreshes
 * the same labels from the current state.
 */
using UnityEngine;
using System;
public class GuiBayButton : MonoBehaviour {
	public string name;
	/// <summary>
	/// Held as text: the isBought setter shows it unchanged, while ViewCalculateScale appends "$".
	/// </summary>
	public string price=0.ToString();
	public float scale;
    public TypeWord typeWord;
    UILabel labelCaption;
    UILabel labelPrice;

	bool m_isBought;
	public bool m_isFree;

	public bool IsEnabled{
		get{return m_isEnabled;}
		set{m_isEnabled=value;}
	}
	bool m_isEnabled;

	/// <summary>
	/// Every assignment rewrites the labels and calls OnChangeState, even when the value is
	/// unchanged. Setting true also stores 1 under the name key, so the purchase is restored by a
	/// later Init; setting false leaves the stored value alone.
	/// </summary>
	public bool isBought{
		set{
			m_isBought=value;
			if(m_isBought) {
                string button = name.ToLower();
				if(labelCaption!=null) {
					switch (typeWord) {
                        case TypeWord.TW_UPPER:
                            button = button.ToUpper();
                            break;
                        case TypeWord.TW_LOWER:
                            button = button.ToLower();
                            break;
                        case TypeWord.TW_CAPITAL:
                            button = Utils.ConvertCapitalWord(button);
						    break;
					}
                    labelCaption.text = button;
				}
				if(labelPrice!=null) {
					labelPrice.text=string.Empty;
				}
				PlayerPrefs.SetInt(name,1);
			} else {
				if(labelCaption!=null) {
					string button=("Buy " + name.ToLower());
					switch (typeWord) {
					case TypeWord.TW_UPPER:
						button=button.ToUpper();
						break;
					case TypeWord.TW_LOWER:
						button=button.ToLower();
						break;
						case TypeWord.TW_CAPITAL:
						button="Buy " + Utils.ConvertCapitalWord(name);
						break;
					}
					labelCaption.text=button;
				} 
				if(labelPrice!=null) {
					labelPrice.text=price.ToString();
				}
			}
			OnChangeState(m_isBought);
		}
		get{
			return m_isBought;
		}
	}
	protected void Init(string price, Vector3 scalePrice, Vector3 PricePosition)
	{
		enabled=true;
		this.price=price;
		GameObject go = Utils.GetChildByName(gameObject,"Caption",true);
        labelCaption = go.GetComponent<UILabel>();
		go.transform.localScale=StoreController.Instance.scaleCaption;
		
		go = Utils.GetChildByName(gameObject,"Price",true);
        labelPrice = go.GetComponent<UILabel>();
        labelPrice.depth = 4;
		// A missing key reads as 0, meaning not bought; m_isFree overrides this to bought.
		int tempIsBought=PlayerPrefs.GetInt(name,0);
		if(m_isFree) {
			tempIsBought=1;
		}
		
		go.transform.localScale=scalePrice;
		go.transform.localPosition=PricePosition;

		labelCaption.transform.localPosition = StoreController.Instance.posCaption;
		// typeWord is taken from the store before isBought is assigned below, so the caption
		// casing follows StoreController rather than the inspector value.
		typeWord=StoreController.Instance.typeWordCaption;

		if(tempIsBought==0) {
			isBought=false;
		} else {
			isBought=true;
		}
		IsEnabled=true;
	}
	protected void ViewCalculateScale(string spriteName)
	{
        UISprite viewSprite = null;
		GameObject childObject=Utils.GetChildByName(gameObject,"View",true);
		if(childObject!=null) {
            viewSprite = childObject.GetComponent<UISprite>();
		}
		
		if(viewSprite) {
			viewSprite.spriteName = spriteName;
			viewSprite.MakePixelPerfect();
			// With scale 0 the pixel-perfect size is kept. Otherwise each side loses a delta times
			// scale percent; the delta is 100, plus a RelPrecent term for the longer side. For
			// example, a 100 by 100 sprite with scale 10 loses 10 on each axis and becomes 90 by
			// 90.
			if(scale!=0) {
				Vector2 size=(Vector2)viewSprite.transform.localScale;
				float deltaX=100f;
				float deltaY=100f;
				if(size.x>size.y) {
					deltaX+=Utils.RelPrecent(size.y,size.x);
				} else if(size.x<size.y) {
					deltaY+=Utils.RelPrecent(size.x,size.y);
				}
				size.x-=deltaX*scale*0.01f;
				size.y-=deltaY*scale*0.01f;
				viewSprite.transform.localScale=size;
			}
		}
		childObject=Utils.GetChildByName(gameObject,"Caption",true);
		if(childObject!=null) {
            UILabel captionLabel = childObject.GetComponent<UILabel>();
			if(captionLabel!=null) {
				string boughtText=name;
				string buyText="buy " + name;
				switch (typeWord) {
				case TypeWord.TW_UPPER:
					boughtText=boughtText.ToUpper();
					buyText=buyText.ToUpper();
					break;
				case TypeWord.TW_LOWER:
					boughtText=boughtText.ToLower();
					buyText=buyText.ToLower();
					break;
					case TypeWord.TW_CAPITAL:
					boughtText=Utils.ConvertCapitalWord(name);
					buyText="Buy " + Utils.ConvertCapitalWord(name);
					break;
				}
				if(isBought) {
					captionLabel.text=boughtText;
				} else {
					captionLabel.text=buyText;
				}
			}
		}
		childObject=Utils.GetChildByName(gameObject,"Price",true);
		if(childObject!=null) {
            UILabel priceLabel = childObject.GetComponent<UILabel>();
			if(priceLabel!=null) {
				if(!isBought) {
					priceLabel.text=price+"$";
				} else {
					priceLabel.text=string.Empty;
				}
			}
		}
	}

	/// <summary>
	/// Hook for subclasses, called at the end of the isBought setter after the labels change; the
	/// base does nothing.
	/// </summary>
	public virtual void OnChangeState(bool isBought)
	{

	}
	
	/// <summary>
	/// Does nothing while IsEnabled is false or there is no collider; otherwise it changes only the
	/// collider's enabled flag.
	/// </summary>
	public void SetEnabled(bool val){
		if(IsEnabled&&collider){
			collider.enabled=val;
		}
    }
    public enum TypeWord { TW_LOWER, TW_UPPER, TW_CAPITAL }
}
