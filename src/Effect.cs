/*
 * Starts one assigned particle system; zero or too large an index throws.
 */
using UnityEngine;

public class Effect : MonoBehaviour
{
    public ParticleSystem[] _effects;

    //编号从1开始
    public void PlayEffect(int index)
    {
        _effects[index - 1].Play();
    }
}
