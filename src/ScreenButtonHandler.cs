/*
 * Each Space press hides the previous animal, shows the next one and requests a 512x512 screenshot
 * named after it, until every animal has had a turn.
 */
using UnityEngine;

public class ScreenButtonHandler : MonoBehaviour {
	[SerializeField]
	private GameObject[] goAnimals;
	private int nCount;
	[SerializeField]
	private GameObject goParent;
	// Use this for initialization
	void Start () {
		nCount = 0;
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKeyDown (KeyCode.Space) && nCount < goAnimals.Length) {
			if (nCount > 0) {
				goAnimals[nCount - 1].SetActive (false);
			}
			goAnimals [nCount].SetActive (true);
			ScreenShotHandler.TakeScreenshot_static (512, 512, goAnimals[nCount].name);
			nCount++;
		}
	}
}
