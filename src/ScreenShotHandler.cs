/*
 * Saves a PNG of what this object's camera renders. The static request points the camera at a
 * temporary render texture of the given size and records the file name. After the next render,
 * OnPostRender reads the pixels, writes them under Application.dataPath and frees the texture.
 */
using UnityEngine;
using System.IO;

public class ScreenShotHandler : MonoBehaviour {
	private static ScreenShotHandler instance;
	private Camera mycam;
	private bool takeScreenShotOnNextFrame;
	public string txtName;
	// Use this for initialization
	void Awake () {
		instance = this;
		mycam = gameObject.GetComponent<Camera> ();
	}

	void OnPostRender(){
		if (takeScreenShotOnNextFrame) {
			takeScreenShotOnNextFrame = false;
			RenderTexture tex = mycam.targetTexture;
			Texture2D tex2 = new Texture2D (tex.width, tex.height, TextureFormat.ARGB32, false);
			Rect rect = new Rect (0, 0, tex.width, tex.height);
			tex2.ReadPixels (rect, 0, 0);
			byte[] bytes = tex2.EncodeToPNG ();
			Destroy (tex2);
			File.WriteAllBytes (Application.dataPath + "/" + txtName + ".png", bytes);
			RenderTexture.ReleaseTemporary (tex);
			mycam.targetTexture = null;
		}
	}

	void TakeScreenShot (int w, int h){
		takeScreenShotOnNextFrame = true;
		mycam.targetTexture = RenderTexture.GetTemporary (w, h, 16);
	}

	/// <summary>
	/// Uses the instance stored in Awake, so a scene object must have woken first. The name is set
	/// after the request but before the camera renders, so the file still gets it.
	/// </summary>
	public static void TakeScreenshot_static(int w, int h, string p_sName){
		instance.TakeScreenShot (w, h);
		instance.txtName = p_sName;
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
