using UnityEngine;

/// <summary>
/// The player's state that enemies read.
/// </summary>
public class PlayerHealth : MonoBehaviour
{
    public bool die;
}
