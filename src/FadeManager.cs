/*
 * Runs full-screen black fade transitions from a single globally reachable instance. Each public
 * method starts a coroutine that raises the alpha of imageBlack, swaps the UI through
 * UIManager.InactiveAll and an optional panel, lowers the alpha again and then deactivates its own
 * object. Some variants also show two text labels whose alpha tracks the overlay, or reposition
 * the main camera while the screen is black and raise CanPlay during the fade-out. Awake
 * deactivates the object, and Unity will not start a coroutine on an inactive object, so callers
 * must activate it before calling any method here.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class FadeManager : MonoBehaviour
{
    public static FadeManager Instance;
    /// <summary>
    /// Length of each fade leg in seconds; every loop advances by deltaTime divided by this, so 0.5
    /// at 60 frames per second takes about 30 frames.
    /// </summary>
    public float fadInOrOutTime = 0.5f;
    public Image imageBlack;
    /// <summary>
    /// Cleared when a camera-changing method is called and set again once the new view is becoming
    /// visible.
    /// </summary>
    public bool CanPlay;
    public Text TextLabel;
    public Text TextLabel2;

    void Awake()
    {
        // Assigning the instance before deactivating keeps Instance reachable while the overlay
        // stays hidden until needed.
        Instance = this;
        gameObject.SetActive(false);
    }

    public void ActiveThisWithFaddingEffect_andChangeCamera(GameObject panel, float pCameraWidth, Vector3 pCameraRotation, Vector3 pCameraPosition)
    {
        CanPlay = false;
        StartCoroutine(FadingEffect_andChangeCamera(panel, pCameraWidth, pCameraRotation, pCameraPosition));
    }

    public void ActiveThisWithFaddingEffect(GameObject panel)
    {
        StartCoroutine(FadingEffect(panel));
    }

    public void ActiveThisWithFaddingEffectShowingText(GameObject panel, string pText, string pText2)
    {
        StartCoroutine(FadingEffectShowingText(panel, pText, pText2));
    }

    /// <summary>
    /// This variant always passes a null panel, so the screen only fades to black and back with a
    /// 0.15 second hold.
    /// </summary>
    public void ActiveThisWithFaddingEffectSlow()
    {
        StartCoroutine(FadingEffectSlow(null));
    }

    public void ActiveThisWithoutFaddingEffect(GameObject panel)
    {
        StartCoroutine(ActivateWithoutFade(panel));
    }

    public void ActiveThisWithoutFaddingEffect_andChangeCamera(GameObject panel, float pCameraWidth, Vector3 pCameraRotation, Vector3 pCameraPosition)
    {
        CanPlay = false;
        StartCoroutine(ActivateWithoutFade_andChangeCamera(panel, pCameraWidth, pCameraRotation, pCameraPosition));
    }

    public void Fade(float pDuration)
    {
        StartCoroutine(FadeCoroutine(pDuration));
    }

    public void FadeShowingText(float pDuration, string pText, string pText2)
    {
        StartCoroutine(FadeCoroutine(pDuration, pText, pText2));
    }

    IEnumerator FadeCoroutine(float pDuration, string pText, string pText2)
    {
        float count = 0f;
        // Starts fully black with both labels opaque, holds for pDuration, then fades the overlay
        // and text out together.
        imageBlack.color = new Color(0, 0, 0, 1);
        TextLabel.gameObject.SetActive(true);
        TextLabel.text = pText;
        TextLabel.color = new Color(1, 1, 1, 1);

        TextLabel2.gameObject.SetActive(true);
        TextLabel2.text = pText2;
        TextLabel2.color = new Color(1, 1, 1, 1);
        yield return new WaitForSeconds(pDuration);

        while (count < 1f)
        {
            count += Time.deltaTime / fadInOrOutTime;
            imageBlack.color = new Color(0, 0, 0, 1 - count);
            TextLabel.color = new Color(1, 1, 1, imageBlack.color.a);
            TextLabel2.color = new Color(1, 1, 1, imageBlack.color.a);
            yield return null;
        }
        TextLabel.gameObject.SetActive(false);        
        TextLabel2.gameObject.SetActive(false);        
        gameObject.SetActive(false);
        yield return null;
    }

    IEnumerator FadeCoroutine(float pDuration)
    {
        float count = 0f;
        // count is 0 here, so the overlay starts fully opaque before the hold.
        imageBlack.color = new Color(0, 0, 0, 1 - count);

        yield return new WaitForSeconds(pDuration);

        while (count < 1f)
        {
            count += Time.deltaTime / fadInOrOutTime;
            imageBlack.color = new Color(0, 0, 0, 1 - count);
            yield return null;
        }
        gameObject.SetActive(false);
        yield return null;
    }

    IEnumerator FadingEffectSlow(GameObject panel)
    {
        float count = 0;
        while (count < 1)
        {
            count += Time.deltaTime / fadInOrOutTime;
            imageBlack.color = new Color(0, 0, 0, count);
            yield return null;
        }

        // All UI is switched off while the screen is fully black, so the swap is not seen.
        UIManager.Instance.InactiveAll();
        if (panel != null)
        {
            panel.SetActive(true);
        }
        count = 0;

        yield return new WaitForSeconds(0.15f);

        while (count < 1)
        {
            count += Time.deltaTime / fadInOrOutTime;
            imageBlack.color = new Color(0, 0, 0, 1 - count);
            yield return null;
        }

        gameObject.SetActive(false);
    }

    IEnumerator FadingEffectShowingText(GameObject panel, string pText, string pText2)
    {
        TextLabel.gameObject.SetActive(true);
        TextLabel.text = pText;
        // Labels start transparent and fade in with the black, because their alpha copies
        // imageBlack each frame.
        TextLabel.color = new Color(1, 1, 1, 0);
        TextLabel2.gameObject.SetActive(true);
        TextLabel2.text = pText2;
        TextLabel2.color = new Color(1, 1, 1, 0);

        float count = 0;
        while (count < 1)
        {
            count += Time.deltaTime / fadInOrOutTime;
            imageBlack.color = new Color(0, 0, 0, count);
            TextLabel.color = new Color(1, 1, 1, imageBlack.color.a);
            TextLabel2.color = new Color(1, 1, 1, imageBlack.color.a);
            yield return null;
        }

        UIManager.Instance.InactiveAll();
        // The 0.3 second pause comes before the panel is shown, which keeps the text on a black
        // screen a little longer.
        yield return new WaitForSeconds(0.3f);
        if (panel != null)
        {
            panel.SetActive(true);
        }
        count = 0;

        while (count < 1)
        {
            count += Time.deltaTime / fadInOrOutTime;
            imageBlack.color = new Color(0, 0, 0, 1 - count);
            TextLabel.color = new Color(1, 1, 1, imageBlack.color.a);
            TextLabel2.color = new Color(1, 1, 1, imageBlack.color.a);
            yield return null;
        }
        TextLabel.gameObject.SetActive(false);
        TextLabel2.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }

    IEnumerator FadingEffect(GameObject panel)
    {
        float count = 0;
        while (count < 1)
        {
            count += Time.deltaTime / fadInOrOutTime;
            imageBlack.color = new Color(0, 0, 0, count);
            yield return null;
        }

        // There is no pause between the two legs here, so the whole swap takes about twice
        // fadInOrOutTime.
        UIManager.Instance.InactiveAll();
        if (panel != null)
        {
            panel.SetActive(true);
        }
        count = 0;

        while (count < 1)
        {
            count += Time.deltaTime / fadInOrOutTime;
            imageBlack.color = new Color(0, 0, 0, 1 - count);
            yield return null;
        }
        gameObject.SetActive(false);
    }

    IEnumerator FadingEffect_andChangeCamera(GameObject panel, float pCameraWidth, Vector3 pCameraRotation, Vector3 pCameraPosition)
    {
        float count = 0;
        while (count < 1)
        {
            count += Time.deltaTime / fadInOrOutTime;
            imageBlack.color = new Color(0, 0, 0, count);
            yield return null;
        }

        UIManager.Instance.InactiveAll();
        // The camera moves while the screen is black, between a 0.25 and a 0.1 second pause, so
        // the jump is hidden; pCameraWidth goes into orthographicSize.
        yield return new WaitForSeconds(0.25f);
        Camera.main.orthographicSize = pCameraWidth;
        Camera.main.transform.localEulerAngles = pCameraRotation;
        Camera.main.transform.localPosition = pCameraPosition;

        yield return new WaitForSeconds(0.1f);
        if (panel != null)
        {
            panel.SetActive(true);
        }
        count = 0;

        while (count < 1)
        {
            count += Time.deltaTime / fadInOrOutTime;
            imageBlack.color = new Color(0, 0, 0, 1 - count);
            // CanPlay turns true as soon as the overlay drops below half alpha; with the default
            // 0.5 second fade, that is about 1.1 seconds after the call (0.5 in, 0.35 of pauses,
            // 0.25 out).
            if (imageBlack.color.a < 0.5f && !CanPlay)
            {
                CanPlay = true;
            }
            yield return null;
        }
        gameObject.SetActive(false);
    }

    IEnumerator ActivateWithoutFade(GameObject panel)
    {
        // Clears the overlay and shows the panel at once; unlike the camera variant below, the
        // rest of the UI is left as it is.
        imageBlack.color = new Color(0, 0, 0, 0);
        if (panel != null)
        {
            panel.SetActive(true);
        }
        gameObject.SetActive(false);
        yield return null;
    }

    IEnumerator ActivateWithoutFade_andChangeCamera(GameObject panel, float pCameraWidth, Vector3 pCameraRotation, Vector3 pCameraPosition)
    {
        imageBlack.color = new Color(0, 0, 0, 0);

        // Same camera move as the fading variant but immediate, and CanPlay is raised before the
        // object is hidden.
        UIManager.Instance.InactiveAll();
        Camera.main.orthographicSize = pCameraWidth;
        Camera.main.transform.localEulerAngles = pCameraRotation;
        Camera.main.transform.localPosition = pCameraPosition;

        if (panel != null)
        {
            panel.SetActive(true);
        }
        CanPlay = true;
        gameObject.SetActive(false);
        yield return null;
    }
}
