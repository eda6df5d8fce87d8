/*
 * Moves an enemy straight along its forward direction at a speed picked from the enum, but only
 * after any key has been pressed. Each physics step casts a short ray ahead, skipping the Terrain
 * layer and triggers. On a hit, the enemy snaps to a half-unit grid and turns: left if that way is
 * open, otherwise right, otherwise it turns back.
 */
using UnityEngine;

public class Patrol : MonoBehaviour
{
    public enum EnemySpeed
    {
        Normal,
        Slow,
        Fast
    }
    public EnemySpeed enemySpeed;

    private float speed = 1.5f;
    private static float RAY_DISTANCE = 0.5f;
    /// <summary>
    /// Static, so every instance shares this mask, and each Start rewrites it to cover all layers
    /// except Terrain.
    /// </summary>
    private static LayerMask _shouldAvoid;

    private bool _lastHitIsA; 
    /// <summary>
    /// Static: one key press releases every patrolling enemy at once, and any Start sets all of
    /// them waiting again.
    /// </summary>
    private static bool waiting = true;

    void Start()
    {
        waiting = true;

        switch (enemySpeed)
        {
            case EnemySpeed.Normal:
                speed = 1.5f;
                break;
            case EnemySpeed.Slow:
                speed = 0.75f;
                break;
            case EnemySpeed.Fast:
                speed = 3f;
                break;
        }

        _shouldAvoid = ~(1 << LayerMask.NameToLayer("Terrain"));
    }

    void FixedUpdate()
    {
        if (Input.anyKey)
        {
            waiting = false;
        }
        // Wait for the first key press
        if (waiting) return;

        var hit = Physics.Raycast(transform.position, transform.forward, RAY_DISTANCE, _shouldAvoid, QueryTriggerInteraction.Ignore);

        if (hit)
        {
            // Rounds x and z to the nearest 0.5 so turns stay on grid lines, e.g. x = 2.74 gives
            // Round(5.48) = 5, which becomes 2.5.
            SnapPosition();
            // Передняя стена
            var hitLeft = Physics.Raycast(transform.position, -transform.right, RAY_DISTANCE, _shouldAvoid, QueryTriggerInteraction.Ignore);
            var hitRight = Physics.Raycast(transform.position, transform.right, RAY_DISTANCE, _shouldAvoid, QueryTriggerInteraction.Ignore);
            if (!hitLeft)
            {
                transform.Rotate(0, -90, 0, Space.World);
            }
            else if (!hitRight)
            {
                transform.Rotate(0, 90, 0, Space.World);
            }
            else
            {
                transform.Rotate(0, 180, 0, Space.World);
            }
        }

        // Set every step, so a turn made above takes effect at once.
        GetComponent<Rigidbody>().velocity = speed * transform.forward;
    }

    private void SnapPosition()
    {
        transform.position = new Vector3(
            Mathf.Round(transform.position.x * 2) / 2,
            transform.position.y,
            Mathf.Round(transform.position.z * 2) / 2);
    }
}
