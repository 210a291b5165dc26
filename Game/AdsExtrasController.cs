/*
 * Unity component whose only hook, Start, is empty, so it has no runtime effect.
 */
using UnityEngine;

public class AdsExtrasController : MonoBehaviour
{
    private void Start()
    {
    }
}
