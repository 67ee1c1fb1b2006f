using UnityEngine;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;

/// <summary>
/// Attaching this component adds no behaviour, because both Unity callbacks are empty.
/// </summary>
public class AnimationConfig : MonoBehaviour
{
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
