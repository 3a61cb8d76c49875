/*
 * Drives the player's three skills (drawing walls, erasing them and digging terrain) through
 * command strings on a freshly loaded scene, with both enemies deactivated by the constructor.
 * Each test reads the outcome back from the scene: the baked Wall2D objects, the dug pixel count
 * of each terrain layer, the sound effects played, and the cooldown items' label, mask, icon and
 * button. Several tests first overwrite settings on PlayerActionState.Instance or
 * scene.skillSystem, such as cooldowns, thresholds and the start-on-entry flag, and only then run
 * commands, so that the new values take effect.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The three skills, aiming and cooldowns, the cooldown UI, the crosshair.</summary>
public class SkillTests : SceneTest
{
    public SkillTests()
    {
        // With the enemy and the sweeper inactive, nothing can move the player or damage walls and
        // terrain during a test.
        WithoutEnemies();
    }

    PlayerActionState State => PlayerActionState.Instance;

    SkillCooldownItem Item(int skill) => scene.skillItems[skill - 1];

    /// <summary>
    /// Returns null while the label object is inactive, so Assert.Null(Label(n)) means no countdown
    /// is shown, which differs from an empty text.
    /// </summary>
    string Label(int skill) => Item(skill).cooldownLabel.gameObject.activeSelf ? Item(skill).cooldownLabel.text : null;

    [Fact]
    public void DrawingBakesAWallOnTheWallLayerAndStartsSkillOnesCooldown()
    {
        Run("key Alpha1", "drag 2 -2 2 2", "wait 0.1");

        Wall2D wall = Walls().Single();
        Near(new Vector2(2f, -2f), wall.a);
        Near(new Vector2(2f, 2f), wall.b);
        Assert.Equal(LayerMask.NameToLayer("Wall"), wall.gameObject.layer);
        Assert.Same(wall.gameObject, Physics2D.OverlapPoint(new Vector2(2f, -1.5f), LayerMask.GetMask("Wall")).gameObject);
        Assert.Equal("draw", Played());
        // The label rounds up: about 3.9 seconds remain after the 0.1 s wait, and it shows "4".
        Assert.Equal("4", Label(1));
        Assert.Equal(PlayerActionState.Mode.Combat, State.CurrentMode);
        Assert.Equal(SkillSystem2D.Mode.None, scene.skillSystem.CurrentMode);

        string log = Output("key Alpha1");
        Assert.Contains("Skill 1 冷却中，剩余 3.", log);
        Assert.Equal(PlayerActionState.Mode.Combat, State.CurrentMode);
    }

    [Fact]
    public void AStrokeUnderMinimumBakesNothingAndALongOneIsClampedToMaxWallLength()
    {
        Run("key Alpha1", "drag -2 2 -1.98 2");
        Assert.Empty(Walls());
        Assert.Null(Label(1));
        Assert.Equal(SkillSystem2D.Mode.None, scene.skillSystem.CurrentMode);

        Run("key Alpha1", "drag -6 2 6 2");
        // A 12-unit stroke from x = -6 keeps its start and ends at x = 4, so the baked wall is 10
        // units long.
        Near(new Vector2(4f, 2f), Walls().Single().b);
    }

    [Fact]
    public void ErasingCutsAWallInTwoAndStartsSkillTwosCooldown()
    {
        Run("key Alpha1", "drag -4 -3 4 -3", "key Alpha2", "mouse 0 -3", "down", "wait 0.1", "up");

        Wall2D[] walls = Walls();
        Assert.Equal(2, walls.Length);
        // Erasing at x = 0 removes 0.6 on each side of the cursor, leaving the pieces -4..-0.6 and
        // 0.6..4.
        Near(new Vector2(-0.6f, -3f), walls[0].b);
        Near(new Vector2(0.6f, -3f), walls[1].a);
        Assert.Equal("draw erase", Played());
        Assert.Equal("3", Label(2));
        Assert.Equal(SkillSystem2D.Mode.None, scene.skillSystem.CurrentMode);
        Assert.Equal(PlayerActionState.Mode.Combat, State.CurrentMode);
    }

    [Fact]
    public void ErasingAtAnEndShortensTheWallAndRemovesResidueAndEnemyWalls()
    {
        // Zeroed cooldowns let the second Alpha1 and Alpha2 presses aim again without being
        // blocked.
        State.skill1Cooldown = 0f;
        State.skill2Cooldown = 0f;
        var residue = new GameObject("Residue");
        residue.transform.position = new Vector3(0f, -2f, 0f);
        scene.skillSystem.RegisterResidue(residue);
        // The collider spans x from -0.5 to 1.5 at y = -2, so the erase at (0, -2) reaches it just
        // as it reaches the residue.
        var enemyWall = new GameObject("AI_Wall") { layer = LayerMask.NameToLayer("Wall") };
        enemyWall.AddComponent<BoxCollider2D>().size = new Vector2(2f, 0.35f);
        enemyWall.transform.position = new Vector3(0.5f, -2f, 0f);

        Run("key Alpha1", "drag -2 2 2 2", "key Alpha2", "mouse 2 2", "down", "wait 0.1", "up");
        Near(new Vector2(1.4f, 2f), Walls().Single().b);

        Run("key Alpha2", "mouse 0 -2", "down", "wait 0.1", "up");
        // Unity's overloaded == makes a destroyed object compare equal to null.
        Assert.True(residue == null);
        Assert.True(enemyWall == null);
    }

    [Fact]
    public void EraseGeometryDropsShortPiecesAndAWallWhoseEndsBothCountAsInside()
    {
        State.skill1Cooldown = 0f;
        State.skill2Cooldown = 0f;
        scene.skillSystem.keepSegmentMinLength = 0.2f;
        Run("key Alpha1", "drag -2 2 2 2", "key Alpha2", "mouse 1.3 2", "down", "wait 0.1", "up");
        // The cut at 1.3 spans 0.7..1.9; the piece 1.9..2 is 0.1 long, under 0.2, so it is dropped
        // and the wall ends at 0.7.
        Near(new Vector2(0.7f, 2f), Walls().Single().b);

        // One end inside the circle, the other between r and r + boundaryEps: the whole wall goes.
        scene.skillSystem.boundaryEps = 0.2f;
        // The circle spans -0.3..0.9; the end at 1 lies 0.7 from the centre, within 0.6 + 0.2, so
        // the new wall goes and only the first remains.
        Run("key Alpha1", "drag 0 -2 1 -2", "key Alpha2", "mouse 0.3 -2", "down", "wait 0.1", "up");
        Assert.Single(Walls());
    }

    [Fact]
    public void DiggingClearsTheTopmostOpaqueLayerOfEachPixelInTheBox()
    {
        Run("key Alpha3", "drag -1 -1 1 1");
        // A 2×2 box clears 400 pixels, which is 20×20, on the top layer only; one cleared layer
        // reads as Water and none as Ground.
        Assert.Equal((400, 0, 0), (Dug(0), Dug(1), Dug(2)));
        Assert.Equal(TextureDigSystem.TerrainType.Water, scene.digSystem.GetTerrainAtPosition(Vector3.zero));
        Assert.Equal(TextureDigSystem.TerrainType.Ground, scene.digSystem.GetTerrainAtPosition(new Vector3(1.5f, 0f, 0f)));
        Assert.Equal("dig", Played());
        Assert.Equal("6", Label(3));

        Run("wait 6");
        // After the 6 s cooldown has run out, zeroing it lets the next two digs follow at once.
        State.skill3Cooldown = 0f;
        Run("key Alpha3", "drag 0 -1 2 1");
        // x 1..2 is still whole, so it adds 200 pixels to layer 0, while x 0..1 is already clear
        // there, so it adds 200 to layer 1.
        Assert.Equal((600, 200, 0), (Dug(0), Dug(1), Dug(2)));
        Run("key Alpha3", "drag -1 -1 0.5 1");
        // x -1..0 goes down to layer 1 (200 pixels) and x 0..0.5 to layer 2 (100), so two cleared
        // layers read as Lava and three as Void.
        Assert.Equal((600, 400, 100), (Dug(0), Dug(1), Dug(2)));
        Assert.Equal(TextureDigSystem.TerrainType.Lava, scene.digSystem.GetTerrainAtPosition(new Vector3(-0.5f, 0f, 0f)));
        Assert.Equal(TextureDigSystem.TerrainType.Void, scene.digSystem.GetTerrainAtPosition(new Vector3(0.25f, 0f, 0f)));
    }

    [Fact]
    public void ABoxOutOfRangeShowsRedAndDigsNothingAndOneOffTheTextureIsTrimmed()
    {
        player.position = new Vector3(-7f, -5f, 0f);
        // From (-7, -5) the box is out of reach, so the preview turns red and releasing the mouse
        // digs nothing.
        Run("key Alpha3", "mouse 5 3", "down", "mouse 7 5");
        Assert.Equal(Color.red, scene.digSystem.selectionPreview.startColor);
        Run("up");
        Assert.Equal(0, Dug(0));

        player.position = Vector3.zero;
        Run("key Escape", "key Alpha3", "drag 7 -1 9 1");
        // Only the 1×2 part of the box that lies on the texture is cleared, and the point x = 9
        // off the texture reads as Void.
        Assert.Equal(200, Dug(0));
        Assert.Equal(TextureDigSystem.TerrainType.Void, scene.digSystem.GetTerrainAtPosition(new Vector3(9f, 0f, 0f)));
    }

    [Fact]
    public void CancellingAimStartsNoCooldownAndSkillEndsAreAnnounced()
    {
        Run("key Alpha1", "key Escape");
        Assert.Equal(PlayerActionState.Mode.Combat, State.CurrentMode);
        Assert.Equal(SkillSystem2D.Mode.None, scene.skillSystem.CurrentMode);

        // The right click cancels the dig aim, so the following drag digs nothing and starts no
        // cooldown.
        Run("key Alpha3", "rightclick", "drag -1 -1 1 1");
        Assert.Equal(0, Dug(0));
        Assert.Null(Label(3));
        Assert.Equal("default", scene.crosshair.crosshairImage.sprite.name);

        Run("key Alpha2", "mouse 0 0", "down", "up");
        Assert.Contains("[UI] CooldownEnd skill=2", Output("wait 2.6"));
    }

    [Fact]
    public void CooldownStartsOnEntryWhenAskedAndAZeroCooldownRaisesNoEvents()
    {
        // With this flag the countdown starts as soon as the key is pressed, before any stroke.
        State.startCooldownOnEnter = true;
        Run("key Alpha1");
        Assert.Equal("4", Label(1));
        Run("drag -2 2 2 2", "wait 3.85");
        Assert.Null(Label(1));

        State.skill2Cooldown = 0f;
        State.startCooldownOnEnter = false;
        // With a zero cooldown, none of the printed lines mentions a cooldown.
        Assert.DoesNotContain("Cooldown", Output("key Alpha2", "mouse 0 2", "down", "up", "wait 0.1"));
        Assert.Null(Label(2));
    }

    [Fact]
    public void TheCooldownItemShowsMaskSecondsDimIconAndDisabledButtonUntilTheEnd()
    {
        Run("key Alpha1", "drag -2 2 2 2", "wait 1.5");
        SkillCooldownItem item = Item(1);
        Assert.Equal("3", Label(1));
        Assert.True(item.cooldownMask.enabled);
        // At 1.5 s into a 4 s cooldown, 2.5 s remain: 2.5 / 4 = 0.625.
        Assert.InRange(item.cooldownMask.fillAmount, 0.6f, 0.65f);
        Assert.Equal(0.501f, item.skillIcon.color.a, 3);
        Assert.False(item.skillButton.interactable);

        item.showOneDecimal = true;
        Run("wait 0.5");
        Assert.Equal("2.0", Label(1));

        Run("wait 2.1");
        Assert.Null(Label(1));
        Assert.False(item.cooldownMask.enabled);
        Assert.Equal(1f, item.skillIcon.color.a);
        Assert.True(item.skillButton.interactable);

        // A zero-length cooldown leaves the item idle, with no label, no mask and an interactable
        // button.
        item.BeginCooldown(0f);
        Run("wait 0.05");
        Assert.Null(Label(1));
        Assert.False(item.cooldownMask.enabled);
        Assert.True(item.skillButton.interactable);
    }

    [Fact]
    public void TheCrosshairFollowsTheMouseShowsTheAimedSkillAndHidesTheCursor()
    {
        Run("mouse 2 1", "key Alpha2");

        // The crosshair sits at the mouse's screen position.
        Assert.Equal((Vector2)Input.mousePosition, (Vector2)scene.crosshair.transform.position);
        Assert.Equal("erase", scene.crosshair.crosshairImage.sprite.name);
        Assert.False(Cursor.visible);
        Run("key Escape");
        Assert.Equal("default", scene.crosshair.crosshairImage.sprite.name);
    }
}
