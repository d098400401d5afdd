/*
 * Controls one poster card. Its overlay child is found by name in Awake, and its text and arrow
 * children are reached by child index. setAlignment aligns the three text children to one side and
 * shows one of two children.
 */
using UnityEngine;
using UnityEngine.UI;

public class Poster : MonoBehaviour {
	protected GameObject _overlay;

	private void Awake()
	{
		_overlay = transform.Find("Overlay").gameObject;
	}


	private void Update () 
	{
	}
	
	//public methods
	public void setAlignment(bool pLeft)
	{
		// Children 2 to 4 must carry Text; children 5 and 6 are toggled opposite to each other.
		transform.GetChild(2).GetComponent<Text>().alignment = pLeft ? TextAnchor.MiddleLeft : TextAnchor.MiddleRight;
		transform.GetChild(3).GetComponent<Text>().alignment = pLeft ? TextAnchor.MiddleLeft : TextAnchor.MiddleRight;
		transform.GetChild(4).GetComponent<Text>().alignment = pLeft ? TextAnchor.MiddleLeft : TextAnchor.MiddleRight;

		transform.GetChild(5).gameObject.SetActive(!pLeft);
		transform.GetChild(6).gameObject.SetActive(pLeft);
	}

	public void setOverlayVisible(bool isVisible)
	{
		_overlay.SetActive(isVisible);
	}

	//Properties
	public RectTransform selfRect
	{
		get
		{
			return (RectTransform)transform;
		}
	}
}
