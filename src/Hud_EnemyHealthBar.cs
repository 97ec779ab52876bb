/*
 * Singleton that gives each enemy a pooled health bar. A static list of enemies already shown
 * keeps any enemy from getting a second bar. Add takes a bar from the pool, places it under this
 * HUD, binds it to the enemy and activates it. Recycle unbinds the bar and returns it to the pool.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Hud_EnemyHealthBar : Singleton<Hud_EnemyHealthBar>
{
    static List<Entity> showingEnemies = new List<Entity>();

    public GameObject p_HealthBar;

    private GameObjectPool pool;

    protected override void Awake()
    {
        base.Awake();
    }

    private void Start()
    {
        pool = new GameObjectPool(p_HealthBar);
    }

    public static void Add(Entity enemy)
    {
        if (showingEnemies.Contains(enemy))
            return;

        // The bar is taken inactive and is shown only after its owner is set.
        GameObject newHealthBar = instance.pool.Get(false);
        Hud_HealthBar hud_HealthBar = newHealthBar.GetComponent<Hud_HealthBar>();
        newHealthBar.GetComponent<RectTransform>().SetParent(instance.transform);
        hud_HealthBar.SetOwner(enemy);
        showingEnemies.Add(enemy);
        newHealthBar.SetActive(true);
    }

    public static void Recycle(Hud_HealthBar healthBar)
    {
        // Removing the owner lets the same enemy get a new bar after it respawns.
        showingEnemies.Remove(healthBar.m_Entity);
        healthBar.m_Entity = null;
        healthBar.GetComponent<GameObjectPoolIndividual>().Recycle();
    }
}
