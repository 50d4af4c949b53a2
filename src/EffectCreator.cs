/*
 * Instantiates effect prefabs by name from Resources/Effects. Scaling multiplies the current
 * scale, so each call compounds it.
 */
using UnityEngine;

// Makes the effect prefabs of Resources/Effects.
public static class EffectCreator
{
    public static GameObject CreateEffect(string name)
    {
        return Object.Instantiate(Resources.Load("Effects/" + name)) as GameObject;
    }

    public static void ScaleEffectAccordingToScreenRatio(GameObject effect)
    {
        effect.transform.localScale *= UIAdapter.ScaleRatio;
    }
}
