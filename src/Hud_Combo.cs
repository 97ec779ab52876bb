/*
 * Singleton HUD combo counter whose state is static. AddCombo counts a hit, updates the text, and
 * shows the counter at most once per 0.1 seconds. Show colours the text by count, slides it in on
 * the first hit and shakes it on later ones. Update resets the count after a timeout and slides
 * the counter off screen.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class Hud_Combo : Singleton<Hud_Combo>
{
    static Vector3 shakeOriginPos = new Vector3(1220, 770, 0);

    public Text textObj;
    public RectTransform rectTransform;

    static float lastShowTime;
    static int combo;
    static float lastComboTime;
    static bool canShake;

    protected override void Awake()
    {
        base.Awake();
    }

    void Start()
    {

    }

    void Update()
    {
        // The timeout shrinks as the combo grows: 4 seconds, 3 above 25 hits and 2 above 50, since
        // both checks subtract.
        float time = 4;
        if (combo > 50)
            time--;
        if (combo > 25)
            time--;
        if (combo != 0 && lastComboTime + time < Time.time)
        {
            combo = 0;
            canShake = false;
            instance.rectTransform.DOMoveX(Screen.width, 0.2f);
        }
    }

    public static void AddCombo()
    {
        combo++;
        lastComboTime = Time.time;
        instance.textObj.text = combo.ToString()+" Combo";

        if (lastShowTime + 0.1f < Time.time)
        {
            Show();
        }
    }

    public static void Show()
    {
        // Colour runs cyan to yellow over 0 to 25 hits and yellow to red over 26 to 50. At 30 hits
        // it is Lerp(yellow, red, 0.2).
        if (combo <= 25)
            instance.textObj.color = Color.Lerp(Color.cyan, Color.yellow, combo / 25.0f);
        else if (combo <= 50)
            instance.textObj.color = Color.Lerp(Color.yellow, Color.red, (combo - 25) / 25.0f);
        else
            instance.textObj.color = Color.red;

        lastShowTime = Time.time;

        // The first hit slides the counter in, and shaking is allowed only once that slide
        // completes.
        if (combo == 1)
            instance.rectTransform.DOMoveX(Screen.width - 700, 0.2f).OnComplete(() =>
            {
                canShake = true;
            });
        else
        {
            if (canShake)
            {
                // The counter snaps back to a fixed origin before each shake, so shakes do not
                // drift.
                instance.rectTransform.position = shakeOriginPos;
                instance.rectTransform.DOShakePosition(0.75f, 20, 20);
            }
        }
    }
}
