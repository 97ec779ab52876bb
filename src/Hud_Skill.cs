/*
 * Shows a skill's cooldown. StartCold greys the icon and starts polling the ColdTime every frame:
 * the mask fill shows the remaining fraction and the text shows the seconds left. When the
 * remaining time reaches 0, both are cleared and the colour is restored.
 */
using UnityEngine;
using UnityEngine.UI;

public class Hud_Skill : MonoBehaviour
{
    public Image mask;
    public Text text;

    protected RawImage background;

    private bool finish = true;

    private ColdTime m_ColdTime;

    private void Awake()
    {
        background = GetComponent<RawImage>();
    }

    protected virtual void Update()
    {
        if (!finish)
        {
            float rest = m_ColdTime.GetRestTime();

            // A rest of -1 empties the mask but keeps polling.
            if (rest == -1)
            {
                mask.fillAmount = 0;
            }
            else if (rest == 0)
            {
                mask.fillAmount = 0;
                text.text = "";
                finish = true;
                background.color = Color.white;
            }
            else
            {
                mask.fillAmount = rest / m_ColdTime.coldTime;
                // Above one second the whole seconds are shown truncated, e.g. 2.7 as 2; at or
                // below one second one decimal is shown, e.g. 0.43 as 0.4.
                if (rest > 1)
                    text.text = ((int)rest).ToString();
                else
                    text.text = rest.ToString("#0.0");
            }
        }
    }

    public void StartCold(ColdTime coldTime)
    {
        m_ColdTime = coldTime;
        finish = false;
        background.color = Color.gray;
    }
}
