using UnityEngine;

/// <summary>
/// Keeps its whole GameObject alive across scene loads.
/// </summary>
public class DontDestroyOnLoad : MonoBehaviour
{
    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }
}
