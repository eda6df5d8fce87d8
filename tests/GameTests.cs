using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// One class, so tests run one at a time, each from a freshly loaded, empty level 1
public class GameTests
{
    /// <summary>
    /// Loading scene 1 clears every object left by an earlier test, but only once the frame below
    /// has run.
    /// </summary>
    public GameTests()
    {
        SceneManager.sceneCountInBuildSettings = 3;
        SceneManager.LoadScene(1);
        Engine.Frame();
        GameManager.CurrentLevel = 1;
    }

    private static int Active => SceneManager.GetActiveScene().buildIndex;

    /// <summary>
    /// The array's values go unused; its length sets how many frames run with the same keys held.
    /// </summary>
    private static void Frames(int count, params KeyCode[] held) => Array.ForEach(new int[count], _ => Engine.Frame(held));

    // A unit box; a trigger is tagged with its name
    private static Transform Box(string name, float x, float z, bool isTrigger = false)
    {
        var box = new GameObject(name) { tag = isTrigger ? name : "Untagged" };
        box.AddComponent<Collider>().isTrigger = isTrigger;
        box.transform.position = new Vector3(x, 0, z);
        return box.transform;
    }

    private static T Body<T>(string name, float x, float z = 0, bool isTrigger = false) where T : MonoBehaviour, new()
    {
        return Box(name, x, z, isTrigger).gameObject.AddComponent<Rigidbody>().gameObject.AddComponent<T>();
    }

    /// <summary>
    /// Rounding to three places absorbs float error; y is not compared.
    /// </summary>
    private static void AssertAt(float x, float z, Vector3 actual) => Assert.Equal((x, z), (MathF.Round(actual.x, 3), MathF.Round(actual.z, 3)));

    [Fact]
    public void MenuLevelButtonLoadsItsSceneAndCompletingTheLastLevelWins()
    {
        var output = new System.IO.StringWriter();
        Console.SetOut(output);
        // As after a win: the button must set level 2, the last
        GameManager.CurrentLevel = 0;
        new GameObject("Menu").AddComponent<ButtonManager>().LevelStartButtonClick(2);
        Engine.Frame();
        Assert.Equal(2, Active);
        GameManager.CompleteLevel();
        Engine.Frame();
        Assert.Equal(0, Active);
        Assert.Contains("You Win!", output.ToString());
    }

    [Fact]
    public void QuitButtonQuits()
    {
        var quit = false;
        Application.quitting += () => quit = true;
        new GameObject("Menu").AddComponent<ButtonManager>().QuitButtonClick();
        Assert.True(quit);
    }

    [Fact]
    public void HeldKeysMoveThePlayerAndReleaseStopsIt()
    {
        var player = Body<PlayerMovement>("Player", 0).transform;
        // The first frame only sets the velocity, so moves land in frames 2 to 12, the last being
        // the first released one: 11 × 1.6 × 0.02 = 0.352 per axis.
        Frames(11, KeyCode.D, KeyCode.UpArrow);
        Frames(5);
        // Each Update sets the velocity that the next frame moves by: 11 frames at 1.6 a second
        AssertAt(0.352f, 0.352f, player.position);
    }

    [Theory]
    [InlineData("R")]
    [InlineData("fall")]
    [InlineData("Enemy")]
    public void RFallingAndEnemiesReloadTheLevel(string cause)
    {
        Body<PlayerMovement>("Player", 0).transform.position += new Vector3(0, cause == "fall" ? -2.1f : 0, 0);
        // At 0.5 away the enemy trigger is under the engine's 1-unit overlap distance; at 9 it is
        // out of reach.
        Box("Enemy", cause == "Enemy" ? 0.5f : 9, 0, true);
        Engine.Frame(cause == "R" ? new[] { KeyCode.R } : []);
        Assert.Equal(1, Active);
        // A reload leaves scene 1 active, so the cleared player is what shows it happened.
        Assert.Null(GameObject.Find("Player"));
    }

