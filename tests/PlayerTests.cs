/*
 * Tests the player by scripting keys, mouse moves and waits through Run, then reading position,
 * facing, played sounds, hit points, the health bar and spawned objects. Played() gives the sound
 * names so far, separated by spaces, and the shooting test counts them.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The player: move, terrain, shoot, health.</summary>
public class PlayerTests : SceneTest
{
    [Fact]
    public void AxesMoveThePlayerAtMoveSpeedAndItTurnsTowardTheMouse()
    {
        WithoutEnemies();
        Run("hold D 1", "wait 1", "mouse 5 -5", "wait 1");

        Near(new Vector2(5f, 0f), player.position);
        // Holding D for a second moves the player 5 units. The mouse at (5, −5) is then straight
        // below, and atan2(−5, 0) = −90 minus 90 gives −180, which reads as 180.
        Assert.InRange(player.eulerAngles.z, 178f, 182f);
    }

    [Fact]
    public void SpeedAboveMaxSpeedIsClamped()
    {
        WithoutEnemies();
        scene.player.GetComponent<PlayerController2D>().moveSpeed = 8f;
        Run("hold D 1");

        // A move speed of 8 still covers only 6.5 units in a second, which is the cap.
        Near(new Vector2(6.5f, 0f), player.position);
    }

    [Fact]
    public void WaterHalvesSpeedAndStartsTheSwimLoop()
    {
        WithoutEnemies();
        Run("key Alpha3", "drag -8 -6 8 6", "hold D 1");

        // Water painted from (−8, −6) to (8, 6) halves the 5 units to 2.5.
        Near(new Vector2(2.5f, 0f), player.position);
        AudioSource swim = scene.player.GetComponent<PlayerMusic>().loopSource;
        Assert.True(swim.isPlaying);
        Assert.Equal("swim", swim.clip.name);
    }

    [Fact]
    public void LavaCostsOneHpASecondAndVoidKills()
    {
        WithoutEnemies();
        ClearTerrain(2);
        Run("wait 3.5");
        // Three and a half seconds on lava cost 3 hit points, one for each whole second.
        Assert.Equal(17, playerHealth._hp);

        ClearTerrain(3);
        Run("wait 0.1");
        Assert.True(scene.player == null);
    }

    [Fact]
    public void AShotTakesHpFromTheEnemyAndLeavesResidueForTheSkillSystem()
    {
        ActorHealth enemy = StillEnemy(3f, 0f);
        Run("mouse 3 0", "click", "wait 0.5");

        Assert.Equal(4, enemy._hp);
        Assert.Empty(Object.FindObjectsOfType<Bullet2D>());
        Assert.Equal("shoot", Played());
        GameObject residue = Object.FindObjectsOfType<SpriteRenderer>().Single(r => r.name == "Residue(Clone)").gameObject;
        Assert.Equal(LayerMask.NameToLayer("Residue"), residue.layer);
        Assert.NotNull(residue.GetComponent<CircleCollider2D>());
        Assert.Equal(4, residue.GetComponent<SpriteRenderer>().sortingOrder);

        // In Alpha2 mode, a press on the residue's spot removes the residue.
        Run("key Alpha2", "mouse 3 0", "down", "up");
        Assert.True(residue == null);
    }

    [Fact]
    public void AutoFiresAtItsRateSemiAutoOncePerPressAndNoneWhileAiming()
    {
        WithoutEnemies();
        Run("mouse 3 0", "down", "wait 0.5", "up");
        // The sound count keeps growing: five shots while the button is held for half a second,
        // one more for the semi-auto press, and none while aiming.
        Assert.Equal(5, Played().Split(' ').Length);

        scene.player.GetComponent<PlayerShooting2D>().fireMode = PlayerShooting2D.FireMode.SemiAuto;
        Run("down", "wait 0.5", "up");
        Assert.Equal(6, Played().Split(' ').Length);

        Run("key Alpha1", "down", "wait 0.5");
        Assert.Equal(6, Played().Split(' ').Length);
    }

    [Fact]
    public void DamageFlashesRaisesEventsAndDeathTakesTheActorAndItsHealthBar()
    {
        WithoutEnemies();
        Run("wait 0.1");
        ActorHealth health = playerHealth;
        int damaged = 0, died = 0;
        health.onDamaged.AddListener(() => damaged++);
        health.onDied.AddListener(() => died++);
        PlayerUIManager bar = Object.FindObjectOfType<PlayerUIManager>();

        health.ReceiveDamage(5);
        Assert.Equal(health.flashColor, scene.player.GetComponent<SpriteRenderer>().color);
        Run("hold D 0.5");
        Assert.Equal(Color.white, scene.player.GetComponent<SpriteRenderer>().color);
        Assert.Equal("15 / 20", bar.healthText.text);
        Assert.Equal(15f, bar.healthSlider.value);
        // The health bar follows the player, 3 units above it.
        Near(player.position + new Vector3(0f, 3f, 0f), bar.transform.position);

        health.ReceiveDamage(99);
        // The 99 hit raises both events, for two damage events in all and one death.
        Assert.Equal((2, 1), (damaged, died));
        Run("wait 0.1");
        Assert.True(scene.player == null);
        Assert.True(bar == null);
    }

    [Fact]
    public void HitsInsideTheInvulnerabilityWindowAreDroppedAndEveryHitCostsAtLeastOne()
    {
        WithoutEnemies();
        Run("wait 0.1");
        playerHealth.ReceiveDamage(0);
        playerHealth.ReceiveDamage(3);
        // A hit of 0 still costs 1, and the 3 that follows at once falls inside the
        // invulnerability window.
        Assert.Equal(19, playerHealth._hp);

        Run("wait 0.25");
        playerHealth.ReceiveDamage(3);
        // A quarter second later the window is over, and the full 3 is taken.
        Assert.Equal(16, playerHealth._hp);
    }

    [Fact]
    public void WithoutDestroyOnDeathTheActorStaysAndEachFurtherHitDiesAgain()
    {
        WithoutEnemies();
        ActorHealth health = playerHealth;
        health.destroyOnDeath = false;
        health.invincibleTime = 0f;
        int died = 0;
        health.onDied.AddListener(() => died++);

        health.ReceiveDamage(20);
        health.ReceiveDamage(1);
        Run("wait 0.1");

        // With no invulnerability the hit after death raises onDied again, and the actor is kept.
        Assert.Equal(2, died);
        Assert.True(scene.player != null);
    }
}
