/*
 * Checks whether four boundary markers are being rendered and logs whether the UI fits the view;
 * it does not move anything.
 */
using UnityEngine;

public class WorldUIContainer : MonoBehaviour 
{
	public Transform boundaries;

	public void fitBoundsToCamera()
	{
		Transform right = boundaries.Find("Right");
		Transform left = boundaries.Find("Left");
		Transform top = boundaries.Find("Top");
		Transform bottom = boundaries.Find("Bottom");

		// A side counts as too big if either of its markers is not rendered.
		bool tooWide = !right.GetComponent<MeshRenderer>().isVisible || !left.GetComponent<MeshRenderer>().isVisible;
		bool tooTall = !top.GetComponent<MeshRenderer>().isVisible || !bottom.GetComponent<MeshRenderer>().isVisible;

		Debug.Log(tooWide ? "UI Too Wide" : "UI Width Fits");
		Debug.Log(tooTall ? "UI Too Tall" : "UI Height Fits");
	}
}
