/*
 * Resizes its RectTransform to fit a two-column GridLayoutGroup on the same object whenever
 * updateSizeDelta is called, rereading the cell size and spacing each time.
 */
using UnityEngine;
using UnityEngine.UI;

public class GridLayoutFitter : MonoBehaviour
{
	public bool				ExpandX				= true;
	public bool				ExpandY				= true;

	
	protected GridLayoutGroup	_layoutGroup;
	private Vector2				_cellSize;
	
	
//***********************************************************************
// MonoBehaviours
//***********************************************************************
	void Awake()
	{
		_layoutGroup	= GetComponent<GridLayoutGroup>();
	}
	
	
	void Start ()
	{
		_cellSize 		= _layoutGroup.cellSize;
	}
	
	
	public void updateSizeDelta()
	{
		_cellSize 			= _layoutGroup.cellSize;
		
		Vector2 newVector 	= rectTrans.sizeDelta;
		
		float yDelta 		= _cellSize.y + _layoutGroup.spacing.y;
		
		newVector.x			= _cellSize.x * 2;
		// Rows count as children / 2, less three rows. Example: cells 100 high, spacing 20 and 10
		// children give 120 * 5 - 360 = 240.
		newVector.y			= yDelta * (transform.childCount / 2f) - (yDelta * 3);
		
		rectTrans.sizeDelta	= newVector;
	}
	
	
	public RectTransform rectTrans
	{
		get{ return (RectTransform)transform; }
	}
}
