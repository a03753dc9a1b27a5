using UnityEngine;

/// <summary>
/// Declared outside the ZalveTia namespace, unlike the other animation components.
/// </summary>
public class UIElementScaleLoop : MonoBehaviour
{
   

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
