/*
 * Provides shared behaviour for characters in battle. Start finds the model, shadow and body child
 * by tag, and hides non-summon enemy models outside boss fights until SetModelActivate shows them.
 * Update applies poison damage and counts down the four stance timers on frames where frameCount
 * is a multiple of 60. Damage spawns floating text and branches on special damage values and the
 * type code to show invincibility, reflect, evasion, guard or numeric damage, with knockback,
 * camera shake and hit effects. Ailments and hit-stop run as coroutines, and subclasses override
 * the ailment coroutines.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

/// <summary>
/// キャラクター用スクリプト
/// </summary>
public class Character : MonoBehaviour
{
    /// <summary>
    /// 移動速度
    /// </summary>
    public float speed = 6.0f;
    /// <summary>
    /// 死亡
    /// </summary>
    protected bool deathFlg;
    /// <summary>
    /// スーパーアーマーフラグ
    /// </summary>
    [NonSerialized]
    public bool superArmorFlg;
    /// <summary>
    /// ボス戦闘中フラグ
    /// </summary>
    [NonSerialized]
    public bool bossFlg;
    /// <summary>
    /// パラメータ
    /// </summary>
    public ChrParameter chrParam = new ChrParameter();

    /// <summary>
    /// カメラオブジェクト
    /// </summary>
    protected GameObject cameraObj;
    /// <summary>
    /// モデルオブジェクト
    /// </summary>
    [HideInInspector]
    public GameObject modelObject;
    /// <summary>
    /// 子オブジェクト
    /// </summary>
    [HideInInspector]
    public GameObject childObject;
    /// <summary>
    /// 影オブジェクト
    /// </summary>
    protected GameObject shadowObject;
    /// <summary>
    /// アニメーター
    /// </summary>
    [HideInInspector]
    public Animator anim;

    /// <summary>
    /// アニメーション再生速度
    /// </summary>
    public float animSpeed = 1.0f;
    /// <summary>
    /// 速度へのパラメータ
    /// </summary>
    [HideInInspector]
    public float v;

    /// <summary>
    /// ポイズンカウント
    /// </summary>
    [NonSerialized]
    public int poisonCount;

    /// <summary>
    /// スタンスエフェクト
    /// </summary>
    [NonSerialized]
    public GameObject stanceEffect;

    /// <summary>
    /// 移動可能フラグ
    /// </summary>
    public bool moveFlg = true;

    /// <summary>
    /// 凍結スタック
    /// </summary>
    public int freezeStack = 0;

    /// <summary>
    /// 初期座標
    /// </summary>
    protected Vector3 initPos;

    /// <summary>
    /// 攻撃区分
    /// </summary>
    [NonSerialized]
    public int atkKbn;

    /// <summary>
    /// まだくちぐるまを持ち帰れなかった場合
    /// </summary>
    [NonSerialized]
    public bool recoverDropFlg;

    /// <summary>
    /// 透明度
    /// </summary>
    protected float alpha = 1.0f;

    /// <summary>
    /// アニメ情報を取得
    /// </summary>
    /// <returns>アニメ情報</returns>
    public Animator GetAnim()
    {
        // May return null; attackHitStop checks for that before touching the animator.
        return anim;
    }

    /// <summary>
    /// 初期化処理
    /// </summary>
    protected virtual void Start()
    {
        //初期座標をセットする
        this.initPos = new Vector3(transform.position.x, transform.position.y, transform.position.z);

        //カメラオブジェクトを取得
        this.cameraObj = GameObject.Find("ParentCameraObject");

        //モデル情報を格納する
        foreach (Transform child in transform)
        {
            // If several children are tagged Model, the last one in transform order is kept.
            if (child.tag == "Model")
            {
                this.modelObject = child.gameObject;
            }
        }

        //影を取得する
        this.shadowObject = transform.FindChild("BlobShadowProjector").gameObject;

        // Requires a child tagged Model; without one, modelObject is null and this loop throws.
        foreach (Transform child in modelObject.transform)
        {
            // The last matching child wins, and childObject stays null when none of the four tags
            // matches.
            if (child.tag == "Character" ||
                child.tag == "Enemy" ||
                child.tag == "Summon" ||
                child.tag == "Golem")
            {
                this.childObject = child.gameObject;
            }
        }

        // An enemy starts hidden unless its body is a Summon or Golem or a boss fight is active;
        // SetModelActivate applies the same exclusion when revealing it.
        if (tag == "EnemyParent")
        {
            if (childObject == null || (childObject.tag != "Summon" && childObject.tag != "Golem"))
            {
                //ボスフラグがOFFの場合
                if (!CommonManagerScript.Instance.bossFlg)
                {
                    modelObject.SetActive(false);
                    shadowObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// モデルをセットアクティブする
    /// </summary>
    public void SetModelActivate(bool flg)
    {
        // Summons and golems are never toggled here, so they stay visible.
        if (childObject == null || (childObject.tag != "Summon" && childObject.tag != "Golem"))
        {
            modelObject.SetActive(flg);
            shadowObject.SetActive(flg);
        }
    }

    /// <summary>
    /// 描画更新処理
    /// </summary>
    protected virtual void Update()
    {
        //60フレームごとに毒ダメージを与える
        if (poisonCount > 0 && Time.frameCount % 60 == 0)
        {
            // Only the player's damage shakes the camera.
            if (tag == "PlayerParent")
            {
                iTween.ShakePosition(cameraObj, iTween.Hash("x", 0.3f, "y", 0.3f, "time", 0.5f));
            }

            // Poison deals 2% of maxHp, truncated, then clamped to 1–40. maxHp 500 gives 10, 3000
            // gives 60 then 40, and 30 gives 0 then 1.
            var dmg = (int)(chrParam.maxHp * 0.02f);

            if (dmg > 40)
            {
                dmg = 40;
            }

            if (dmg < 1)
            {
                dmg = 1;
            }

            // The damage goes through Damage as type 1 with zero knockback, so the poison effect
            // shows but no Dmg trigger fires and no velocity is applied.
            var damage = chrParam.SetForceDamage(dmg);
            Damage(damage, Vector3.zero, transform.position, 1);

            // poisonCount is the number of ticks left, one per 60-frame tick.
            poisonCount--;
        }

        //守り
        if (chrParam.guardStance > 0 && Time.frameCount % 60 == 0)
        {
            // Stances count down in 60-frame ticks like poison. Each stance destroys the single
            // shared stanceEffect when it reaches zero, whichever stance expires first.
            chrParam.guardStance--;
            if (chrParam.guardStance == 0)
            {
                //スタンスエフェクトを削除
                Destroy(stanceEffect);
                stanceEffect = null;
            }
        }
        //踊り
        if (chrParam.danceStance > 0 && Time.frameCount % 60 == 0)
        {
            chrParam.danceStance--;
            if (chrParam.danceStance == 0)
            {
                //スタンスエフェクトを削除
                Destroy(stanceEffect);
                stanceEffect = null;
            }
        }
        //狂乱
        if (chrParam.berserkStance > 0 && Time.frameCount % 60 == 0)
        {
            // Same countdown for the berserk stance.
            chrParam.berserkStance--;
            if (chrParam.berserkStance == 0)
            {
                //スタンスエフェクトを削除
                Destroy(stanceEffect);
                stanceEffect = null;
            }
        }
        //探知
        if (chrParam.aimStance > 0 && Time.frameCount % 60 == 0)
        {
            chrParam.aimStance--;
            if (chrParam.aimStance == 0)
            {
                //スタンスエフェクトを削除
                Destroy(stanceEffect);
                stanceEffect = null;
            }
        }
    }

    /// <summary>
    /// ダメージ処理
    /// </summary>
    /// <param name="damage">ダメージ値</param>
    /// <param name="knockback">ノックバック力</param>
    /// <param name="hitPos">接触位置</param>
    /// <param name="type">種類</param>
    /// <param name="attackerObj">攻撃者</param>
    public void Damage(int damage, Vector3 knockback, Vector3 hitPos, int type = 0, GameObject attackerObj = null)
    {
        //ダメージテキストを表示
        GameObject damageText = Instantiate(Resources.Load("Prefabs/UI/DmgText") as GameObject);
        // The scene must contain Canvas/MainPanel. The text is parented there and told which
        // transform to follow through target.
        GameObject cvsObj = GameObject.Find("Canvas").transform.FindChild("MainPanel").gameObject;
        damageText.transform.SetParent(cvsObj.transform);
        damageText.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        damageText.transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z);
        damageText.GetComponent<DmgTextScript>().target = transform;

        //ダメージ値を表示する
        var dmgText = damageText.GetComponent<Text>();

        //自分の場合
        if (gameObject.tag == "PlayerParent" || gameObject.tag == "CompanionParent")
        {
            // Own side shows red and others white; types 5, 6 and 7 override the colour, and later
            // branches may override it again.
            dmgText.color = Color.red;
        }
        else
        {
            dmgText.color = Color.white;
        }

        // Type 5 shows green text.
        if (type == 5)
        {
            dmgText.color = new Color(0, 1, 0);
        }

        // Type 6 shows purple text.
        if (type == 6)
        {
            dmgText.color = new Color(0.5f, 0.2f, 0.55f);
        }
        if (type == 7)
        {
            dmgText.color = Color.white;
        }

        //除去バック中の場合
        if (chrParam.backFlg)
        {
            // backFlg takes precedence over every other branch: only 死亡 or 無敵 is shown, with no
            // knockback, animation or hit effect.
            if (deathFlg)
            {
                //死亡
                dmgText.text = "死亡";
            }
            else
            {
                dmgText.text = "無敵";
            }
            dmgText.color = Color.white;
        }
        else if (type == 7)
        {
            // Type 7 only shows a label; no reaction or effect follows.
            dmgText.text = "忍び足";
        }
        else if (chrParam.parryTime > 0)
        {
            //リフレクト
            dmgText.text = "リフレクト";
            dmgText.color = Color.white;
            // A reflect effect is attached to this character, wired back to it with knockback 15
            // and damage rate 0.75, and removed after 0.35 seconds.
            GameObject parry = Instantiate(Resources.Load("Prefabs/Effect/ReflectEffect") as GameObject);
            parry.transform.position = new Vector3(transform.position.x, transform.position.y + 0.5f, transform.position.z);
            parry.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            parry.transform.SetParent(transform);
            parry.GetComponent<ParticleHitTestScript>().parentObject = gameObject;
            parry.GetComponent<ParticleHitTestScript>().knockbackValue = 15;
            parry.GetComponent<ParticleHitTestScript>().dmgRate = 0.75f;
            Destroy(parry, 0.35f);

            //カメラが揺れる
            iTween.ShakePosition(cameraObj, iTween.Hash("x", 0.3f, "y", 0.3f, "time", 0.5f));

            //弾き回数チェック
            chrParam.parryTime -= 1;

            //パリィ回数が0になったら
            if (chrParam.parryTime == 0)
            {
                //アニメーションをFALSEに
                anim.SetBool("ParryFlg", false);
            }
        }
        else if (damage >= -1 && damage <= 0)
        {
            // A damage value of -1 or 0 means evasion and only shows text.
            dmgText.text = "回避";
            dmgText.color = Color.white;
        }
        else if (damage == -2)
        {
            //ガード
            dmgText.text = "ガード";
            dmgText.color = Color.white;

            //プレイヤーの場合
            if (gameObject.tag == "PlayerParent")
            {
                iTween.ShakePosition(cameraObj, iTween.Hash("x", 0.3f, "y", 0.3f, "time", 0.5f));
            }
            // A guard, damage value -2, spawns a short guard effect above the character and
            // nothing else.
            GameObject guardEffect = Instantiate(Resources.Load("Prefabs/Effect/GuardEffect") as GameObject);
            guardEffect.transform.position = new Vector3(transform.position.x, transform.position.y + 0.5f, transform.position.z);
            guardEffect.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            guardEffect.transform.SetParent(transform);
            Destroy(guardEffect, 0.35f);
        }
        else
        {
            // A value of -3 or lower is shown as its absolute value in size 30, yellow for
            // enemies; for example, -120 displays 120.
            if (damage <= -3)
            {
                damage *= -1;
                if (gameObject.tag != "PlayerParent" && gameObject.tag != "CompanionParent")
                {
                    dmgText.color = Color.yellow;
                }
                dmgText.fontSize = 30;
            }
            dmgText.text = string.Empty + damage;
            // Types 5 and 6 skip hit reactions, knockback and camera shake.
            if (type != 5 && type != 6)
            {//回復ではない場合
                // The Dmg trigger fires only without super armor, for types other than 1, and with
                // nonzero knockback.
                if (anim != null)
                {
                    //被弾アニメーション
                    if (!superArmorFlg && type != 1 && knockback != Vector3.zero)
                    {//スーパーアーマーではなく
                     //移動キャスト系でもない場合
                        anim.SetTrigger("Dmg");
                    }
                }

                //ノックバックが0でない場合
                if (knockback != Vector3.zero)
                {
                    // When chrParam.soulSeq is 13, knockback is halved, e.g. (4, 2, 0) becomes (2,
                    // 1, 0).
                    if (chrParam.soulSeq == 13)
                    {
                        knockback /= 2;
                    }
                    // Knockback replaces the current velocity, then blocks movement for 0.5
                    // seconds through the DontMove ailment.
                    GetComponent<Rigidbody>().velocity = knockback;
                    GetComponent<Character>().SetStatusAilment(StatusAilment.DontMove, 0.5f);
                }

                //プレイヤーの場合
                if (tag == "PlayerParent")
                {
                    iTween.ShakePosition(cameraObj, iTween.Hash("x", 0.3f, "y", 0.3f, "time", 0.5f));
                }
            }

            //被弾時エフェクトを発生
            if (hitPos != Vector3.zero)
            {
                // Hit effects are skipped when hitPos is the origin; case 4 spawns nothing.
                GameObject bloodEffect = null;
                switch (type)
                {
                    case 0:
                        bloodEffect = Instantiate(Resources.Load("Prefabs/Effect/BloodNormal") as GameObject);
                        bloodEffect.transform.position = hitPos;
                        Destroy(bloodEffect, 1.0f);
                        break;
                    case 1:
                        bloodEffect = Instantiate(Resources.Load("Prefabs/Effect/PoisonEffect") as GameObject);
                        bloodEffect.transform.position = hitPos;
                        Destroy(bloodEffect, 1.0f);
                        break;
                    case 2:
                        bloodEffect = Instantiate(Resources.Load("Prefabs/Effect/Hit_02") as GameObject);
                        bloodEffect.transform.localScale = new Vector3(2.0f, 2.0f, 2.0f);
                        bloodEffect.transform.position = hitPos;
                        Destroy(bloodEffect, 1.0f);
                        break;
                    case 3:
                        bloodEffect = Instantiate(Resources.Load("Prefabs/SPMV/Projectiles/Arcane/ArcaneImpactNormal") as GameObject);
                        bloodEffect.transform.position = hitPos;
                        Destroy(bloodEffect, 2.0f);
                        break;
                    case 4:
                        break;
                    case 5:
                        // This case positions the effect at attackerObj, so callers using type 5
                        // must pass attackerObj.
                        GameObject hitHpObj = Instantiate(Resources.Load("Prefabs/WeaponEffect/Hit_hp") as GameObject);
                        hitHpObj.transform.position = attackerObj.transform.position;
                        Destroy(hitHpObj, 2.0f);

                        //HP回復処理
                        chrParam.AddHp(damage);
                        break;
                    // Like case 5, this needs attackerObj and calls chrParam.AddHp with the
                    // displayed value.
                    case 6:
                        GameObject hitSpObj = Instantiate(Resources.Load("Prefabs/WeaponEffect/Hit_sp") as GameObject);
                        hitSpObj.transform.position = attackerObj.transform.position;
                        Destroy(hitSpObj, 2.0f);

                        //HP回復処理
                        chrParam.AddHp(damage);
                        break;
                }
            }
        }
        // The floating text is removed after one second, whichever branch ran.
        Destroy(damageText, 1.0f);
    }

    /// <summary>
    /// 状態異常
    /// </summary>
    public enum StatusAilment
    {
        normal,
        Freeze,
        DontMove,
    }

    /// <summary>
    /// 状態異常処理
    /// </summary>
    /// <param name="ailment">状態変化内容</param>
    /// <param name="time">有効時間</param>
    public void SetStatusAilment(StatusAilment ailment, float time)
    {
        // StatusAilment.normal matches no case and does nothing.
        switch (ailment)
        {
            case StatusAilment.Freeze:
                StartCoroutine(_AilmentFreeze(time));
                break;

            case StatusAilment.DontMove:
                StartCoroutine(_AilmentDontMove(time));
                break;
        }
    }

    /// <summary>
    /// 凍結攻撃
    /// </summary>
    /// <param name="time">有効時間</param>
    /// <returns></returns>
    protected virtual IEnumerator _AilmentFreeze(float time)
    {
        // The base version waits one frame and has no effect; subclasses override it to apply the
        // freeze.
        yield return null;
    }

    /// <summary>
    /// 動けないよ攻撃
    /// </summary>
    /// <param name="time">有効時間</param>
    /// <returns></returns>
    protected virtual IEnumerator _AilmentDontMove(float time)
    {
        // The base version waits one frame and has no effect, so knockback's DontMove only matters
        // in subclasses that override it.
        yield return null;
    }

    /// <summary>
    /// ヒットストップ
    /// </summary>
    /// <param name="time">停止時間</param>
    /// <returns></returns>
    public IEnumerator attackHitStop(float time, Character parentObject)
    {
        // Must be started with StartCoroutine. It slows the parent's animator to 0.01 for time
        // seconds, then restores it using this instance's animSpeed; nothing happens when the
        // parent has no animator.
        if (parentObject.GetAnim() != null)
        {
            parentObject.GetAnim().speed = 0.01f;
            yield return new WaitForSeconds(time);
            parentObject.GetAnim().speed = animSpeed;
        }
    }
}
