/*
 * Relays animation events to callbacks: Init stores the two actions, and AnimStart and AnimEnd
 * invoke them, doing nothing while a callback is null.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using Game;

public class AnimUtility : MonoBehaviour
{
    public Action onStart;
    public Action onFinish;
    public Animator animator;

    public void Start()
    {
        animator = GetComponent<Animator>();
    }

    public void Init(Action inOnStart, Action inOnFinish)
    {
        onStart = inOnStart;
        onFinish = inOnFinish;
    }

    public void AnimStart()
    {
        onStart?.Invoke();
    }

    public void AnimEnd()
    {
        onFinish?.Invoke();
    }
}
