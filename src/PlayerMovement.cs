/*
 * Drives the player from raw axis input and restarts the active scene on R, on falling below y =
 * -2, or on touching an Enemy trigger. A Goal trigger hands off to GameManager.CompleteLevel.
 * Entering a CenterRotate trigger gathers the pieces to turn: every CenterRotate under a
 * grandparent named "RotateLinked", or else just that trigger. While it is armed, E and Q turn
 * each piece's parent 90° about world Y, after placing the player on the entered piece's parent.
 * Leaving any trigger empties the gathered list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayerMovement : MonoBehaviour
{
    public float MoveSpeed;
    public float MaxSpeed;

    public GameObject DeathParticles;
    private Vector3 _input;
    private bool _isRotate = false;
    private List<GameObject> rotatePiece = new List<GameObject>();
    private GameObject _currentRotatePiece;
    private GameObject _player;

    // Start is called before the first frame update
    void Start()
    {
        GetComponent<Rigidbody>().freezeRotation = true;
        _player = GameObject.Find("Player");
        // Overwrites whatever values were set in the Inspector.
        MoveSpeed = 1.6f;
        MaxSpeed = 700f;
        _isRotate = false;
}
    void Update()
    {
        _input = new Vector3(Input.GetAxisRaw("Horizontal"),0,Input.GetAxisRaw("Vertical"));
        
        if (transform.position.y < -2)
        {
            Die();
        }
        
        // Replaces the velocity outright instead of adding to it, e.g. input (1,0,1) gives
        // magnitude 1.6·√2 ≈ 2.26.
        if (GetComponent<Rigidbody>().velocity.magnitude<MaxSpeed)
            GetComponent<Rigidbody>().velocity = _input*MoveSpeed;
        
        if (Input.GetKeyDown(KeyCode.R))
        {
            var scene = SceneManager.GetActiveScene().buildIndex;
            SceneManager.LoadScene(scene, LoadSceneMode.Single);
        }
        if (_isRotate && Input.GetKeyDown(KeyCode.E))
        {
            foreach (var piece in rotatePiece)
            {
                print("rotating");
                print(piece.name);
                // Uses _currentRotatePiece, which OnTriggerEnter sets together with _isRotate.
                _player.transform.position = _currentRotatePiece.transform.position;
                piece.transform.parent.Rotate(0, 90, 0, Space.World);

            }
        }

        if (_isRotate && Input.GetKeyDown(KeyCode.Q))
        {
            foreach (var piece in rotatePiece)
            {
                _player.transform.position = _currentRotatePiece.transform.position;
                piece.transform.parent.Rotate(0, -90, 0, Space.World);

            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.transform.CompareTag("Goal"))
        {
            print("gooallll");
            GameManager.CompleteLevel();
        }

        if (other.transform.CompareTag("Enemy"))
        {
            Die();
        }
        if (other.transform.CompareTag("CenterRotate"))
        {
            rotatePiece.Clear();
            List<GameObject> pieces = new List<GameObject>();
            _currentRotatePiece = other.gameObject.transform.parent.gameObject;
            // With no grandparent the ?. yields null, the name test fails, and only this trigger
            // is added.
            if (other.gameObject.transform.parent.parent?.name == "RotateLinked")
            {
                // The result includes the grandparent itself, but only transforms tagged
                // CenterRotate are kept.
                Transform[] transforms = other.gameObject.transform.parent.parent.GetComponentsInChildren<Transform>();
                foreach (Transform transform in transforms)
                {
                    if(transform.CompareTag("CenterRotate"))
                        pieces.Add(transform.gameObject);
                }
            }
            else
            {
                pieces.Add(other.gameObject);
            }

            foreach (var piece in pieces)
            {
                print(piece.name);
                rotatePiece.Add(piece);
            }

            _isRotate = true;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        // Runs for any trigger, yet _isRotate is cleared only for CenterRotate, so E and Q may
        // then loop over an empty list.
        rotatePiece.Clear();
        _currentRotatePiece = null;
        if (other.transform.CompareTag("CenterRotate"))
        {
            _isRotate = false;
        }
    }

    private static void Die()
    {
        var scene = SceneManager.GetActiveScene().buildIndex;
        SceneManager.LoadScene(scene, LoadSceneMode.Single);
    }
}
