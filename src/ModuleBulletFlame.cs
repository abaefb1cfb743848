using UnityEngine;
using DG.Tweening;

/// <summary>
/// Has no behaviour yet.
/// </summary>
public class ModuleBulletFlame : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
