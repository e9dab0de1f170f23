/*
 * Shows a "+N" label that rises and fades, then destroys its own object. OnEnable resets speed and
 * alpha and sets local y 1.6 as the target. It sets the text to the stored follower count plus
 * one, and Update moves the child toward the target while fading it.
 */
using UnityEngine;

public class PlusOneTextAnimationHandler : MonoBehaviour {
	[SerializeField]
	private Animator anim;
 	private Color clr;
	private float speed, alpha;
	private bool isEnabled;	
	private Vector3 finalpos;
	[SerializeField]
	private GameObject goChild;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

		if (isEnabled) {
			// Speed grows every frame, so the child speeds up, moving by 0.01, 0.02, 0.03 and so
			// on.
			speed += 0.01f;
			goChild.transform.localPosition = Vector3.MoveTowards (goChild.transform.localPosition, finalpos, speed);
			// Past y 0.9, alpha drops by 0.2 per frame, so it reaches zero in about five frames.
			if (goChild.transform.localPosition.y > 0.9f) {
				alpha -= 0.2f;
			}
			goChild.GetComponent<TextMesh> ().color = new Color (clr.r, clr.g, clr.b, alpha);
			if (goChild.transform.localPosition.y >= 1.6f) {
				Destroy (gameObject);
			}
		}
	}

    private void OnDisable()
    {
        Destroy(gameObject);
    }

    public void EndAnim()
    {
        gameObject.SetActive(false);
        goChild.transform.localPosition = Vector3.zero;
    }

    private void OnEnable()
    {
        this.speed = 0;
        this.alpha = 1;
        finalpos = new Vector3(0, 1.6f, 0);
        this.isEnabled = true;
        clr = goChild.GetComponent<TextMesh>().color;
        goChild.GetComponent<TextMesh>().text = "+" + (PlayerPrefs.GetInt("FollowerCount", 0) + 1).ToString();
        this.transform.LookAt(Camera.main.transform);
    }
}
