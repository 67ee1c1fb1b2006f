/*
 * Checks the attached particle system every half second after each enable and, once it has no live
 * particles, either deactivates the GameObject or destroys it.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class CFX_AutoDestructShuriken : MonoBehaviour
{
    public bool OnlyDeactivate;

    void OnEnable()
    {
        StartCoroutine("CheckIfAlive");
    }

    IEnumerator CheckIfAlive()
    {
        ParticleSystem ps = GetComponent<ParticleSystem>();
        while (ps != null)
        {
            yield return new WaitForSeconds(0.5f);
            // IsAlive(true) also counts child particle systems.
            if (!ps.IsAlive(true))
            {
                if (OnlyDeactivate)
                {
                    this.gameObject.SetActive(false);
                }
                else
                    GameObject.Destroy(gameObject);
                break;
            }
        }
    }
}
