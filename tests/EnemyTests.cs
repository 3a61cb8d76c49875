/*
 * Tests the enemy side of the scene by scripting input and simulated time through Run, then
 * reading back positions, angles, hit points, layers and log output. It covers camera follow, the
 * chaser, enemy bullets, the three AiSkill casts, the sweeper and dig mode. Each test first
 * switches off the actors it does not measure. CastNext chooses AiSkill's next skill by giving
 * SeedFor a predicate on the next Random.Range(0, 3) draw.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The camera, the enemies and the mask system.</summary>
public class EnemyTests : SceneTest
{
    Transform enemy => scene.enemy.transform;

    /// <summary>
    /// Names must match exactly, so instantiated objects are looked up with their "(Clone)" suffix.
    /// </summary>
    static int Count(string name) => Object.FindObjectsOfType<Transform>().Count(t => t.name == name);

    [Fact]
    public void TheCameraFollowsThePlayerSmoothlyAndStaysInsideItsBounds()
    {
        WithoutEnemies();
        Transform cam = Camera.main.transform;
        player.position = new Vector3(3f, 0f, 0f);
        Run("wait 0.02");
        // After one short step the camera has left the origin but not yet reached x 3, which tells
        // smoothing apart from snapping.
        Assert.InRange(cam.position.x, 0.01f, 2.9f);
        Run("wait 1");
        Near(new Vector2(3f, 0f), cam.position);
        Assert.Equal(-10f, cam.position.z);

        var follow = cam.GetComponent<CameraFollow2D>();
        follow.useBounds = true;
        follow.minBounds = new Vector2(-20f, -10f);
        follow.maxBounds = new Vector2(20f, 10f);
        follow.target = new GameObject("Far").transform;
        follow.target.position = new Vector3(15f, 8f, 0f);
        Run("wait 2");
        // With bounds on, the view edge stops at the bound. For a half-height of 6 on a 16:9
        // screen the half-width is 6 × 16 / 9 ≈ 10.67, so the target (15, 8) gives x = 20 − 10.67
        // ≈ 9.33 and y = 10 − 6 = 4.
        Near(new Vector2(20f - 6f * 16f / 9f, 4f), cam.position);
    }

    [Fact]
    public void TheEnemyChasesToStopDistanceTurnsToThePlayerAndIsSlowedByWater()
    {
        scene.sweeper.SetActive(false);
        scene.enemy.GetComponent<AiAtt>().enabled = false;
        scene.enemy.GetComponent<AiSkill>().enabled = false;
        ClearTerrain(1);
        Run("wait 1");
        Assert.InRange(Vector2.Distance(new Vector2(6f, 4f), enemy.position), 1.4f, 1.6f);

        Run("wait 4");
        // After five seconds the enemy rests 2.9 to 3 units from the origin, at the stop distance
        // and never inside it.
        Assert.InRange(Vector2.Distance(Vector2.zero, enemy.position), 2.9f, 3f);
        float toPlayer = Mathf.Atan2(-enemy.position.y, -enemy.position.x) * Mathf.Rad2Deg - 90f;
        // Adding 1 before wrapping into 0..360 accepts errors of ±1 degree across the wrap. An
        // error of −0.5 gives 0.5, and so does an error of 359.5.
        Assert.InRange(Mathf.Repeat(enemy.eulerAngles.z - toPlayer + 1f, 360f), 0f, 2f);
    }

    [Fact]
    public void TheEnemyShootsThePlayerEveryFireRateAndNotItself()
    {
        ActorHealth self = StillEnemy(3f, 0f);
        scene.enemy.GetComponent<AiAtt>().enabled = true;
        Run("wait 0.5");
        // Within half a second one shot costs the player 1 hit point while the enemy keeps its 5,
        // so its own bullet does not hurt it.
        Assert.Equal(19, playerHealth._hp);
        Assert.Equal(5, self._hp);

        Run("wait 2");
        Assert.Equal(18, playerHealth._hp);
    }

    [Fact]
    public void AnEnemyBulletDiesOnAWallAndAfterItsLifetime()
    {
        StillEnemy(6f, 4f);
        var wall = new GameObject("Wall") { layer = LayerMask.NameToLayer("Wall") };
        wall.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 4f);
        wall.transform.position = new Vector3(2f, 0f, 0f);
        GameObject prefab = scene.enemy.GetComponent<AiAtt>().bulletPrefab;

        // Flying along (1, −1) from (0, 3), this bullet meets the wall near x = 2 at about y = 1,
        // inside the wall's span of y −2 to 2.
        var toWall = Object.Instantiate(prefab, new Vector3(0f, 3f, 0f), Quaternion.identity).GetComponent<AiBullet>();
        toWall.Launch(new Vector2(1f, -1f));
        // atan2(−1, 1) is −45 degrees, and minus 90 gives −135, which reads back as 225, so the
        // bullet's up axis points along its flight.
        Assert.InRange(toWall.transform.eulerAngles.z, 224f, 226f);
        var away = Object.Instantiate(prefab, new Vector3(-3f, 0f, 0f), Quaternion.identity).GetComponent<AiBullet>();
        away.Launch(Vector2.zero);
        Run("wait 0.5");
        Assert.True(toWall == null);
        Assert.True(away != null);

        Run("wait 5");
        Assert.True(away == null);
        Assert.Equal(20, playerHealth._hp);
    }

    [Fact]
    public void AiSkillDrawsAWallTowardThePlayerThatLastsWallDuration()
    {
        StillEnemy(6f, 4f);
        AiSkill skill = CastNext(0);
        Run("wait 0.2");
        skill.enabled = false;
        GameObject wall = Object.FindObjectsOfType<LineRenderer>().Single(l => l.name == "AI_Wall").gameObject;
        Assert.Equal(LayerMask.NameToLayer("Wall"), wall.layer);
        Assert.True(Vector2.Distance(wall.GetComponent<LineRenderer>().GetPosition(1), Vector2.zero) <= 1.5f);

        Run("wait 7.5");
        // Still alive 7.7 seconds in and gone at 8.2, which brackets the wall's lifetime from its
        // cast at about 0.1.
        Assert.True(wall != null);
        Run("wait 0.5");
        Assert.True(wall == null);
    }

    [Fact]
    public void AiSkillErasesWallsNearThePlayer()
    {
        StillEnemy(6f, 4f);
        Run("key Alpha1", "drag -1 1 1 1");
        CastNext(1);
        Run("wait 0.2");
        Assert.Empty(Walls());
    }

    [Fact]
    public void AiSkillDigsNearThePlayerAfterASweptWarningAndTrimsAtTheMapEdge()
    {
        StillEnemy(6f, 4f);
        player.position = new Vector3(7.5f, 0f, 0f);
        AiSkill skill = CastNext(2);
        Run("wait 0.5");
        skill.enabled = false;
        LineRenderer box = skill.GetComponent<LineRenderer>();
        Assert.Equal((5, skill.previewColor), (box.positionCount, box.startColor));
        GameObject cursor = skill.transform.GetComponentsInChildren<Transform>().Single(t => t.name == "Cursor(Clone)").gameObject;
        Assert.True(cursor.activeSelf);
        Assert.Equal(0, Dug(0));

        Run("wait 1");
        // Once the warning ends, Dug(0) rises from 0 to at most 40 × 40, Dug(1) stays 0 and the
        // cursor is hidden.
        Assert.InRange(Dug(0), 1, 40 * 40);
        Assert.Equal(0, Dug(1));
        Assert.False(cursor.activeSelf);
    }

    /// <summary>The still enemy's AiSkill casts the chosen skill a tenth of a second from now.</summary>
    AiSkill CastNext(int choice)
    {
        AiSkill skill = scene.enemy.GetComponent<AiSkill>();
        skill.enabled = true;
        skill.skillInterval = 0.1f;
        // The predicate holds when the next Random.Range(0, 3) returns choice; these tests use 0
        // for the wall, 1 for erasing and 2 for digging.
        SeedFor(() => Random.Range(0, 3) == choice);
        return skill;
    }

    [Fact]
    public void TheRectangleAttackHitsThePlayerThroughDamageableEntityAfterTheWarning()
    {
        WithoutEnemies();
        ActorHealth target = playerHealth;
        scene.sweeper.SetActive(true);
        scene.sweeper.transform.position = new Vector3(-3f, 0f, 0f);
        var sweep = scene.sweeper.GetComponent<EnemyBehavior>();
        sweep.offsetRadius = 0f;
        // Values of 0.35 and above lead to the rectangle attack, while the spawn test uses values
        // below 0.35.
        SeedFor(() => Random.value >= 0.35f);

        Run("wait 0.5");
        LineRenderer box = scene.sweeper.GetComponent<LineRenderer>();
        Assert.Equal((5, sweep.warningColor), (box.positionCount, box.startColor));
        Assert.Equal(20, target._hp);

        string log = Output("wait 0.6");
        Assert.Contains("Player 被擊中了！ 受到傷害: 99", log);
        // Hit points are not clamped at zero, so 20 − 99 leaves −79, and the player is destroyed.
        Assert.Equal(20 - 99, target._hp);
        Assert.True(scene.player == null);
    }

    [Fact]
    public void TheSweeperSpawnsItsPrefabInRangeAndWalksToThePlayerOutOfRange()
    {
        StillEnemy(6f, 4f);
        scene.sweeper.SetActive(true);
        scene.sweeper.transform.position = new Vector3(-3f, 0f, 0f);
        SeedFor(() => Random.value < 0.35f);
        Host.Step();
        Assert.Equal(1, Count("Minion(Clone)"));

        scene.sweeper.transform.position = new Vector3(-20f, 0f, 0f);
        Run("wait 1");
        // Out of range the sweeper walks instead, covering 2 units toward the player in one
        // second.
        Near(new Vector2(-18f, 0f), scene.sweeper.transform.position);
    }

    [Fact]
    public void TheMaskSystemTogglesAndRecordsDigAreasInRangeOnly()
    {
        WithoutEnemies();
        Assert.Contains("挖洞模式開啟", Output("key E"));
        Run("mouse 1 1", "down", "mouse 3 3");
        SpriteRenderer preview = scene.maskSystem.GetComponentInChildren<SpriteRenderer>();
        float units = preview.sprite.rect.width / preview.sprite.pixelsPerUnit;
        // Dragging from (1, 1) to (3, 3) gives a 2 × 2 preview in world units.
        Near(new Vector2(2f, 2f), preview.transform.localScale * units);
        Run("up", "drag 13 0 15 0");

        Assert.Equal(1, scene.maskSystem.GetDigDepthAtPosition(new Vector2(2f, 2f)));
        Assert.Equal(0, scene.maskSystem.GetDigDepthAtPosition(new Vector2(5f, 5f)));
        Assert.Equal(0, scene.maskSystem.GetDigDepthAtPosition(new Vector2(14f, 0f)));
        Transform area = Object.FindObjectsOfType<Transform>().Single(t => t.name == "DigArea(Clone)");
        Near(new Vector2(2f, 2f), area.position);
        Near(new Vector2(2f, 2f), area.localScale);

        Assert.Contains("挖洞模式關閉", Output("key E"));
        Run("drag -3 -3 -1 -1");
        Assert.Equal(0, scene.maskSystem.GetDigDepthAtPosition(new Vector2(-2f, -2f)));
    }
}
