using UnityEngine;

// Destroys the game object after its lifetime
public class Destroy : MonoBehaviour
{
    public float lifetime;

    void Start()
    {
        // Destruction is scheduled once at start, so changing lifetime later has no effect.
        Destroy(gameObject, lifetime);
    }

    void Update()
    {
    }
}
