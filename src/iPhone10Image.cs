/*
 * Component with an empty Awake and no behaviour of its own.
 */
using UnityEngine;

public class iPhone10Image : MonoBehaviour
{
    void Awake()
    {
    }
}