    [Fact]
    public void ReachingTheGoalCompletesTheLevel()
    {
        Body<PlayerMovement>("Player", 0);
        Box("Goal", 1, 0, true);
        // Frame 2 moves the player to x 0.032, under 1 from the goal, so the trigger fires and
        // scene 2 loads at that frame's end.
        Frames(2, KeyCode.D);
        Assert.Equal(2, Active);
    }

    // A piece under the group (null: at the root), holding a CenterRotate trigger
    private static Transform Piece(Transform group, float x)
    {
        var piece = Box("Piece", x, 0);
        piece.parent = group;
        Box("CenterRotate", x, 0, true).parent = piece;
        return piece;
    }

    [Fact]
    public void EAndQTurnThePiecesThePlayerStandsIn()
    {
        var linked = new GameObject("RotateLinked").transform;
        var (alone, first, second) = (Piece(null, 2), Piece(linked, 5), Piece(linked, 8));
        var player = Body<PlayerMovement>("Player", 2.3f).transform;
        Engine.Frame(KeyCode.E);
        AssertAt(2, 0, player.position);
        Engine.Frame(KeyCode.Q);
        // The linked group turns together; off the piece, E turns nothing
        player.position = new Vector3(5, 0, 0);
        Engine.Frame(KeyCode.E);
        player.position = new Vector3(5, 0, 3);
        Engine.Frame(KeyCode.E);
        // Forward is (sin yaw, 0, cos yaw), so (1, 0) is one quarter turn; a second E would give
        // (0, -1).
        AssertAt(1, 0, first.forward);
        AssertAt(1, 0, second.forward);
        AssertAt(0, 1, alone.forward);
    }

    [Theory]
    [InlineData(Patrol.EnemySpeed.Normal, 1.5f)]
    [InlineData(Patrol.EnemySpeed.Slow, 0.75f)]
    [InlineData(Patrol.EnemySpeed.Fast, 3f)]
    public void EnemiesWaitForAKeyThenPatrolAtTheirSpeed(Patrol.EnemySpeed speed, float perSecond)
    {
        Body<Patrol>("Enemy", 0, 0, true).enemySpeed = speed;
        // 50 frames of 0.02 s are one second, so z equals the speed per second.
        Frames(5);
        Frames(50, KeyCode.W);
        AssertAt(0, perSecond, GameObject.Find("Enemy").transform.position);
    }

    [Theory]
    [InlineData("ahead", -1, 0)]
    [InlineData("ahead left", 1, 0)]
    [InlineData("ahead left right", 0, -1)]
    [InlineData("Terrain", 0, 1)]
    [InlineData("trigger", 0, 1)]
    public void EnemiesTurnLeftThenRightThenBackAndSkipTerrainAndTriggers(string walls, float x, float z)
    {
        // Starting at z 0.2, a snap shows as z 0, while an ignored wall leaves 0.2 + 0.03 = 0.23.
        var enemy = Body<Patrol>("Enemy", 0, 0.2f, true).transform;
        Box("Wall", 0, 1, walls == "trigger").gameObject.layer = walls == "Terrain" ? LayerMask.NameToLayer("Terrain") : 0;
        // With right = (forward.z, 0, -forward.x), left of a +z facing is -x; a wall to the left
        // as well sends it to +x, walls on three sides to -z.
        Box("Wall", walls.Contains("left") ? -1 : 9, 0);
        Box("Wall", walls.Contains("right") ? 1 : 9, 0);
        Engine.Frame(KeyCode.W);
        // Snapped to the half-unit grid before a turn, it moves 0.03 the way it faces
        AssertAt(x * 0.03f, walls.Contains("ahead") ? z * 0.03f : 0.23f, enemy.position);
    }

    [Fact]
    public void DestroyRemovesTheObjectOnceItsLifetimeHasPassed()
    {
        new GameObject("Spark").AddComponent<Destroy>().lifetime = 1;
        // A lifetime of 1 is 50 frames of 0.02 s.
        Frames(49);
        Assert.NotNull(GameObject.Find("Spark"));
        Engine.Frame();
        Assert.Null(GameObject.Find("Spark"));
    }
}
