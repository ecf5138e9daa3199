/*
 * Builds small character objects by hand in the stub engine and checks Character behaviour: hiding
 * enemies at start, the damage pop-up and effects for each outcome, the poison tick, stance
 * countdowns and hit stop. Make puts together a tagged root with a model and shadow child, a
 * Fighter and an Animator, then runs one frame. Hit calls Damage with the scene's Player as
 * attacker and returns the newest child of MainPanel, which is the pop-up it spawned. Later checks
 * advance time with RunFrame and RunUntilIdle. Destroyed objects are tested with == null, because
 * the stub makes them compare equal to null while the reference itself stays set.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CharacterTests : TownTest
{
    class Fighter : Character
    {
        /// <summary>
        /// This gives the tests a way to set the inherited deathFlg, to reach the 死亡 outcome.
        /// </summary>
        public void Die() { deathFlg = true; }
    }

    /// <summary>
    /// The hierarchy is: root (the given tag, at (1, 0, 2), with a Rigidbody) &gt; Model &gt; Body
    /// (childTag), with BlobShadowProjector as a second child of the root.
    /// </summary>
    static Fighter Make(string tag, string childTag = "Character")
    {
        var go = new GameObject("Fighter") { tag = tag };
        go.transform.position = new Vector3(1, 0, 2);
        go.AddComponent<Rigidbody>();
        var model = new GameObject("Model") { tag = "Model" };
        model.transform.SetParent(go.transform);
        new GameObject("Body") { tag = childTag }.transform.SetParent(model.transform);
        new GameObject("BlobShadowProjector").transform.SetParent(go.transform);
        // Fighter is added after the children, because AddComponent wakes a component at once on
        // an active scene object, and at that point the tree must already be complete.
        var fighter = go.AddComponent<Fighter>();
        fighter.anim = go.AddComponent<Animator>();
        fighter.chrParam.hp = fighter.chrParam.maxHp = 100;
        // One frame runs before returning, so every test starts from the state after the first
        // frame, which StartHidesPlainEnemiesOutsideBossFightsOnly checks.
        EngineHost.RunFrame();
        return fighter;
    }

    static Text Hit(Character target, int damage, int type = 0, Vector3 knockback = default(Vector3))
    {
        // The hit point is the target's own position, and the attacker is always the scene's
        // Player object.
        target.Damage(damage, knockback, target.transform.position, type, GameObject.Find("Player"));
        // Children are enumerated in the order they were added, so Last() is the pop-up this hit
        // just created.
        return GameObject.Find("MainPanel").transform.Cast<Transform>().Last().GetComponent<Text>();
    }

    /// <summary>
    /// Instantiated copies carry the "(Clone)" suffix, so this finds any spawned effect by its
    /// prefab name.
    /// </summary>
    static bool Spawned(string name) { return GameObject.Find(name + "(Clone)") != null; }

    [Fact]
    public void StartHidesPlainEnemiesOutsideBossFightsOnly()
    {
        var enemy = Make("EnemyParent", "Enemy");
        var summon = Make("EnemyParent", "Summon");
        var golem = Make("EnemyParent", "Golem");
        // bossFlg is read when a character starts, so only the fighter made after this line counts
        // as being in a boss fight.
        common.bossFlg = true;
        var boss = Make("EnemyParent", "Enemy");

        Assert.Equal("Body", enemy.childObject.name);
        Assert.False(enemy.modelObject.activeSelf);
        Assert.False(enemy.transform.FindChild("BlobShadowProjector").gameObject.activeSelf);
        // Only a plain Enemy-tagged body outside a boss fight is hidden. Summon, Golem and a
        // boss-fight Enemy stay visible.
        Assert.True(summon.modelObject.activeSelf && golem.modelObject.activeSelf && boss.modelObject.activeSelf);
        enemy.SetModelActivate(true);
        Assert.True(enemy.modelObject.activeSelf);
        Assert.True(enemy.transform.FindChild("BlobShadowProjector").gameObject.activeSelf);
    }

    [Fact]
    public void DamageShowsAFollowingPopUpForEachOutcome()
    {
        var player = Make("PlayerParent");
        var enemy = Make("EnemyParent", "Summon");

        // A type 0 hit on the player gives a red number, sets the Dmg bool, puts the knockback
        // straight into the velocity, spawns blood and adds an iTween to the camera parent.
        var text = Hit(player, 30, 0, new Vector3(4, 0, 0));
        Assert.Equal("30", text.text);
        Assert.Equal(Color.red, text.color);
        Assert.True(player.anim.GetBool("Dmg"));
        Assert.Equal(new Vector3(4, 0, 0), player.GetComponent<Rigidbody>().velocity);
        Assert.True(Spawned("BloodNormal"));
        Assert.NotNull(GameObject.Find("ParentCameraObject").GetComponent<iTween>());
        player.transform.position = new Vector3(5, 0, 5);
        EngineHost.RunFrame();
        // After one frame, the pop-up has followed the target to its new position.
        Assert.Equal(player.transform.position, text.transform.position);
        EngineHost.RunUntilIdle(120);
        // Within 120 frames the pop-up is destroyed. Assert.Null would fail here because the
        // reference is still set, so == null is used instead.
        Assert.True(text == null);

        player.chrParam.soulSeq = 13;
        Hit(player, 30, 0, new Vector3(4, 0, 0));
        // With soulSeq 13, the knockback is halved: (4, 0, 0) becomes (2, 0, 0).
        Assert.Equal(new Vector3(2, 0, 0), player.GetComponent<Rigidbody>().velocity);

        Assert.Equal(Color.white, Hit(enemy, 30).color);
        Hit(enemy, 30, 2);
        Assert.Equal(new Vector3(2, 2, 2), GameObject.Find("Hit_02(Clone)").transform.localScale);
        Hit(enemy, 30, 3);
        Assert.True(Spawned("ArcaneImpactNormal"));
        // Damage of -45 on an enemy shows "45" in yellow at size 30, while -2, -1 and 0 on the
        // player give the guard and evade texts below.
        text = Hit(enemy, -45);
        Assert.Equal(new object[] { "45", Color.yellow, 30 }, new object[] { text.text, text.color, text.fontSize });
        Assert.Equal("ガード", Hit(player, -2).text);
        Assert.Equal("GuardEffect(Clone)", player.transform.Cast<Transform>().Last().name);
        Assert.Equal("回避", Hit(player, -1).text);
        Assert.Equal("回避", Hit(player, 0).text);
        Assert.Equal("忍び足", Hit(player, 30, 7).text);

        player.chrParam.hp = 50;
        // Type 5 raises hp from 50 to 80 and spawns Hit_hp. Type 6 then leaves hp at the maxHp of
        // 100 and spawns Hit_sp.
        Hit(player, 30, 5);
        Assert.Equal(80, player.chrParam.hp);
        Assert.True(Spawned("Hit_hp"));
        Hit(player, 30, 6);
        Assert.Equal(100, player.chrParam.hp);
        Assert.True(Spawned("Hit_sp"));

        player.chrParam.parryTime = 1;
        player.anim.SetBool("ParryFlg", true);
        // An open parry window (parryTime 1 and ParryFlg set) turns the hit into a reflect. It
        // spawns a ParticleHitTestScript child owned by the player, with knockback 15 and damage
        // rate 0.75, closes the window and leaves hp untouched.
        Assert.Equal("リフレクト", Hit(player, 30).text);
        var reflect = player.transform.Cast<Transform>().Last().GetComponent<ParticleHitTestScript>();
        Assert.Equal(new object[] { player.gameObject, 15f, 0.75f }, new object[] { reflect.parentObject, reflect.knockbackValue, reflect.dmgRate });
        Assert.Equal(0, player.chrParam.parryTime);
        Assert.False(player.anim.GetBool("ParryFlg"));
        Assert.Equal(100, player.chrParam.hp);

        player.chrParam.backFlg = true;
        // backFlg turns any hit into the 無敵 text, and a dead character shows 死亡.
        Assert.Equal("無敵", Hit(player, 30).text);
        player.Die();
        Assert.Equal("死亡", Hit(player, 30).text);
    }

    [Theory]
    [InlineData(1000, 20)]
    [InlineData(30, 1)]
    [InlineData(5000, 40)]
    public void PoisonTakesTwoPercentOfMaxHpEverySixtyFramesWithinOneToForty(int maxHp, int damage)
    {
        var player = Make("PlayerParent");
        player.chrParam.hp = player.chrParam.maxHp = maxHp;
        player.poisonCount = 2;
        for (int i = 0; i < 60; i++)
        {
            EngineHost.RunFrame();
        }

        Assert.Equal(maxHp - damage, player.chrParam.hp);
        // After 60 frames there is exactly one tick, so poisonCount drops from 2 to 1.
        Assert.Equal(1, player.poisonCount);
        Assert.True(Spawned("PoisonEffect"));
    }

    [Fact]
    public void StancesCountDownAndTheFirstToEndRemovesTheEffect()
    {
        var player = Make("PlayerParent");
        var param = player.chrParam;
        param.guardStance = 1;
        param.danceStance = 2;
        param.berserkStance = 3;
        param.aimStance = 4;
        var effect = player.stanceEffect = new GameObject("Stance");
        for (int i = 0; i < 60; i++)
        {
            EngineHost.RunFrame();
        }

        // Each stance loses one every 60 frames. The guard stance reaches 0 first, and that
        // destroys the effect object and clears the field.
        Assert.Equal(new[] { 0, 1, 2, 3 }, new[] { param.guardStance, param.danceStance, param.berserkStance, param.aimStance });
        Assert.True(effect == null);
        // Unlike the destroyed object above, the field itself must be set to a real null.
        Assert.Null(player.stanceEffect);
    }

    [Fact]
    public void HitStopSlowsTheTargetThenGivesItTheAttackersSpeed()
    {
        var attacker = Make("PlayerParent");
        var target = Make("EnemyParent", "Summon");
        attacker.animSpeed = 1.5f;
        attacker.StartCoroutine(attacker.attackHitStop(0.1f, target));

        // The slowdown is in place as soon as StartCoroutine returns, before any frame runs. Once
        // the coroutine finishes, the target takes the attacker's animSpeed of 1.5.
        Assert.Equal(0.01f, target.anim.speed);
        EngineHost.RunUntilIdle(60);
        Assert.Equal(1.5f, target.anim.speed);
    }
}
