// The editor's part: builds each scene in code as it loads; plays from standard input.
using UnityEngine;
using UnityEngine.SceneManagement;

var quit = false;
ButtonManager menu = null;
Application.quitting += () => quit = true;
SceneManager.sceneCountInBuildSettings = 3;
// Subscribed before the first load so that every load, the first included, builds its scene by
// index.
SceneManager.sceneLoaded += (scene, mode) => Build(scene.buildIndex);
SceneManager.LoadScene(0);
// LoadScene only marks scene 0 as pending; this frame ends by clearing the object list and
// building the menu.
Engine.Frame();
for (string line; !quit && (line = Console.ReadLine()) != null;)
{
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (menu != null && words is ["quit"])
    {
        menu.QuitButtonClick();
    }
    else if (menu != null && words is ["click", var number] && int.TryParse(number, out var scene))
    {
        menu.LevelStartButtonClick(scene);
        Engine.Frame();
    }
    else if (words.All(w => int.TryParse(w, out _) || Enum.TryParse<KeyCode>(w, true, out _)))
    {
        var held = words.Where(w => !int.TryParse(w, out _)).Select(w => Enum.Parse<KeyCode>(w, true)).ToArray();
        // The last number counts the frames, one if none: "D 10" holds D for ten frames, and an
        // empty line runs one frame with nothing held.
        var frames = words.Where(w => int.TryParse(w, out _)).Select(int.Parse).DefaultIfEmpty(1).Last();
        for (var i = 0; i < frames; i++)
        {
            Engine.Frame(held);
        }
    }
    else
    {
        Console.WriteLine($"skipped: {line}");
        continue;
    }
    Console.WriteLine($"scene {SceneManager.GetActiveScene().buildIndex}");
    foreach (var script in MonoBehaviour.FindObjectsOfType<MonoBehaviour>())
    {
        Console.WriteLine($"  {script.name} at {script.transform.position} facing {script.transform.forward}");
    }
}

void Build(int scene)
{
    // Loading has already cleared every object, so the old menu is dropped; only scene 0 sets it
    // again, and scenes 1 and 2 get the same level.
    menu = null;
    if (scene == 0)
    {
        menu = new GameObject("Menu").AddComponent<ButtonManager>();
        return;
    }
    Box("Player", 0, 0).AddComponent<Rigidbody>().gameObject.AddComponent<PlayerMovement>();
    Box("Goal", 3, 0, true);
    Box("Enemy", -2, 0, true).AddComponent<Rigidbody>().gameObject.AddComponent<Patrol>();
    // The enemy's lane, walled from z -1 to 3
    for (var z = -1; z < 4; z++)
    {
        // Walls at x -3 and -1 flank the lane at x -2; those at z -1 and 3 sit across it, closing
        // z 0 to 2.
        Box("Wall", -3, z);
        Box("Wall", z is -1 or 3 ? -2 : -1, z);
    }
    var piece = Box("Piece", 1, 0).transform;
    // Both children are under the piece, so turning it carries them.
    Box("CenterRotate", 1, 0, true).transform.parent = piece;
    Box("Wall", 1, 1).transform.parent = piece;
    new GameObject("Spark").AddComponent<Destroy>().lifetime = 1.5f;
}

// A trigger is tagged with its name
GameObject Box(string name, float x, float z, bool isTrigger = false)
{
    var box = new GameObject(name) { tag = isTrigger ? name : "Untagged" };
    box.transform.position = new Vector3(x, 0, z);
    box.AddComponent<Collider>().isTrigger = isTrigger;
    return box;
}
