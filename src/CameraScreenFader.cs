/*
 * Fades a black overlay in or out by stepping its alpha each frame. ActivateSceneFade and
 * DeactivateSceneFade set the speed and direction flags and show the overlay object. Update then
 * moves alpha by fadeSpeed times frame time until the target is reached, clears the flags and
 * raises the matching completion event. The overlay may be any mix of SpriteRenderer, UISprite and
 * Image: writes go to every assigned one, and reads come from the first assigned of UISprite,
 * Image, SpriteRenderer.
 */
using UnityEngine;
using UnityEngine.UI;

public class CameraScreenFader : MonoBehaviour
{
    public delegate void CameraDelegate(CameraScreenFader script);

    public SpriteRenderer hashSceneFader;
    public UISprite hashUiSprite;
    public Image hashImage;

    /// <summary>
    /// The overlay object that is shown and hidden, cached by GetGameObject on first use.
    /// </summary>
    private GameObject hashGameObject;
    private float fadeSpeed;
    private bool isSceneFadeProcessing;
    private bool isSceneFadeActivate;
    private bool isSceneFadeDeactivate;
    private float fadePercent;

    public event CameraDelegate OnCameraFadeActivateCompleted;

    public event CameraDelegate OnCameraFadeDeactivateCompleted;

    // Use this for initialization
    void Awake()
    {
        isSceneFadeProcessing = false;
        isSceneFadeActivate = false;
        isSceneFadeDeactivate = false;

        fadeSpeed = 0.3f;
    }

    // Update is called once per frame
    void Update()
    {
        //Auto fade
        if (isSceneFadeProcessing)
        {
            if (isSceneFadeActivate)
            {
                FadeToBlack();
                // Alpha is not clamped to fadePercent, so it may end slightly above it. With speed
                // 0.3 and the default 0.99, a fade from zero takes about 3.3 seconds.
                if (GetColor().a >= fadePercent)
                {
                    isSceneFadeProcessing = false;
                    isSceneFadeActivate = false;

                    if (OnCameraFadeActivateCompleted != null)
                    {
                        OnCameraFadeActivateCompleted(this);
                    }
                }
            }
            else if (isSceneFadeDeactivate)
            {
                FadeToClear();
                // The fade ends at 0.01 rather than zero because the per-frame step rarely lands
                // exactly on zero. The colour is then snapped fully clear and the object hidden.
                if (GetColor().a <= 0.01f)
                {
                    SetColor(Color.clear);
                    GetGameObject().SetActive(false);

                    isSceneFadeProcessing = false;
                    isSceneFadeDeactivate = false;

                    if (OnCameraFadeDeactivateCompleted != null)
                    {
                        OnCameraFadeDeactivateCompleted(this);
                    }
                }
            }
        }
    }

    private void FadeToClear()
    {
        // RGB is forced to black on every step, so any tint set on the overlay is replaced as soon
        // as a fade runs.
        SetColor(new Color(0, 0, 0, GetColor().a - fadeSpeed * Time.deltaTime));
    }

    private void FadeToBlack()
    {
        SetColor(new Color(0, 0, 0, GetColor().a + fadeSpeed * Time.deltaTime));
    }

    void SetColor(Color color)
    {
        if (hashSceneFader != null)
        {
            hashSceneFader.color = color;
        }
        if (hashUiSprite != null)
        {
            hashUiSprite.color = color;
        }
        if (hashImage != null)
        {
            hashImage.color = color;
        }
    }

    public Color GetColor()
    {
        if (hashUiSprite != null)
        {
            return hashUiSprite.color;
        }
        if (hashImage != null)
        {
            return hashImage.color;
        }
        // This is reached only when neither UI component is assigned; with no SpriteRenderer
        // either, it throws.
        return hashSceneFader.color;
    }

    public void ActivateSceneFade(float fadePercent = 0.99f, float fadeSpeed = 0.3f)
    {
        this.fadePercent = fadePercent;
        this.fadeSpeed = fadeSpeed;
        GetGameObject().SetActive(true);
        isSceneFadeProcessing = true;
        isSceneFadeActivate = true;
        isSceneFadeDeactivate = false;
    }

    public void DeactivateSceneFade(float fadeSpeed = 0.3f)
    {
        this.fadeSpeed = fadeSpeed;
        GetGameObject().SetActive(true);
        isSceneFadeProcessing = true;
        isSceneFadeDeactivate = true;
        isSceneFadeActivate = false;
    }

    public GameObject GetGameObject()
    {
        if (hashGameObject != null)
        {
            return hashGameObject;
        }

        if (hashUiSprite != null)
        {
            return hashGameObject = hashUiSprite.gameObject;
        }
        if (hashImage != null)
        {
            return hashGameObject = hashImage.gameObject;
        }

        return hashGameObject = hashSceneFader.gameObject;
    }
}
