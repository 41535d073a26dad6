/*
 * Makes the attached Light flicker by adding Perlin noise to the range it had at start, once per
 * frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Light))]

public class FlickeringLight : MonoBehaviour {
    // Use this for initialization
    void Start()
    {
        StartCoroutine(ChangeLightRange());
    }

    IEnumerator ChangeLightRange()
    {
        var elapsed = 0.0f;
        var light = GetComponent<Light>();
        var baseRange = light.range;
        while (true)
        {
            yield return null;
            // Perlin output stays roughly between 0 and 1, so the range swings from baseRange to
            // about baseRange + 3.
            light.range = baseRange + 3.0f * Mathf.PerlinNoise(elapsed * 6, 0);
            elapsed += Time.deltaTime;
        }
    }
}
