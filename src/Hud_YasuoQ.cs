/*
 * Extends the cooldown icon with stacks. SetLayer swaps the background to layerSprite[layer]; at
 * layer 2 it shows a stage image that drains over 6 seconds from that call.
 */
using UnityEngine;
using UnityEngine.UI;

public class Hud_YasuoQ : Hud_Skill
{
    private int layer;
    private float stageActiveTime;

    public Texture[] layerSprite;

    public Image stage;

    protected override void Update()
    {
        base.Update();

        if (layer == 2)
        {
            // E.g. 1.5 s after SetLayer(2) the fill is 1 - 1.5 / 6 = 0.75.
            stage.fillAmount = Mathf.Clamp(1 - (Time.time - stageActiveTime) / 6, 0, 1);
        }
    }

    public void SetLayer(int layer)
    {
        this.layer = layer;

        // layer indexes layerSprite directly, so it must stay within that array's bounds.
        background.texture = layerSprite[layer];

        if (layer == 2)
        {
            stageActiveTime = Time.time;
            stage.enabled = true;
        }
        else
        {
            stageActiveTime = -1;
            stage.enabled = false;
        }
    }
}
