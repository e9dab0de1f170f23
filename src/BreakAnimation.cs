/*
 * Each time this object is enabled it shows goBreak for half a second, then disables itself, and
 * OnDisable hides goBreak again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BreakAnimation : MonoBehaviour
{
    Coroutine cr;

    [SerializeField]
    GameObject goBreak;

    private void OnEnable()
    {
        cr = StartCoroutine(InitExplosion());
    }

    private void OnDisable()
    {
        goBreak.SetActive(false);
    }

    IEnumerator InitExplosion()
    {
        goBreak.SetActive(true);
        yield return new WaitForSeconds(0.5f);

        gameObject.SetActive(false);
        StopCoroutine(cr);
    }
}
