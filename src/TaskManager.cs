/*
 * Scene component whose Start and Update hooks are empty.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using RSG;
using CardGameSystem;

public class TaskManager : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }
}
