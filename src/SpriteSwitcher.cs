/*
 * Animates a UI Image for choreography actions. Animate maps an action name to a routine: a dip
 * and rise, alpha fades, zooms, an immediate show or hide, or, for a numeric string, a fade that
 * adds that much alpha. Update eases the anchored position toward targetPos every frame, so
 * routines that move the image only shift targetPos. Fades run as coroutines started by name, so
 * each can stop the other.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class SpriteSwitcher : MonoBehaviour {
    private RectTransform rect;
    private Vector2 targetPos;
    private Image img;
    private float speed = 4;
    private bool animating = false;
    private Color bright = Color.white;
    private Color dark;
    public bool autoDark = true;
    public float fadeTime = 1;
    public float zoomTime = 0.1f;
    private Vector3 baseSize;

    private void Start() {
        rect = GetComponent<RectTransform> ();
        targetPos = rect.anchoredPosition;
        img = GetComponent<Image> ();
        dark = new Color (bright.r, bright.g, bright.b, 0);
        // With autoDark the image starts fully transparent and stays hidden until a fade or snap
        // shows it.
        if (autoDark) {
            img.color = dark;
        }

        baseSize = transform.localScale;
    }

    /// <summary>
    /// Each name is checked separately rather than as an else chain, and the float check runs last;
    /// for example "0.25" matches no name and fades the alpha up by 0.25.
    /// </summary>
    public void Animate(string anim) {
        if (anim == "Curtsy") 
            Curtsy ();
        if(anim == "FadeOut")
            FadeOut ();
        if (anim == "FadeIn")
            FadeIn ();
        if (anim == "ZoomIn")
            StartCoroutine (ZoomIn ());
        if (anim == "ZoomOut")
            StartCoroutine (ZoomOut ());
        if (anim == "SnapIn") {
            // Stopping both fades first keeps a running fade from overwriting the alpha set here.
            StopCoroutine ("FadeInCoroutine");
            StopCoroutine ("FadeOutCoroutine");
            animating = false;
            img.color = new Color (img.color.r, img.color.g, img.color.b, 1);
        }
        if (anim == "SnapOut") {
            StopCoroutine ("FadeInCoroutine");
            StopCoroutine ("FadeOutCoroutine");
            animating = false;
            StartCoroutine (SnapOutCoroutine ());
        }

        float addedOpacity = 0;
        if (float.TryParse (anim, out addedOpacity)) {
            FadeIn (addedOpacity);
        }
    }

    private IEnumerator SnapOutCoroutine() {
        yield return null;
        yield return null;
        yield return null;
        img.color = new Color (img.color.r, img.color.g, img.color.b, 0);
        yield return null;
    }

    public void Curtsy() {
        // Only Curtsy checks animating, so a curtsy cannot start while another routine has the
        // flag set; the fades and snaps set or clear the flag without checking it.
        if (animating)
            return;
        animating = true;
        StartCoroutine (CurtsyCoroutine ());
    }

    private IEnumerator CurtsyCoroutine() {
        // Offsets of -100, +150 and -50 sum to zero, so the image dips, rises above its start and
        // settles back; Update supplies the easing between steps.
        targetPos += new Vector2 (0, -100);
        yield return new WaitForSeconds (0.6f);
        targetPos += new Vector2 (0, 150);
        yield return new WaitForSeconds (0.8f);
        targetPos += new Vector2 (0, -50);
        yield return new WaitForSeconds (0.5f);


        animating = false;

        yield return null;
    }

    public void FadeOut() {
        animating = true;
        StopCoroutine ("FadeInCoroutine");
        StartCoroutine ("FadeOutCoroutine");
    }

    private IEnumerator FadeOutCoroutine() {
        float currTime = Time.time;
        // Starts from the current color, so a fade-out begun during a fade-in continues from the
        // alpha reached so far.
        bright = img.color;
        dark = new Color (img.color.r, img.color.g, img.color.b, 0);

        do {
            yield return new WaitForEndOfFrame ();
            // Color.Lerp clamps t to 1, so the last pass lands exactly on the end color even when
            // the loop runs past fadeTime.
            img.color = Color.Lerp (bright, dark, (Time.time - currTime) / fadeTime);
        } while (Time.time - currTime < fadeTime);

        animating = false;
    }

    public void FadeIn() {
        animating = true;
        StopCoroutine ("FadeOutCoroutine");
        // Started by name so StopCoroutine("FadeInCoroutine") can stop it; the argument 1 adds
        // full opacity.
        StartCoroutine ("FadeInCoroutine", 1f);
    }

    public void FadeIn(float addedOpacity) {
        animating = true;
        StopCoroutine ("FadeOutCoroutine");
        StartCoroutine ("FadeInCoroutine", addedOpacity);
    }

    private IEnumerator FadeInCoroutine(float addedOpacity) {
        float currTime = Time.time;
        dark = img.color;
        // The target alpha is the current alpha plus addedOpacity; from 0.2 with 0.3, the image
        // fades to 0.5 over fadeTime.
        bright = new Color (img.color.r, img.color.g, img.color.b, img.color.a + addedOpacity);

        do {
            yield return new WaitForEndOfFrame ();
            img.color = Color.Lerp (dark, bright, (Time.time - currTime) / fadeTime);
        } while (Time.time - currTime < fadeTime);

        animating = false;
    }

    private IEnumerator ZoomIn() {
        float currTime = Time.time;
        // Each ZoomIn grows 10% from the current scale, so repeated calls compound; ZoomOut
        // returns to the scale captured in Start.
        Vector3 newScale = transform.localScale * 1.1f;

        do {
            yield return new WaitForEndOfFrame ();
            // Lerping from the moving current scale with a growing t eases in and reaches newScale
            // once t reaches 1.
            transform.localScale = Vector3.Lerp (transform.localScale, newScale, (Time.time - currTime) / zoomTime);
        } while (Time.time - currTime < zoomTime);

        animating = false;
    }

    private IEnumerator ZoomOut() {
        float currTime = Time.time;

        do {
            yield return new WaitForEndOfFrame ();
            transform.localScale = Vector3.Lerp (transform.localScale, baseSize, (Time.time - currTime) / zoomTime);
        } while (Time.time - currTime < zoomTime);

        animating = false;
    }

    private void Update() {
        // Eases a fraction speed * deltaTime of the remaining distance each frame, about 6.7% at
        // 60 fps.
        rect.anchoredPosition = Vector2.Lerp (rect.anchoredPosition, targetPos, speed * Time.deltaTime);
    }


}
