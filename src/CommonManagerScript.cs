/*
 * Keeps one game-wide helper object alive for the whole run; other code reaches it through
 * Instance. It turns the master and owned-equipment records held by DataManagerScript into
 * computed character stats and display text, rolls random drops and new equipment, and posts
 * equipment and event-floor changes to the server. Stats are always built in the same order: level
 * base, then soul percentage, then weapon and accessory flat bonuses and abilities. InitCompanion
 * must fill comData before SetCompanionStatus results, companion detail text or CreateCompanion
 * use it. Network calls run as coroutines and report failures through connectErrFunc, and integer
 * UnityEngine.Random.Range calls exclude their upper bound.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A MonoBehaviour singleton. Awake keeps the first instance across scene loads and destroys any
/// later copy, so the public fields below hold their values as scenes change.
/// </summary>
public class CommonManagerScript : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake by the first instance and read everywhere else as the single access point.
	/// It is null until a scene containing this component has run Awake.
	/// </summary>
	public static CommonManagerScript Instance { get; private set; }

	[System.NonSerialized]
	public float timerCount;
	[System.NonSerialized]
	public bool escapeFlg = false;
	[System.NonSerialized]
	public bool bossFlg = false;
	[System.NonSerialized]
	public int elimX;
	[System.NonSerialized]
	public int elimY;
	/// <summary>
	/// Filled by LoadOption, which never leaves it null; SaveOption writes back only its fps, bgm
	/// and se values.
	/// </summary>
	[System.NonSerialized]
	public OptionData optData;
	[System.NonSerialized]
	public int movieType;
	[System.NonSerialized]
	public bool maouScdFlg = false;
	/// <summary>
	/// Read by Share: while true, sharing does not bring the ad banner back.
	/// </summary>
	[System.NonSerialized]
	public bool battleFlg = false;
	[System.NonSerialized]
	public float timeleft;
	[System.NonSerialized]
	public int androidCurrentVersiton = 4;
	[System.NonSerialized]
	public int iOSCurrentVersiton = 1;
	[System.NonSerialized]
	public int eventNo = 52;
	[System.NonSerialized]
	public int eventMapNo = 9; 
	/// <summary>
	/// When true, UpdateEventFloor skips the server, returns to the town scene and clears this flag
	/// again.
	/// </summary>
	[System.NonSerialized]
	public bool browsingFlg = false;
	[System.NonSerialized]
	public bool eventEndFlg = false;
	[System.NonSerialized]
	public int hp = -1;
	[System.NonSerialized]
	public int sp = -1;
	[System.NonSerialized]
	public int cmpNum = -1;


	/// <summary>
	/// Town standing spots for companions, indexed by soulSeq minus one in CreateCompanion. compX,
	/// compY and angle must keep the same length (18 entries), so soulSeq values 1 to 18 are
	/// supported. CreateCompanion scales each entry by 4.8 and shifts it by 168; for soulSeq 1, x =
	/// 48 × 4.8 − 168 = 62.4 and z = −49 × 4.8 + 168 = −67.2.
	/// </summary>
	private float[] compX = {48f, 49f, 50f, 49f, 52f, 53f, 54f, 53f, 48f, 50f,
		48f, 48f, 51f, 54f, 48f, 51f, 54f, 46f};
	private float[] compY = {-49f, -48f, -49f, -50f, -49f, -48f, -49f, -50f, -43f, -43f,
		-45f, -47f, -47f, -47f, -51f, -51f, -51f, -45f};
	/// <summary>
	/// Y rotation in degrees for the companion at the same index; for example, soulSeq 1 faces 90.
	/// </summary>
	private int[] angle = {90, 180, 270, 0, 90, 180, 270, 0, 180, 180,
		90, 90, 180, 270, 0, 0, 0, 270};

	/// <summary>
	/// Folder segment inserted into every request URL built in this class, so changing it redirects
	/// the equip and event-floor calls together.
	/// </summary>
	[System.NonSerialized]
	public string GetSqlVersion = "v101";
	
	/// <summary>
	/// Timer start grows with the saved timer level: 185 plus 15 per level, so timeLv 2 gives 215.
	/// </summary>
	public void InitTimerCount() {

		timerCount = 185 + DataManagerScript.Instance.userData.timeLv * 15;
	}

	void Awake()
	{
		// A second copy, such as one placed in a scene loaded later, destroys its own GameObject
		// and returns before touching Instance, so the first instance and its state stay in
		// charge.
		if (Instance != null)
		{
			Destroy(gameObject);
			return;
		}
		
		Instance = this;
		// Keeps this object, its fields and any coroutine it runs alive through scene loads.
		DontDestroyOnLoad(this.gameObject);
	}

	void Update()
	{
	}

	#region エンチャント

	/// <summary>
	/// エンチャント名を取得
	/// </summary>
	/// <returns>The enchant name.</returns>
	public string GetEnchantName(int type, int v1, int v2, int v3)
	{
		string enchantName = string.Empty;
		// Types 1 to 3 all produce the same power text from v1; type 1 with v1 = 10 gives
		// "パワー10%アップ". Any other type returns an empty string.
		switch(type)
		{
		case 1:
			enchantName = "パワー" + v1 + "%アップ";
			break;
		case 2:
			enchantName = "パワー" + v1 + "%アップ";
			break;
		case 3:
			enchantName = "パワー" + v1 + "%アップ";
			break;
		}
		return enchantName;
	}
	#endregion

	#region ソウル
	public string GetSoulAbilityName(int abilityNo)
	{
		string abilityName = string.Empty;
		// Ability numbers 1 to 3 give a bracketed name followed by its effect line. Any other
		// number returns an empty string.
		switch (abilityNo)
		{
		case 1:
			abilityName = "[剛力]\n\nＰＷ10%アップ";
			break;
		case 2:
			abilityName = "[生命]\n\nＨＰ10%アップ";
			break;
		case 3:
			abilityName = "[堅牢]\n\nＡＲ10%アップ";
			break;
		}
		return abilityName;
	}
	public string GetSoulPassive(int soulSeq)
	{
		// Fallback text for souls without a passive. Seq 1, 2 and 15 to 17 keep it through their
		// empty cases, as does any number that is not listed.
		string soulPassive = "特殊能力なし";
		switch (soulSeq) {
		case 1:
			break;
		case 2:
			break;
		case 3:
			soulPassive = "通常攻撃速度1.3倍";
			break;
		case 4:
			soulPassive = "通常攻撃成功時20%の確立で2HIT\nただし、2HIT目の攻撃力は半分";
			break;
		case 5:
			soulPassive = "死亡を75%の確率で耐える";
			break;
		case 6:
			soulPassive = "被ダメージを20%軽減する";
			break;
		case 7:
			soulPassive = "被ダメージ時、手裏剣を飛ばす";
			break;
		case 8:
			soulPassive = "1秒毎に最大HPの1%を回復する";
			break;
		case 9:
			soulPassive = "ジェスターとアリスが時々入れ替わる\n通常攻撃125%スキル75%(ジェスター)\n通常攻撃75%スキル125%(アリス)";
			break;
		case 10:
			soulPassive = "1秒毎に最大SPの1%を回復する";
			break;
		case 11:
			soulPassive = "移動速度1.3倍";
			break;
		case 12:
			soulPassive = "狐火がイズナの周りを旋回する\n狐火に触れた敵はダメージを受ける";
			break;
		case 13:
			soulPassive = "被ダメージ時、ノックバック半減";
			break;
		case 14:
			soulPassive = "30%の確率でSPを消費しない";
			break;
		case 15:
			break;
		case 16:
			break;
		case 17:
			break;
		}
		return soulPassive;
	}
	#endregion

	#region 詳細パラメータ
	/// <summary>
	/// 装備ステータス詳細テキスト
	/// </summary>
	/// <returns>The equip detail text.</returns>
	public string GetEquipDetailText()
	{		
		// Reads the player's level and the shared chrData that SetStatus fills, so SetStatus must
		// run first for the text to be current. "{0, 3}" right-aligns each stat to three
		// characters, so 45 becomes " 45"; larger numbers keep their full width.
		StringBuilder sb = new StringBuilder();
		sb.AppendFormat("ＬＶ:" + DataManagerScript.Instance.userData.lv);
		sb.AppendFormat("\nＨＰ:{0}　攻撃:{1}　命中:{2}", (string.Format("{0, 3}", DataManagerScript.Instance.chrData.hp)), (string.Format("{0, 3}", DataManagerScript.Instance.chrData.atk)), (string.Format("{0, 3}", DataManagerScript.Instance.chrData.acc)));
		sb.AppendFormat("\nＳＰ:{0}　防御:{1}　回避:{2}", (string.Format("{0, 3}", DataManagerScript.Instance.chrData.sp)), (string.Format("{0, 3}", DataManagerScript.Instance.chrData.def)), (string.Format("{0, 3}", DataManagerScript.Instance.chrData.eva)));

		return sb.ToString();
	}
	public string GetCompanionDetailText(CompanionData cmpData)
	{		
		// Shows the companion's computed chrData, which SetCompanionStatus writes, and then the
		// passive text chosen by the companion's soulSeq.
		StringBuilder sb = new StringBuilder();
		sb.AppendFormat("ＨＰ:{0}　攻撃:{1}　命中:{2}", (string.Format("{0, 3}", cmpData.chrData.hp)), (string.Format("{0, 3}", cmpData.chrData.atk)), (string.Format("{0, 3}", cmpData.chrData.acc)));
		sb.AppendFormat("\nＳＰ:{0}　防御:{1}　回避:{2}", (string.Format("{0, 3}", cmpData.chrData.sp)), (string.Format("{0, 3}", cmpData.chrData.def)), (string.Format("{0, 3}", cmpData.chrData.eva)));
		sb.AppendFormat("\n" + GetSoulPassive(cmpData.soulData.soulSeq));

		return sb.ToString();
	}
	/// <summary>
	/// ソウルパラメータテキスト
	/// </summary>
	/// <returns>The soul param text.</returns>
	public string GetSoulParamText(SoulMaster soulMaster, SoulData soulData)
	{		
		// Soul master values are the same percentages SetStatus applies as multipliers, hence the
		// % suffix. The passive line is chosen by the master's own seq.
		StringBuilder sb = new StringBuilder();
		sb.AppendFormat("ＨＰ:{0}% 攻撃:{1}% 命中:{2}%", (string.Format("{0, 3}", soulMaster.hp)), (string.Format("{0, 3}", soulMaster.atk)), (string.Format("{0, 3}", soulMaster.acc)));
		sb.AppendFormat("\nＳＰ:{0}% 防御:{1}% 回避:{2}%", (string.Format("{0, 3}", soulMaster.sp)), (string.Format("{0, 3}", soulMaster.def)), (string.Format("{0, 3}", soulMaster.eva)));
		sb.AppendFormat("\n" + GetSoulPassive(soulMaster.seq));
		return sb.ToString();
	}
	/// <summary>
	/// ストアソウルパラメータテキスト
	/// </summary>
	/// <returns>The store soul param text.</returns>
	public string GetStoreSoulParamText(SoulMaster soulMaster)
	{		
		// Store listing built only from the master record, so it shows base percentages and the
		// soul's passive line.
		StringBuilder sb = new StringBuilder();
		sb.AppendFormat("ＨＰ:{0}% 攻撃:{1}% 命中:{2}", (string.Format("{0, 3}", soulMaster.hp)), (string.Format("{0, 3}", soulMaster.atk)), (string.Format("{0, 3}", soulMaster.acc)));
		sb.AppendFormat("\nＳＰ:{0}% 防御:{1}% 回避:{2}", (string.Format("{0, 3}", soulMaster.sp)), (string.Format("{0, 3}", soulMaster.def)), (string.Format("{0, 3}", soulMaster.eva)));
		sb.AppendFormat("\n" + GetSoulPassive(soulMaster.seq));
		return sb.ToString();
	}
	/// <summary>
	/// 武器パラメータテキスト
	/// </summary>
	/// <returns>The weapon param text.</returns>
	public string GetWeaponParamText(WeaponData weaponData)
	{		
		// Shows an owned weapon's rolled stats, followed by one line per filled ability slot.
		StringBuilder sb = new StringBuilder();
		sb.AppendFormat("ＨＰ:{0}　攻撃:{1}　命中:{2}", (string.Format("{0, 3}", weaponData.hp)), (string.Format("{0, 3}", weaponData.atk)), (string.Format("{0, 3}", weaponData.acc)));
		sb.AppendFormat("\nＳＰ:{0}　防御:{1}　回避:{2}", (string.Format("{0, 3}", weaponData.sp)), (string.Format("{0, 3}", weaponData.def)), (string.Format("{0, 3}", weaponData.eva)));
		// Slots fill in order: slot 2 is shown only when slot 1 is set, and slot 3 only when slot
		// 2 is; an id of 0 means the slot is empty. Id N reads weaponUqAbility[N − 1], whose
		// detail is a format string filled with the slot's three values, so spAbility1 = 3 formats
		// weaponUqAbility[2].detail with spValue1_1 to spValue1_3. SetWeaponData draws ids from 1
		// up to that list's Count, which keeps the index in range.
		if(weaponData.spAbility1 > 0)
		{
			sb.AppendFormat("\n" + string.Format(DataManagerScript.Instance.masterData.weaponUqAbility[weaponData.spAbility1 - 1].detail, weaponData.spValue1_1, weaponData.spValue1_2, weaponData.spValue1_3));
			if(weaponData.spAbility2 > 0)
			{
				sb.AppendFormat("\n" + string.Format(DataManagerScript.Instance.masterData.weaponUqAbility[weaponData.spAbility2 - 1].detail, weaponData.spValue2_1, weaponData.spValue2_2, weaponData.spValue2_3));
				if(weaponData.spAbility3 > 0)
				{
					sb.AppendFormat("\n" + string.Format(DataManagerScript.Instance.masterData.weaponUqAbility[weaponData.spAbility3 - 1].detail, weaponData.spValue3_1, weaponData.spValue3_2, weaponData.spValue3_3));
				}
			}
		}
		else
		{
			// Only a weapon whose first slot is empty gets the no-ability line.
			sb.AppendFormat("\n特殊能力なし");
		}
		return sb.ToString();
	}
	public string GetStoreWeaponParamText(WeaponMaster weaponMaster)
	{		
		// Store items have no rolled abilities, so this text always ends with the no-ability line.
		StringBuilder sb = new StringBuilder();
		sb.AppendFormat("ＨＰ:{0}　攻撃:{1}　命中:{2}", (string.Format("{0, 3}", weaponMaster.hp)), (string.Format("{0, 3}", weaponMaster.atk)), (string.Format("{0, 3}", weaponMaster.acc)));
		sb.AppendFormat("\nＳＰ:{0}　防御:{1}　回避:{2}", (string.Format("{0, 3}", weaponMaster.sp)), (string.Format("{0, 3}", weaponMaster.def)), (string.Format("{0, 3}", weaponMaster.eva)));
		sb.AppendFormat("\n特殊能力なし");
		return sb.ToString();
	}
	public string GetCreateWeaponParamText(WeaponMaster weaponMaster, string materialName1, string materialName2, string materialName3)
	{		
		// Shows the base master stats followed by the three material names the caller passes in,
		// one per line.
		StringBuilder sb = new StringBuilder();
		sb.AppendFormat("ＨＰ:{0}　攻撃:{1}　命中:{2}", (string.Format("{0, 3}", weaponMaster.hp)), (string.Format("{0, 3}", weaponMaster.atk)), (string.Format("{0, 3}", weaponMaster.acc)));
		sb.AppendFormat("\nＳＰ:{0}　防御:{1}　回避:{2}", (string.Format("{0, 3}", weaponMaster.sp)), (string.Format("{0, 3}", weaponMaster.def)), (string.Format("{0, 3}", weaponMaster.eva)));
		sb.AppendFormat("\n素材1:" + materialName1);
		sb.AppendFormat("\n素材2:" + materialName2);
		sb.AppendFormat("\n素材3:" + materialName3);
		return sb.ToString();
	}
	/// <summary>
	/// アクセサリーパラメータテキスト
	/// </summary>
	/// <returns>The acc param text.</returns>
	public string GetAccParamText(AccData accData)
	{		
		StringBuilder sb = new StringBuilder();
		sb.AppendFormat("ＨＰ:{0}　攻撃:{1}　命中:{2}", (string.Format("{0, 3}", accData.hp)), (string.Format("{0, 3}", accData.atk)), (string.Format("{0, 3}", accData.acc)));
		sb.AppendFormat("\nＳＰ:{0}　防御:{1}　回避:{2}", (string.Format("{0, 3}", accData.sp)), (string.Format("{0, 3}", accData.def)), (string.Format("{0, 3}", accData.eva)));
		// Uses the same slot chain as the weapon text, but accessory ids index accUqAbility.
		if(accData.spAbility1 > 0)
		{
			sb.AppendFormat("\n" + string.Format(DataManagerScript.Instance.masterData.accUqAbility[accData.spAbility1 - 1].detail, accData.spValue1_1, accData.spValue1_2, accData.spValue1_3));
			if(accData.spAbility2 > 0)
			{
				sb.AppendFormat("\n" + string.Format(DataManagerScript.Instance.masterData.accUqAbility[accData.spAbility2 - 1].detail, accData.spValue2_1, accData.spValue2_2, accData.spValue2_3));
				if(accData.spAbility3 > 0)
				{
					sb.AppendFormat("\n" + string.Format(DataManagerScript.Instance.masterData.accUqAbility[accData.spAbility3 - 1].detail, accData.spValue3_1, accData.spValue3_2, accData.spValue3_3));
				}
			}
		}
		else
		{
			sb.AppendFormat("\n特殊能力なし");
		}
		return sb.ToString();
	}
	public string GetStoreAccParamText(AccMaster accMaster)
	{		
		StringBuilder sb = new StringBuilder();
		sb.AppendFormat("ＨＰ:{0}　攻撃:{1}　命中:{2}", (string.Format("{0, 3}", accMaster.hp)), (string.Format("{0, 3}", accMaster.atk)), (string.Format("{0, 3}", accMaster.acc)));
		sb.AppendFormat("\nＳＰ:{0}　防御:{1}　回避:{2}", (string.Format("{0, 3}", accMaster.sp)), (string.Format("{0, 3}", accMaster.def)), (string.Format("{0, 3}", accMaster.eva)));
		sb.AppendFormat("\n特殊能力なし");
		return sb.ToString();
	}
	public string GetCreateAccParamText(AccMaster accMaster, string materialName1, string materialName2, string materialName3)
	{		
		StringBuilder sb = new StringBuilder();
		sb.AppendFormat("ＨＰ:{0}　攻撃:{1}　命中:{2}", (string.Format("{0, 3}", accMaster.hp)), (string.Format("{0, 3}", accMaster.atk)), (string.Format("{0, 3}", accMaster.acc)));
		sb.AppendFormat("\nＳＰ:{0}　防御:{1}　回避:{2}", (string.Format("{0, 3}", accMaster.sp)), (string.Format("{0, 3}", accMaster.def)), (string.Format("{0, 3}", accMaster.eva)));
		sb.AppendFormat("\n素材1:" + materialName1);
		sb.AppendFormat("\n素材2:" + materialName2);
		sb.AppendFormat("\n素材3:" + materialName3);
		return sb.ToString();
	}
	#endregion

	#region パラメータセット
	/// <summary>
	/// キャラクターステータスセット
	/// </summary>
	public void SetStatus()
	{
		// Expects exactly one soul record whose seq equals the selected soulSeq; SingleOrDefault
		// throws if there are duplicates. The result is written into the shared chrData held by
		// DataManagerScript.
		SoulData soulData = DataManagerScript.Instance.soulData.Where(sd => sd.seq == DataManagerScript.Instance.userData.soulSeq).SingleOrDefault();
		SetStatus (DataManagerScript.Instance.chrData, soulData);
	}
	public void SetStatus(ChrData chrData, SoulData soulData)
	{
		// Every field is reset first, so calling this again never stacks bonuses. Level sets the
		// base; lv 10 gives hp 200, sp 80 and 50 for each of atk, def, acc and eva. critRate
		// always starts at 5, and every other rate starts at 0 before abilities add to it.
		chrData.hp = 150 + DataManagerScript.Instance.userData.lv * 5;
		chrData.sp = 50 + DataManagerScript.Instance.userData.lv * 3;
		chrData.atk = 30 + DataManagerScript.Instance.userData.lv * 2;
		chrData.def = 30 + DataManagerScript.Instance.userData.lv * 2;
		chrData.acc = 30 + DataManagerScript.Instance.userData.lv * 2;
		chrData.eva = 30 + DataManagerScript.Instance.userData.lv * 2;
		chrData.critRate = 5;
		chrData.guardRate = 0;
		chrData.silentFootRate = 0;
		chrData.spCostRate = 0;
		chrData.recoverRate = 0;
		chrData.thunderRate = 0;
		chrData.fireRate = 0;
		chrData.iceRate = 0;
		chrData.poisonRate = 0;
		chrData.hpRate = 0;
		chrData.spRate = 0;

		// The soul percentages scale only the level base because equipment is added afterwards.
		// Moving the equipment blocks above this step would let the soul multiply them too.
		var soulPu = (from sp in DataManagerScript.Instance.masterData.soulMaster where (sp.seq == soulData.soulSeq) select new {sd = soulData, sm = sp}).SingleOrDefault();
		if(soulPu != null)
		{
			// Ceil rounds up after applying the percentage: hp 200 with a soul hp of 110 gives
			// 220, and 201 × 105 / 100 = 211.05 becomes 212. When no master row matches, the base
			// stays unscaled.
			chrData.hp = (int)Mathf.Ceil(chrData.hp * (float)soulPu.sm.hp / 100);
			chrData.sp = (int)Mathf.Ceil(chrData.sp * (float)soulPu.sm.sp / 100);
			chrData.atk = (int)Mathf.Ceil(chrData.atk * (float)soulPu.sm.atk / 100);
			chrData.def = (int)Mathf.Ceil(chrData.def * (float)soulPu.sm.def / 100);
			chrData.acc = (int)Mathf.Ceil(chrData.acc * (float)soulPu.sm.acc / 100);
			chrData.eva = (int)Mathf.Ceil(chrData.eva * (float)soulPu.sm.eva / 100);
		}

		// Joins owned weapons to their master rows by weaponSeq and keeps the one whose own seq is
		// the soul's weaponSeq. When nothing matches, for example when no weapon is equipped, this
		// whole block is skipped.
		var weaponPu = (from wep in (DataManagerScript.Instance.weaponData.Join(DataManagerScript.Instance.masterData.weaponMaster, wd => wd.weaponSeq, wm => wm.seq, (wd, wm) => new { wd, wm})).Where(a => a.wd.seq == soulData.weaponSeq) select new { wd = wep.wd, wm = wep.wm }).SingleOrDefault();
		if(weaponPu != null)
		{
			// Weapon stats are flat additions made after the soul scaling; for example, 220 hp
			// plus a weapon's 15 gives 235.
			chrData.hp += weaponPu.wd.hp;
			chrData.sp += weaponPu.wd.sp;
			chrData.atk += weaponPu.wd.atk;
			chrData.def += weaponPu.wd.def;
			chrData.acc += weaponPu.wd.acc;
			chrData.eva += weaponPu.wd.eva;
			// guardRate is assigned from the master rather than added, replacing the reset 0
			// before the weapon abilities run. An ability of type 8 then adds on top of it.
			chrData.guardRate = weaponPu.wm.guardRate;
			// All three slots are applied. An empty slot's type 0 matches no case and changes
			// nothing.
			SetWeaponAbilityEffect(chrData, weaponPu.wd.spAbility1, weaponPu.wd.spValue1_1, weaponPu.wd.spValue1_2, weaponPu.wd.spValue1_3);
			SetWeaponAbilityEffect(chrData, weaponPu.wd.spAbility2, weaponPu.wd.spValue2_1, weaponPu.wd.spValue2_2, weaponPu.wd.spValue2_3);
			SetWeaponAbilityEffect(chrData, weaponPu.wd.spAbility3, weaponPu.wd.spValue3_1, weaponPu.wd.spValue3_2, weaponPu.wd.spValue3_3);
		}

		// Accessories are looked up by their own seq. An acc1Seq or acc2Seq that matches no owned
		// accessory skips its block; both slots add stats and abilities the same way.
		var acc1 = (from ad in DataManagerScript.Instance.accData where (ad.seq == soulData.acc1Seq) select new { ad = ad}).SingleOrDefault();
		if(acc1 != null)
		{
			chrData.hp += acc1.ad.hp;
			chrData.sp += acc1.ad.sp;
			chrData.atk += acc1.ad.atk;
			chrData.def += acc1.ad.def;
			chrData.acc += acc1.ad.acc;
			chrData.eva += acc1.ad.eva;
			SetAccAbilityEffect(chrData, acc1.ad.spAbility1, acc1.ad.spValue1_1, acc1.ad.spValue1_2, acc1.ad.spValue1_3);
			SetAccAbilityEffect(chrData, acc1.ad.spAbility2, acc1.ad.spValue2_1, acc1.ad.spValue2_2, acc1.ad.spValue2_3);
			SetAccAbilityEffect(chrData, acc1.ad.spAbility3, acc1.ad.spValue3_1, acc1.ad.spValue3_2, acc1.ad.spValue3_3);
		}

		var acc2 = (from ad in DataManagerScript.Instance.accData where (ad.seq == soulData.acc2Seq) select new { ad = ad}).SingleOrDefault();
		if(acc2 != null)
		{
			chrData.hp += acc2.ad.hp;
			chrData.sp += acc2.ad.sp;
			chrData.atk += acc2.ad.atk;
			chrData.def += acc2.ad.def;
			chrData.acc += acc2.ad.acc;
			chrData.eva += acc2.ad.eva;
			SetAccAbilityEffect(chrData, acc2.ad.spAbility1, acc2.ad.spValue1_1, acc2.ad.spValue1_2, acc2.ad.spValue1_3);
			SetAccAbilityEffect(chrData, acc2.ad.spAbility2, acc2.ad.spValue2_1, acc2.ad.spValue2_2, acc2.ad.spValue2_3);
			SetAccAbilityEffect(chrData, acc2.ad.spAbility3, acc2.ad.spValue3_1, acc2.ad.spValue3_2, acc2.ad.spValue3_3);
		}
	}
	/// <summary>
	/// コンパニオンステータスセット
	/// </summary>
	public void SetCompanionStatus(CompanionData cmpData)
	{
		// Follows the same steps and order as SetStatus, including the player's level for the
		// base. Equipment comes from the records InitCompanion stored in cmpData rather than from
		// a fresh lookup.
		cmpData.chrData.hp = 150 + DataManagerScript.Instance.userData.lv * 5;
		cmpData.chrData.sp = 50 + DataManagerScript.Instance.userData.lv * 3;
		cmpData.chrData.atk = 30 + DataManagerScript.Instance.userData.lv * 2;
		cmpData.chrData.def = 30 + DataManagerScript.Instance.userData.lv * 2;
		cmpData.chrData.acc = 30 + DataManagerScript.Instance.userData.lv * 2;
		cmpData.chrData.eva = 30 + DataManagerScript.Instance.userData.lv * 2;
		cmpData.chrData.critRate = 5;
		cmpData.chrData.guardRate = 0;
		cmpData.chrData.silentFootRate = 0;
		cmpData.chrData.spCostRate = 0;
		cmpData.chrData.recoverRate = 0;
		cmpData.chrData.thunderRate = 0;
		cmpData.chrData.fireRate = 0;
		cmpData.chrData.iceRate = 0;
		cmpData.chrData.poisonRate = 0;
		cmpData.chrData.hpRate = 0;
		cmpData.chrData.spRate = 0;

		// The multiplier comes from the soulMaster row matching the companion soul's soulSeq.
		// Without a matching row, the level base stays as it is.
		var soulPu = (from sp in DataManagerScript.Instance.masterData.soulMaster where (sp.seq == cmpData.soulData.soulSeq) select new {sm = sp}).SingleOrDefault();
		if(soulPu != null)
		{
			cmpData.chrData.hp = (int)Mathf.Ceil(cmpData.chrData.hp * (float)soulPu.sm.hp / 100);
			cmpData.chrData.sp = (int)Mathf.Ceil(cmpData.chrData.sp * (float)soulPu.sm.sp / 100);
			cmpData.chrData.atk = (int)Mathf.Ceil(cmpData.chrData.atk * (float)soulPu.sm.atk / 100);
			cmpData.chrData.def = (int)Mathf.Ceil(cmpData.chrData.def * (float)soulPu.sm.def / 100);
			cmpData.chrData.acc = (int)Mathf.Ceil(cmpData.chrData.acc * (float)soulPu.sm.acc / 100);
			cmpData.chrData.eva = (int)Mathf.Ceil(cmpData.chrData.eva * (float)soulPu.sm.eva / 100);
		}

		// InitCompanion sets weaponSeq to 0 when no weapon was found, so 0 here means nothing is
		// equipped and the block is skipped. accSeq 0 works the same way for both accessories
		// below.
		if(cmpData.wepData.weaponSeq != 0)
		{
			cmpData.chrData.hp += cmpData.wepData.hp;
			cmpData.chrData.sp += cmpData.wepData.sp;
			cmpData.chrData.atk += cmpData.wepData.atk;
			cmpData.chrData.def += cmpData.wepData.def;
			cmpData.chrData.acc += cmpData.wepData.acc;
			cmpData.chrData.eva += cmpData.wepData.eva;
			SetWeaponAbilityEffect(cmpData.chrData, cmpData.wepData.spAbility1, cmpData.wepData.spValue1_1, cmpData.wepData.spValue1_2, cmpData.wepData.spValue1_3);
			SetWeaponAbilityEffect(cmpData.chrData, cmpData.wepData.spAbility2, cmpData.wepData.spValue2_1, cmpData.wepData.spValue2_2, cmpData.wepData.spValue2_3);
			SetWeaponAbilityEffect(cmpData.chrData, cmpData.wepData.spAbility3, cmpData.wepData.spValue3_1, cmpData.wepData.spValue3_2, cmpData.wepData.spValue3_3);
		}

		if(cmpData.acc1Data.accSeq != 0)
		{
			cmpData.chrData.hp += cmpData.acc1Data.hp;
			cmpData.chrData.sp += cmpData.acc1Data.sp;
			cmpData.chrData.atk += cmpData.acc1Data.atk;
			cmpData.chrData.def += cmpData.acc1Data.def;
			cmpData.chrData.acc += cmpData.acc1Data.acc;
			cmpData.chrData.eva += cmpData.acc1Data.eva;
			SetAccAbilityEffect(cmpData.chrData, cmpData.acc1Data.spAbility1, cmpData.acc1Data.spValue1_1, cmpData.acc1Data.spValue1_2, cmpData.acc1Data.spValue1_3);
			SetAccAbilityEffect(cmpData.chrData, cmpData.acc1Data.spAbility2, cmpData.acc1Data.spValue2_1, cmpData.acc1Data.spValue2_2, cmpData.acc1Data.spValue2_3);
			SetAccAbilityEffect(cmpData.chrData, cmpData.acc1Data.spAbility3, cmpData.acc1Data.spValue3_1, cmpData.acc1Data.spValue3_2, cmpData.acc1Data.spValue3_3);
		}

		if(cmpData.acc2Data.accSeq != 0)
		{
			cmpData.chrData.hp += cmpData.acc2Data.hp;
			cmpData.chrData.sp += cmpData.acc2Data.sp;
			cmpData.chrData.atk += cmpData.acc2Data.atk;
			cmpData.chrData.def += cmpData.acc2Data.def;
			cmpData.chrData.acc += cmpData.acc2Data.acc;
			cmpData.chrData.eva += cmpData.acc2Data.eva;
			SetAccAbilityEffect(cmpData.chrData, cmpData.acc2Data.spAbility1, cmpData.acc2Data.spValue1_1, cmpData.acc2Data.spValue1_2, cmpData.acc2Data.spValue1_3);
			SetAccAbilityEffect(cmpData.chrData, cmpData.acc2Data.spAbility2, cmpData.acc2Data.spValue2_1, cmpData.acc2Data.spValue2_2, cmpData.acc2Data.spValue2_3);
			SetAccAbilityEffect(cmpData.chrData, cmpData.acc2Data.spAbility3, cmpData.acc2Data.spValue3_1, cmpData.acc2Data.spValue3_2, cmpData.acc2Data.spValue3_3);
		}
	}
	/// <summary>
	/// ウェポンエフェクトセット
	/// </summary>
	public void SetWeaponAbilityEffect(ChrData chrData, int abilityType, int value1, int value2, int value3)
	{
		// Adds value1 to the stat picked by abilityType 1 to 17; value2 and value3 are taken but
		// not read here. Type 0 and any unlisted type change nothing, which is how empty slots
		// pass through. For example, type 7 with value1 3 raises critRate from 5 to 8.
		switch(abilityType)
		{
		case 1:
			chrData.hp += value1;
			break;
		case 2:
			chrData.sp += value1;
			break;
		case 3:
			chrData.atk += value1;
			break;
		case 4:
			chrData.def += value1;
			break;
		case 5:
			chrData.acc += value1;
			break;
		case 6:
			chrData.eva += value1;
			break;
		case 7:
			chrData.critRate += value1;
			break;
		case 8:
			chrData.guardRate += value1;
			break;
		case 9:
			chrData.silentFootRate += value1;
			break;
		case 10:
			chrData.spCostRate += value1;
			break;
		case 11:
			chrData.recoverRate += value1;
			break;
		case 12:
			chrData.thunderRate += value1;
			break;
		case 13:
			chrData.fireRate += value1;
			break;
		case 14:
			chrData.iceRate += value1;
			break;
		case 15:
			chrData.poisonRate += value1;
			break;
		case 16:
			chrData.hpRate += value1;
			break;
		case 17:
			chrData.spRate += value1;
			break;
		}
	}
	/// <summary>
	/// アクセサリーエフェクトセット
	/// </summary>
	public void SetAccAbilityEffect(ChrData chrData, int abilityType, int value1, int value2, int value3)
	{
		// Accessories use the same ids but only 1 to 11, from hp through recoverRate. Any other
		// type, including the ids the weapon version maps to thunderRate through spRate, leaves
		// chrData unchanged.
		switch(abilityType)
		{
		case 1:
			chrData.hp += value1;
			break;
		case 2:
			chrData.sp += value1;
			break;
		case 3:
			chrData.atk += value1;
			break;
		case 4:
			chrData.def += value1;
			break;
		case 5:
			chrData.acc += value1;
			break;
		case 6:
			chrData.eva += value1;
			break;
		case 7:
			chrData.critRate += value1;
			break;
		case 8:
			chrData.guardRate += value1;
			break;
		case 9:
			chrData.silentFootRate += value1;
			break;
		case 10:
			chrData.spCostRate += value1;
			break;
		case 11:
			chrData.recoverRate += value1;
			break;
		}
	}
	#endregion

	#region 装備
	/// <summary>
	/// キャラクター装備更新
	/// </summary>
	/// <param name="eqm">Eqm.</param>
	public void EquipItem(EQMenuControllerScript eqm)
	{
		// Runs the request as a coroutine on this persistent object instead of on the calling
		// menu.
		StartCoroutine(UpdateEquip(eqm));
	}
	IEnumerator UpdateEquip(EQMenuControllerScript eqm)
	{
		WWWForm form = new WWWForm();
		// Sends the user seq and the selected soul's current weapon and accessory seqs, read from
		// the soul record whose seq equals userData.soulSeq.
		form.AddField("userSeq", DataManagerScript.Instance.userData.seq);
		form.AddField("soulSeq", DataManagerScript.Instance.userData.soulSeq);
		SoulData soulData = DataManagerScript.Instance.soulData.Where(sd => sd.seq == DataManagerScript.Instance.userData.soulSeq).SingleOrDefault();
		form.AddField("weaponSeq", soulData.weaponSeq);
		form.AddField("acc1Seq", soulData.acc1Seq);
		form.AddField("acc2Seq", soulData.acc2Seq);

		WWW result = new WWW(string.Format("http://api.example/php/inhale/{0}/equip_item.php", GetSqlVersion), form.data);
		// Waits until the WWW request finishes; success is judged only by a null error.
		yield return result;
		Debug.Log(result.text);
		if (result.error == null)
		{
			Debug.Log("装備更新完了");
			// The response body is stored as updDate on every soul, not only on the edited one.
			foreach(SoulData sd in DataManagerScript.Instance.soulData)
			{
				sd.updDate = result.text;
			}
			EquipItemAfter(eqm);
		}
		else
		{
			// On a network error, the response text is logged and the error box is shown.
			connectErrFunc(result.text);
		}
	}
	public void EquipItemAfter(EQMenuControllerScript eqm)
	{
		// Returns the menu to its first step, removes every spawned town companion and spawns them
		// again from comData. Because CreateCompanion skips the selected soul, the newly selected
		// soul is not shown twice, and a soul that was just deselected appears again.
		eqm.step1();
		
		foreach(GameObject go in GameObject.FindGameObjectsWithTag("CompanionParent"))
		{
			Destroy(go);
		}
		CreateCompanion();
	}
	/// <summary>
	/// データベースに装備更新
	/// </summary>
	/// <param name="cmpm">Cmpm.</param>
	/// <param name="comIdx">Com index.</param>
	public void EquipItem(CmpMenuControllerScript cmpm, int comIdx)
	{
		StartCoroutine(UpdateEquip(cmpm, comIdx));
	}
	IEnumerator UpdateEquip(CmpMenuControllerScript cmpm, int comIdx)
	{
		WWWForm form = new WWWForm();
		form.AddField("userSeq", DataManagerScript.Instance.userData.seq);
		// comIdx indexes comData, whose order InitCompanion builds from soulData; the posted seqs
		// come from that companion's soul record.
		form.AddField("soulSeq", DataManagerScript.Instance.comData[comIdx].soulData.seq);
		form.AddField("weaponSeq", DataManagerScript.Instance.comData[comIdx].soulData.weaponSeq);
		form.AddField("acc1Seq", DataManagerScript.Instance.comData[comIdx].soulData.acc1Seq);
		form.AddField("acc2Seq", DataManagerScript.Instance.comData[comIdx].soulData.acc2Seq);

		WWW result = new WWW(string.Format("http://api.example/php/inhale/{0}/equip_cmp_item.php", GetSqlVersion), form.data);
		yield return result;
		Debug.Log(result.text);
		if (result.error == null)
		{
			Debug.Log("装備更新完了");
			foreach(SoulData sd in DataManagerScript.Instance.soulData)
			{
				sd.updDate = result.text;
			}
			// Only the companion menu is advanced; the town companions are not rebuilt here.
			cmpm.step1();
		}
		else
		{
			connectErrFunc(result.text);
		}
	}
	#endregion

	#region シェア
	/// <summary>
	/// スクリーンショットをシェア
	/// </summary>
	public void OnPushShare()
	{
		StartCoroutine(Share());
	}
	IEnumerator Share()
	{
		// Asks Unity to save a screenshot named screenShot.png; the share call below reads it from
		// persistentDataPath.
		Application.CaptureScreenshot("screenShot.png");
		// Waits for the end of the frame, when Unity takes requested screenshots, before handing
		// the file on.
		yield return new WaitForEndOfFrame();
		string text = "#魔王と迷宮";
		string url = string.Empty;
		string textureUrl = Application.persistentDataPath + "/screenShot.png";
		SocialConnector.SocialConnector.Share(text, url, textureUrl);
		// The banner comes back only outside battle and only when the ad manager exists.
		if(!battleFlg && AdMobManagerScript.Instance != null)
		{
			AdMobManagerScript.Instance.ShowBanner();
		}
	}
	#endregion

	#region UI判定
	/// <summary>
	/// 指定位置にUIがあるか判定（CircleControllerは除く）
	/// </summary>
	public bool IsEventButton(Vector2 screenPosition)
	{
		// Raycasts every UI element under the screen point through the current EventSystem.
		// Returns true when something other than the object tagged CircleController is hit.
		PointerEventData pointer = new PointerEventData(EventSystem.current);
		pointer.position = screenPosition;
		List<RaycastResult> results = new List<RaycastResult>();
		EventSystem.current.RaycastAll(pointer, results);
		if(results.Count > 0)
		{
			// Takes the CircleController hit out of the results so that control alone never counts
			// as a button.
			results.Remove(results.Where(m => m.gameObject.tag == "CircleController").SingleOrDefault());
		}
		return results.Count > 0;
	}
	#endregion

	#region タグ検索
	/// <summary>
	/// 指定のオブジェクトとタグが一致しているものの中から最も近いものを取得
	/// </summary>
	/// <returns>The tag.</returns>
	/// <param name="nowObj">Now object.</param>
	/// <param name="tagName">Tag name.</param>
	public GameObject serchTag(GameObject nowObj, string tagName)
	{
		// Measures from nowObj's position; serchTagWithVector3 decides which live object is
		// nearest.
		return serchTagWithVector3(nowObj.transform.position, tagName);
	}
	/// <summary>
	/// ベクターと一致しているかで検索
	/// </summary>
	/// <returns>The tag with vector3.</returns>
	/// <param name="pos">Position.</param>
	/// <param name="tagName">Tag name.</param>
	public GameObject serchTagWithVector3(Vector3 pos, string tagName)
	{
		// nearDis of 0 stands for "no candidate yet", so the first live object is taken and later
		// ones replace it only when strictly closer. Returns null when no live object carries the
		// tag.
		float tmpDis = 0;
		float nearDis = 0;
		GameObject targetObj = null;
		foreach (GameObject go in GameObject.FindGameObjectsWithTag(tagName))
		{
			// Every object with the tag must have a Character component, since its chrParam.hp is
			// read. Objects at 0 hp or below are ignored.
			if(go.GetComponent<Character>().chrParam.hp > 0)
			{
				tmpDis = Vector3.Distance(go.transform.position, pos);
				if(nearDis == 0 || nearDis > tmpDis)
				{
					nearDis = tmpDis;
					targetObj = go;
				}
			}
		}
		return targetObj;
	}
	#endregion

	#region 見栄え調整
	public string getFormatFloorNumber(int number)
	{
		// Pads the number to three digits and puts spaces between them: 7 gives "0 0 7" and 42
		// gives "0 4 2". Only the first three characters are used, so 1234 gives "1 2 3".
		var splited = from m in string.Format("{0:000}", number) select m;
		var channels = new List<char>(splited);
		return string.Format("{0} {1} {2}", channels[0], channels[1], channels[2]);
	}
	#endregion

	#region Other
	/// <summary>
	/// エラー関数
	/// </summary>
	public void connectErrFunc(string str, Text text = null)
	{
		// Logs the message, then places the ConnectErrBox prefab under the scene's
		// Canvas/MainPanel at 1.5 scale, centred. The scene must contain an object named Canvas
		// with a MainPanel child, or the lookup fails. The optional Text receives a fixed error
		// line.
		Debug.Log(str);
		GameObject confirmObj = Instantiate(Resources.Load("Prefabs/Menu/ConnectErrBox") as GameObject);
		GameObject mainPanelobj = GameObject.Find ("Canvas").transform.FindChild ("MainPanel").gameObject;
		confirmObj.transform.SetParent(mainPanelobj.transform);
		confirmObj.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
		RectTransform rectTransform = confirmObj.GetComponent<RectTransform> ();
		rectTransform.anchoredPosition = new Vector2 (0, 0);
		if(text != null)
			text.text = "Connect Error!!";
	}
	#endregion

	#region オプション
	public void LoadOption()
	{
		
		// A missing save returns null, which is replaced by a fresh OptionData, so optData is
		// never null after this call.
		optData = SaveManagerScript.Load<OptionData>("OptionData");
		if(optData == null)
		{
			optData = new OptionData();
		}
		
	}
	public void SaveOption()
	{
		// Writes a new OptionData holding only fps, bgm and se, then flushes PlayerPrefs to
		// storage.
		SaveManagerScript.Save<OptionData>("OptionData" , new OptionData{fps = optData.fps, bgm = optData.bgm, se = optData.se});
		PlayerPrefs.Save();
	}
	#endregion
	
	#region Math

	public float GetAim(Vector2 p1, Vector2 p2)
	{
		// Returns the angle in degrees from p1 toward p2, measured from the +x axis, in the range
		// −180 to 180; p2 directly above p1 gives 90.
		float aimX = p2.x - p1.x;
		float aimY = p2.y - p1.y;
		float rad = Mathf.Atan2(aimY, aimX);
		return rad * Mathf.Rad2Deg;
	}
	
	public float GetAim(Vector3 p1, Vector3 p2)
	{
		// The 3D overload ignores height and measures on the x–z plane, so p2 one unit along +z
		// from p1 gives 90.
		float aimX = p2.x - p1.x;
		float aimZ = p2.z - p1.z;
		float rad = Mathf.Atan2(aimZ, aimX);
		return rad * Mathf.Rad2Deg;
	}

	#endregion

	#region データベースセット
	/// <summary>
	/// 武器データセット
	/// </summary>
	public void SetWeaponData(int cnt, int weaponSeq, int rare, WWWForm form)
	{
		// cnt is appended to every field name so several weapons can be packed into one form. A
		// weapon master row for weaponSeq must exist.
		WeaponMaster weaponMaster = DataManagerScript.Instance.masterData.weaponMaster.Where(wm => wm.seq == weaponSeq).SingleOrDefault();

		// Each stat scales its base by 0.5% per escapeLayer and 10% per rarity step above 1, then
		// truncates: base hp 100 at escapeLayer 20 and rare 3 gives 100 + 10 + 20 = 130.
		int tmpHp = (int)(weaponMaster.hp + weaponMaster.hp * DataManagerScript.Instance.userData.escapeLayer * 0.005f + weaponMaster.hp * (rare - 1) * 0.1f);
		int tmpSp = (int)(weaponMaster.sp + weaponMaster.sp * DataManagerScript.Instance.userData.escapeLayer * 0.005f + weaponMaster.sp * (rare - 1) * 0.1f);
		int tmpAtk = (int)(weaponMaster.atk + weaponMaster.atk * DataManagerScript.Instance.userData.escapeLayer * 0.005f + weaponMaster.atk * (rare - 1) * 0.1f);
		int tmpDef = (int)(weaponMaster.def +                                                                              weaponMaster.def * (rare - 1) * 0.1f);
		int tmpAcc = (int)(weaponMaster.acc + weaponMaster.acc * DataManagerScript.Instance.userData.escapeLayer * 0.005f + weaponMaster.acc * (rare - 1) * 0.1f);
		int tmpEva = (int)(weaponMaster.eva + weaponMaster.eva * DataManagerScript.Instance.userData.escapeLayer * 0.005f + weaponMaster.eva * (rare - 1) * 0.1f);
		int tmpGold = (int)(weaponMaster.gold + weaponMaster.gold * DataManagerScript.Instance.userData.escapeLayer * 0.005f + weaponMaster.gold * (rare - 1) * 0.1f);

		// Field names carry the cnt suffix, so cnt 2 sends weaponSeq_2, rare_2 and so on.
		form.AddField("weaponSeq_" + cnt, weaponSeq);
		form.AddField("weaponType_" + cnt, weaponMaster.weaponType);
		form.AddField("rare_" + cnt, rare);
		form.AddField("name_" + cnt, weaponMaster.name);
		// The sent value is 70% of the scaled stat plus a random 0–60% of it, so 130 becomes
		// something between 91 and 169. It is sent as a float string, not an integer.
		form.AddField("hp_" + cnt, (tmpHp * 0.7f + tmpHp * UnityEngine.Random.Range (0f, 0.6f)).ToString ());
		form.AddField("sp_" + cnt, (tmpSp * 0.7f + tmpSp * UnityEngine.Random.Range (0f, 0.6f)).ToString ());
		form.AddField("atk_" + cnt, (tmpAtk * 0.7f + tmpAtk * UnityEngine.Random.Range (0f, 0.6f)).ToString ());
		form.AddField("def_" + cnt, (tmpDef * 0.7f + tmpDef * UnityEngine.Random.Range (0f, 0.6f)).ToString ());
		form.AddField("acc_" + cnt, (tmpAcc * 0.7f + tmpAcc * UnityEngine.Random.Range (0f, 0.6f)).ToString ());
		form.AddField("eva_" + cnt, (tmpEva * 0.7f + tmpEva * UnityEngine.Random.Range (0f, 0.6f)).ToString ());
		// Rarity decides how many ability slots are rolled: rare 2 fills slot 1, rare 3 adds slot
		// 2 and rare 4 adds slot 3; unfilled slots are sent as zeros. Ids are drawn from 1 to the
		// ability list's Count, and the same id can land in more than one slot.
		if(rare >= 2)
		{
			int spAbilityType = UnityEngine.Random.Range(1, DataManagerScript.Instance.masterData.weaponUqAbility.Count + 1);
			form.AddField("spAbility1_" + cnt, spAbilityType);
			form.AddField("spValue1_1_" + cnt, SetAbilityValue(spAbilityType));
			form.AddField("spValue1_2_" + cnt, 0);
			form.AddField("spValue1_3_" + cnt, 0);
		}
		else
		{
			form.AddField("spAbility1_" + cnt, 0);
			form.AddField("spValue1_1_" + cnt, 0);
			form.AddField("spValue1_2_" + cnt, 0);
			form.AddField("spValue1_3_" + cnt, 0);
		}
		if(rare >= 3)
		{
			int spAbilityType = UnityEngine.Random.Range(1, DataManagerScript.Instance.masterData.weaponUqAbility.Count + 1);
			form.AddField("spAbility2_" + cnt, spAbilityType);
			form.AddField("spValue2_1_" + cnt, SetAbilityValue(spAbilityType));
			form.AddField("spValue2_2_" + cnt, 0);
			form.AddField("spValue2_3_" + cnt, 0);
		}
		else
		{
			form.AddField("spAbility2_" + cnt, 0);
			form.AddField("spValue2_1_" + cnt, 0);
			form.AddField("spValue2_2_" + cnt, 0);
			form.AddField("spValue2_3_" + cnt, 0);
		}
		if(rare >= 4)
		{
			int spAbilityType = UnityEngine.Random.Range(1, DataManagerScript.Instance.masterData.weaponUqAbility.Count + 1);
			form.AddField("spAbility3_" + cnt, spAbilityType);
			form.AddField("spValue3_1_" + cnt, SetAbilityValue(spAbilityType));
			form.AddField("spValue3_2_" + cnt, 0);
			form.AddField("spValue3_3_" + cnt, 0);
		}
		else
		{
			form.AddField("spAbility3_" + cnt, 0);
			form.AddField("spValue3_1_" + cnt, 0);
			form.AddField("spValue3_2_" + cnt, 0);
			form.AddField("spValue3_3_" + cnt, 0);
		}
		// gold uses the same scaling as the stats but gets no random spread.
		form.AddField("gold_" + cnt, tmpGold);
		// Two different skill indexes are drawn from decideSkill; the loop redraws the second
		// until it differs from the first.
		int skill1 = decideSkill();
		int skill2 = 0;
		do{
			skill2 = decideSkill();
		}while(skill1 == skill2);
		form.AddField("equipSkill1_" + cnt, skill1);
		form.AddField("equipSkill2_" + cnt, skill2);
	}
	/// <summary>
	/// アクセサリーデータセット
	/// </summary>
	public void SetAccData(int cnt, int accSeq, int rare, WWWForm form)
	{
		// Mirrors SetWeaponData with acc_-prefixed field names and the accessory ability list, but
		// sends no weapon type and no skills.
		AccMaster accMaster = DataManagerScript.Instance.masterData.accMaster.Where(am => am.seq == accSeq).SingleOrDefault();
		
		int tmpHp = (int)(accMaster.hp + accMaster.hp * DataManagerScript.Instance.userData.escapeLayer * 0.005f + accMaster.hp * (rare - 1) * 0.1f);
		int tmpSp = (int)(accMaster.sp + accMaster.sp * DataManagerScript.Instance.userData.escapeLayer * 0.005f + accMaster.sp * (rare - 1) * 0.1f);
		int tmpAtk = (int)(accMaster.atk + accMaster.atk * DataManagerScript.Instance.userData.escapeLayer * 0.005f + accMaster.atk * (rare - 1) * 0.1f);
		int tmpDef = (int)(accMaster.def + accMaster.def * DataManagerScript.Instance.userData.escapeLayer * 0.005f + accMaster.def * (rare - 1) * 0.1f);
		int tmpAcc = (int)(accMaster.acc + accMaster.acc * DataManagerScript.Instance.userData.escapeLayer * 0.005f + accMaster.acc * (rare - 1) * 0.1f);
		int tmpEva = (int)(accMaster.eva + accMaster.eva * DataManagerScript.Instance.userData.escapeLayer * 0.005f + accMaster.eva * (rare - 1) * 0.1f);
		int tmpGold = (int)(accMaster.gold + accMaster.gold * DataManagerScript.Instance.userData.escapeLayer * 0.005f + accMaster.gold * (rare - 1) * 0.1f);

		form.AddField("accSeq_" + cnt, accSeq);
		form.AddField("acc_rare_" + cnt, rare);
		form.AddField("acc_name_" + cnt, accMaster.name);
		form.AddField("acc_hp_" + cnt, (tmpHp * 0.7f + tmpHp * UnityEngine.Random.Range (0f, 0.6f)).ToString());
		form.AddField("acc_sp_" + cnt, (tmpSp * 0.7f + tmpSp * UnityEngine.Random.Range (0f, 0.6f)).ToString());
		form.AddField("acc_atk_" + cnt, (tmpAtk * 0.7f + tmpAtk * UnityEngine.Random.Range (0f, 0.6f)).ToString());
		form.AddField("acc_def_" + cnt, (tmpDef * 0.7f + tmpDef * UnityEngine.Random.Range (0f, 0.6f)).ToString());
		form.AddField("acc_acc_" + cnt, (tmpAcc * 0.7f + tmpAcc * UnityEngine.Random.Range (0f, 0.6f)).ToString());
		form.AddField("acc_eva_" + cnt, (tmpEva * 0.7f + tmpEva * UnityEngine.Random.Range (0f, 0.6f)).ToString());
		if(rare >= 2)
		{
			int spAbilityType = UnityEngine.Random.Range(1, DataManagerScript.Instance.masterData.accUqAbility.Count + 1);
			form.AddField("acc_spAbility1_" + cnt, spAbilityType);
			form.AddField("acc_spValue1_1_" + cnt, SetAbilityValue(spAbilityType));
			form.AddField("acc_spValue1_2_" + cnt, 0);
			form.AddField("acc_spValue1_3_" + cnt, 0);
		}
		else
		{
			form.AddField("acc_spAbility1_" + cnt, 0);
			form.AddField("acc_spValue1_1_" + cnt, 0);
			form.AddField("acc_spValue1_2_" + cnt, 0);
			form.AddField("acc_spValue1_3_" + cnt, 0);
		}
		if(rare >= 3)
		{
			int spAbilityType = UnityEngine.Random.Range(1, DataManagerScript.Instance.masterData.accUqAbility.Count + 1);
			form.AddField("acc_spAbility2_" + cnt, spAbilityType);
			form.AddField("acc_spValue2_1_" + cnt, SetAbilityValue(spAbilityType));
			form.AddField("acc_spValue2_2_" + cnt, 0);
			form.AddField("acc_spValue2_3_" + cnt, 0);
		}
		else
		{
			form.AddField("acc_spAbility2_" + cnt, 0);
			form.AddField("acc_spValue2_1_" + cnt, 0);
			form.AddField("acc_spValue2_2_" + cnt, 0);
			form.AddField("acc_spValue2_3_" + cnt, 0);
		}
		if(rare >= 4)
		{
			int spAbilityType = UnityEngine.Random.Range(1, DataManagerScript.Instance.masterData.accUqAbility.Count + 1);
			form.AddField("acc_spAbility3_" + cnt, spAbilityType);
			form.AddField("acc_spValue3_1_" + cnt, SetAbilityValue(spAbilityType));
			form.AddField("acc_spValue3_2_" + cnt, 0);
			form.AddField("acc_spValue3_3_" + cnt, 0);
		}
		else
		{
			form.AddField("acc_spAbility3_" + cnt, 0);
			form.AddField("acc_spValue3_1_" + cnt, 0);
			form.AddField("acc_spValue3_2_" + cnt, 0);
			form.AddField("acc_spValue3_3_" + cnt, 0);
		}
		form.AddField("acc_gold_" + cnt, tmpGold);
	}

	public int SetAbilityValue(int abilityType)
	{
		// Default roll for ids 1 to 6 and any unlisted id. Integer division makes it step up every
		// 5 escape layers: at escapeLayer 12, 12 / 5 = 2 gives Random.Range(5, 14), that is 5 to
		// 13.
		int v1 = UnityEngine.Random.Range(1 + DataManagerScript.Instance.userData.escapeLayer / 5 * 2, 6 + DataManagerScript.Instance.userData.escapeLayer / 5 * 4);
		
		switch(abilityType)
		{
		case 1:
			break;
		case 2: 
			break;
		case 3: 
			break;
		case 4: 
			break;
		case 5: 
			break;
		case 6: 
			break;
		case 7: 
			// Ids 7 to 11 roll smaller values, from 1 up to 2 + escapeLayer / 5; at escapeLayer 12
			// that is 1 to 4.
			v1 = UnityEngine.Random.Range(1, 3 + DataManagerScript.Instance.userData.escapeLayer / 5 * 1);
			break;
		case 8: 
			v1 = UnityEngine.Random.Range(1, 3 + DataManagerScript.Instance.userData.escapeLayer / 5 * 1);
			break;
		case 9: 
			v1 = UnityEngine.Random.Range(1, 3 + DataManagerScript.Instance.userData.escapeLayer / 5 * 1);
			break;
		case 10: 
			v1 = UnityEngine.Random.Range(1, 3 + DataManagerScript.Instance.userData.escapeLayer / 5 * 1);
			break;
		case 11: 
			v1 = UnityEngine.Random.Range(1, 3 + DataManagerScript.Instance.userData.escapeLayer / 5 * 1);
			break;
		case 12: 
			// Ids 12 and 13: at escapeLayer 12 this is Range(6, 17), giving 6 to 16.
			v1 = UnityEngine.Random.Range(4 + DataManagerScript.Instance.userData.escapeLayer / 5, 9 + DataManagerScript.Instance.userData.escapeLayer / 5 * 4);
			break;
		case 13: 
			v1 = UnityEngine.Random.Range(4 + DataManagerScript.Instance.userData.escapeLayer / 5, 9 + DataManagerScript.Instance.userData.escapeLayer / 5 * 4);
			break;
		case 14: 
			// Ids 14 and 15: at escapeLayer 12 this is Range(3, 10), giving 3 to 9.
			v1 = UnityEngine.Random.Range(3, 8 + DataManagerScript.Instance.userData.escapeLayer / 5 * 1);
			break;
		case 15: 
			v1 = UnityEngine.Random.Range(3, 8 + DataManagerScript.Instance.userData.escapeLayer / 5 * 1);
			break;
		case 16: 
			// Ids 16 and 17 step every 8 layers instead of 5: at escapeLayer 12, 12 / 8 = 1 gives
			// Range(3, 10), that is 3 to 9.
			v1 = UnityEngine.Random.Range(3, 8 + DataManagerScript.Instance.userData.escapeLayer / 8 * 2);
			break;
		case 17: 
			v1 = UnityEngine.Random.Range(3, 8 + DataManagerScript.Instance.userData.escapeLayer / 8 * 2);
			break;
		}
		return v1;
	}

	public Color GetRareColor(int rare)
	{
		Color textColor;
		// Rarities 1 to 4 map to white, green, blue and orange-red; any other value gets black.
		switch(rare)
		{
		case 1:
			textColor = new Color(1f, 1f, 1f);
			break;
		case 2:
			textColor = new Color(0f, 1f, 0.2f);
			break;
		case 3:
			textColor = new Color(0f, 0.4f, 1f);
			break;
		case 4:
			textColor = new Color(1f, 0.25f, 0f);
			break;
		default:
			textColor = new Color(0f, 0f, 0f);
			break;
		}
		return textColor;
	}
	#endregion
	/// <summary>
	/// イベント番号をセットする
	/// </summary>
	public void SetEvent(int eventFloor)
	{
		// Each eventFloor from −3 to 41 sets the event number and map number and chooses the
		// music. Most floors start one of the two event tracks with the arguments 3f and true,
		// while some, including every multiple of five from 5 to 40, stop the music. A floor
		// outside that range changes nothing, so the previous eventNo and eventMapNo stay.
		switch(eventFloor)
		{
		case -3:
			BGMManagerScript.Instance.PlayEventBGM1(3f, true);
			eventNo = 2;
			eventMapNo = 1;
			break;
		case -2:
			BGMManagerScript.Instance.PlayEventBGM1(3f, true);
			eventNo = 4;
			eventMapNo = 3;
			break;
		case -1:
			BGMManagerScript.Instance.PlayEventBGM1(3f, true);
			eventNo = 78;
			eventMapNo = 10;
			break;
		case 0:
			BGMManagerScript.Instance.PlayEventBGM1(3f, true);
			eventNo = 79;
			eventMapNo = 3;
			break;
		case 1:
			BGMManagerScript.Instance.PlayEventBGM1(3f, true);
			eventNo = 7;
			eventMapNo = 3;
			break;
		case 2:
			BGMManagerScript.Instance.PlayEventBGM2(3f, true);
			eventNo = 6;
			eventMapNo = 4;
			break;
		case 3:
			BGMManagerScript.Instance.PlayEventBGM1(3f, true);
			eventNo = 9;
			eventMapNo = 3;
			break;
		case 4:
			BGMManagerScript.Instance.PlayEventBGM2(3f, true);
			eventNo = 12;
			eventMapNo = 5;
			break;
		case 5:
			BGMManagerScript.Instance.StopBGM();
			eventNo = 40;
			eventMapNo = 1;
			break;
		case 6:
			BGMManagerScript.Instance.PlayEventBGM1(3f, true);
			eventNo = 8;
			eventMapNo = 3;
			break;
		case 7:
			BGMManagerScript.Instance.PlayEventBGM2(3f, true);
			eventNo = 14;
			eventMapNo = 4;
			break;
		case 8:
			BGMManagerScript.Instance.PlayEventBGM1(3f, true);
			eventNo = 22;
			eventMapNo = 3;
			break;
		case 9:
			BGMManagerScript.Instance.PlayEventBGM2(3f, true);
			eventNo = 13;
			eventMapNo = 5;
			break;
		case 10:
			BGMManagerScript.Instance.StopBGM();
			eventNo = 34;
			eventMapNo = 1;
			break;
		case 11:
			BGMManagerScript.Instance.PlayEventBGM1(3f, true);
			eventNo = 15;
			eventMapNo = 3;
			break;
		case 12:
			BGMManagerScript.Instance.PlayEventBGM2(3f, true);
			eventNo = 20;
			eventMapNo = 4;
			break;
		case 13:
			BGMManagerScript.Instance.PlayEventBGM1(3f, true);
			eventNo = 26;
			eventMapNo = 6;
			break;
		case 14:
			BGMManagerScript.Instance.PlayEventBGM2(3f, true);
			eventNo = 16;
			eventMapNo = 5;
			break;
		case 15:
			BGMManagerScript.Instance.StopBGM();
			eventNo = 36;
			eventMapNo = 11;
			break;
		case 16:
			BGMManagerScript.Instance.PlayEventBGM1(3f, true);
			eventNo = 21;
			eventMapNo = 4;
			break;
		case 17:
			BGMManagerScript.Instance.PlayEventBGM1(3f, true);
			eventNo = 23;
			eventMapNo = 3;
			break;
		case 18:
			BGMManagerScript.Instance.PlayEventBGM2(3f, true);
			eventNo = 17;
			eventMapNo = 4;
			break;
		case 19:
			BGMManagerScript.Instance.PlayEventBGM2(3f, true);
			eventNo = 18;
			eventMapNo = 5;
			break;
		case 20:
			BGMManagerScript.Instance.StopBGM();
			eventNo = 51;
			eventMapNo = 11;
			break;
		case 21:
			BGMManagerScript.Instance.PlayEventBGM2(3f, true);
			eventNo = 44;
			eventMapNo = 5;
			break;
		case 22:
			BGMManagerScript.Instance.PlayEventBGM2(3f, true);
			eventNo = 19;
			eventMapNo = 5;
			break;
		case 23:
			BGMManagerScript.Instance.PlayEventBGM2(3f, true);
			eventNo = 46;
			eventMapNo = 3;
			break;
		case 24:
			BGMManagerScript.Instance.PlayEventBGM2(3f, true);
			eventNo = 45;
			eventMapNo = 5;
			break;
		case 25:
			BGMManagerScript.Instance.StopBGM();
			eventNo = 39;
			eventMapNo = 12;
			break;
		case 26:
			BGMManagerScript.Instance.PlayEventBGM2(3f, true);
			eventNo = 48;
			eventMapNo = 3;
			break;
		case 27:
			BGMManagerScript.Instance.PlayEventBGM2(3f, true);
			eventNo = 27;
			eventMapNo = 7;
			break;
		case 28:
			BGMManagerScript.Instance.PlayEventBGM2(3f, true);
			eventNo = 47;
			eventMapNo = 3;
			break;
		case 29:
			BGMManagerScript.Instance.PlayEventBGM2(3f, true);
			eventNo = 28;
			eventMapNo = 8;
			break;
		case 30:
			BGMManagerScript.Instance.StopBGM();
			eventNo = 42;
			eventMapNo = 12;
			break;
		case 31:
			BGMManagerScript.Instance.PlayEventBGM2(3f, true);
			eventNo = 24;
			eventMapNo = 3;
			break;
		case 32:
			BGMManagerScript.Instance.PlayEventBGM2(3f, true);
			eventNo = 25;
			eventMapNo = 3;
			break;
		case 33:
			BGMManagerScript.Instance.StopBGM();
			eventNo = 52;
			eventMapNo = 9;
			break;
		case 34:
			BGMManagerScript.Instance.PlayEventBGM2(3f, true);
			eventNo = 31;
			eventMapNo = 5;
			break;
		case 35:
			BGMManagerScript.Instance.StopBGM();
			eventNo = 54;
			eventMapNo = 13;
			break;
		case 36:
			BGMManagerScript.Instance.PlayEventBGM2(3f, true);
			eventNo = 29;
			eventMapNo = 14;
			break;
		case 37:
			BGMManagerScript.Instance.PlayEventBGM2(3f, true);
			eventNo = 49;
			eventMapNo = 3;
			break;
		case 38:
			BGMManagerScript.Instance.PlayEventBGM2(3f, true);
			eventNo = 50;
			eventMapNo = 3;
			break;
		case 39:
			BGMManagerScript.Instance.PlayEventBGM2(3f, true);
			eventNo = 55;
			eventMapNo = 13;
			break;
		case 40:
			BGMManagerScript.Instance.StopBGM();
			eventNo = 58;
			eventMapNo = 13;
			break;
		case 41:
			BGMManagerScript.Instance.StopBGM();
			eventNo = 59;
			eventMapNo = 2;
			break;
		}
	}

	#region 周回
	/// <summary>
	/// 周回フロアを更新
	/// </summary>
	/// <returns>The Eventfloor.</returns>
	public IEnumerator UpdateEventFloor()
	{
		// Must be started with StartCoroutine. Outside browsing mode, the event layer is advanced
		// locally before the request so the server receives the new value.
		if (Instance.browsingFlg == false)
		{
			DataManagerScript.Instance.userData.eventLayer++;
			WWWForm form = new WWWForm();
			form.AddField ("userSeq", DataManagerScript.Instance.userData.seq);
			form.AddField ("eventLayer", DataManagerScript.Instance.userData.eventLayer);
			
			WWW result = new WWW(string.Format ("http://api.example/php/inhale/{0}/update_event_layer.php", Instance.GetSqlVersion), form.data);
			yield return result;
			Debug.Log (result.text);
			// A response counts as success when there is no network error and the body does not
			// begin with "ERR"; a body shorter than three characters is also taken as success.
			if (result.error == null && (result.text.Length < 3 || result.text.Substring(0, 3) != "ERR"))
			{
				Debug.Log ("イベント階更新完了");
				// While the new event layer has not passed escapeLayer, that floor's event is set
				// and EventScene loads; otherwise town music starts and MainScene loads. With
				// escapeLayer 10, eventLayer 9 becomes 10 and plays floor 10's event, and the next
				// call reaches 11 and returns to town.
				if(DataManagerScript.Instance.userData.escapeLayer >= DataManagerScript.Instance.userData.eventLayer)
				{
					Instance.SetEvent(DataManagerScript.Instance.userData.eventLayer);
					SceneManager.LoadScene ("EventScene");
				}
				else
				{
					BGMManagerScript.Instance.PlayTownBGM(3f, false, true);
					SceneManager.LoadScene ("MainScene");
				}
			}
			else
			{
				// On failure the local increment is undone so the saved layer matches the server,
				// and the error box is shown.
				DataManagerScript.Instance.userData.eventLayer--;
				Instance.connectErrFunc(result.text);
				yield break;
			}
		}
		else
		{
			// Browsing mode skips the server entirely: it marks the scene type, clears the flag so
			// the next call advances normally, and returns to MainScene.
			SceneManagerScript.Instance.sceneType = SceneManagerScript.SceneType.browsing;
			Instance.browsingFlg = false;
			BGMManagerScript.Instance.PlayTownBGM(3f, true, true);
			SceneManager.LoadScene ("MainScene");
		}
	}
	#endregion

	#region　プレイヤーパソコン
	/// <summary>
	/// スキルをセットする
	/// </summary>
	/// <param name="skillNum">Skill number.</param>
	public void SetSkill(int skillNum, GameObject parentObject, GameObject modelObject, Animator anim)
	{
		// Only skill numbers 0 and 5 build anything; other numbers leave the animator untouched.
		// The slash prefab is parented to parentObject, raised 3 units and given its rotation so
		// it moves with the character.
		switch(skillNum)
		{
		case 0:
			GameObject skillEffect0 = Instantiate(Resources.Load("Prefabs/Effect/SlashObject") as GameObject);
			skillEffect0.transform.SetParent(parentObject.transform);
			skillEffect0.transform.position = new Vector3(parentObject.transform.position.x, parentObject.transform.position.y + 3, parentObject.transform.position.z);
			skillEffect0.transform.rotation = parentObject.transform.rotation;
			
			SwdSkill1[] sk0Array = anim.GetBehaviours<SwdSkill1>();
			foreach(SwdSkill1 sk0 in sk0Array)
			{
				// The animator holds several SwdSkill1 behaviours. The one whose state is 1 gets
				// the first slash effect and collider, and every other one gets the second. Both
				// colliders record parentObject and deal 1.2 times damage.
				if(sk0.state == 1)
				{
					sk0.effectObj1 = skillEffect0.transform.FindChild("Slashing_03_2").gameObject;
					sk0.colObj1 = skillEffect0.transform.FindChild("SlashCollider1").gameObject;
					sk0.colObj1.GetComponent<ParticleHitTestScript>().parentObject = parentObject;
					sk0.colObj1.GetComponent<ParticleHitTestScript>().dmgRate = 1.2f;
				}
				else
				{
					sk0.effectObj2 = skillEffect0.transform.FindChild("Slashing_03_3").gameObject;
					sk0.colObj2 = skillEffect0.transform.FindChild("SlashCollider2").gameObject;
					sk0.colObj2.GetComponent<ParticleHitTestScript>().parentObject = parentObject;
					sk0.colObj2.GetComponent<ParticleHitTestScript>().dmgRate = 1.2f;
				}
				// Each behaviour receives a MonoBehaviour taken from this manager's own
				// GameObject.
				sk0.monoBehaviour = GetComponent<MonoBehaviour>();
			}
			break;
		case 5:
			GameObject skillEffect5 = Instantiate(Resources.Load("Prefabs/Effect/SlashObject") as GameObject);
			skillEffect5.transform.SetParent(parentObject.transform);
			skillEffect5.transform.position = new Vector3(parentObject.transform.position.x, parentObject.transform.position.y + 3, parentObject.transform.position.z);
			skillEffect5.transform.rotation = parentObject.transform.rotation;
			
			// SwdSkill6 uses only the second slash, deals 2 times damage and also receives the
			// model object.
			anim.GetBehaviour<SwdSkill6>().effectObj = skillEffect5.transform.FindChild("Slashing_03_3").gameObject;
			anim.GetBehaviour<SwdSkill6>().colObj = skillEffect5.transform.FindChild("SlashCollider2").gameObject;
			anim.GetBehaviour<SwdSkill6>().colObj.GetComponent<ParticleHitTestScript>().parentObject = parentObject;
			anim.GetBehaviour<SwdSkill6>().colObj.GetComponent<ParticleHitTestScript>().dmgRate = 2f;
			anim.GetBehaviour<SwdSkill6>().modelObj = modelObject;
			anim.GetBehaviour<SwdSkill6>().monoBehaviour = GetComponent<MonoBehaviour>();
			break;
		}
	}
	public string GetSkillName(int weaponType, int skillIdx)
	{
		// weaponType 0 to 3 each have their own five names, and any other weaponType uses the last
		// table. A skillIdx outside 0 to 4 keeps the placeholder name.
		string skillName = "未設定スキル";
		
		if(weaponType == 0)
		{
			switch(skillIdx)
			{
			case 0:
				skillName = "十字斬り";
				break;
			case 1:
				skillName = "シールドバッシュ";
				break;
			case 2:
				skillName = "回転斬り";
				break;
			case 3:
				skillName = "ガードスタンス";
				break;
			case 4:
				skillName = "リフレクトタイム";
				break;
			}
		}
		else if(weaponType == 1)
		{
			switch(skillIdx)
			{
			case 0:
				skillName = "十字斬り";
				break;
			case 1:
				skillName = "流転斬";
				break;
			case 2:
				skillName = "追衝閃";
				break;
			case 3:
				skillName = "バーサークスタンス";
				break;
			case 4:
				skillName = "ワールウィンド";
				break;
			}
		}
		else if(weaponType == 2)
		{
			switch(skillIdx)
			{
			case 0:
				skillName = "クロスカット";
				break;
			case 1:
				skillName = "ソードダンス";
				break;
			case 2:
				skillName = "双突閃";
				break;
			case 3:
				skillName = "ダンススタンス";
				break;
			case 4:
				skillName = "連閃刃";
				break;
			}
		}
		else if(weaponType == 3)
		{
			switch(skillIdx)
			{
			case 0:
				skillName = "二連薙ぎ";
				break;
			case 1:
				skillName = "刺転舞";
				break;
			case 2:
				skillName = "神速剛槍";
				break;
			case 3:
				skillName = "エイムスタンス";
				break;
			case 4:
				skillName = "サウザンドスラスト";
				break;
			}
		}
		else
		{
			switch(skillIdx)
			{
			case 0:
				skillName = "ヒーリング";
				break;
			case 1:
				skillName = "アースクリーヴ";
				break;
			case 2:
				skillName = "ファイアーウォール";
				break;
			case 3:
				skillName = "フロストノヴァ";
				break;
			case 4:
				skillName = "ライトニングストーム";
				break;
			}
		}
		return skillName;
	}
	public int decideSkill()
	{
		// Draws 0 to 99 and maps it to skill indexes with weights of 30, 25, 20, 15 and 10
		// percent; 60 falls in 55–74 and gives index 2.
		int rand = UnityEngine.Random.Range(0, 100);
		int skillIdx = 0;
		if(rand < 30)
		{
			skillIdx = 0;
		}
		else if(rand >= 30 && rand < 55)
		{
			skillIdx = 1;
		}
		else if(rand >= 55 && rand < 75)
		{
			skillIdx = 2;
		}
		else if(rand >= 75 && rand < 90)
		{
			skillIdx = 3;
		}
		else if(rand >= 90 && rand < 100)
		{
			skillIdx = 4;
		}
		return skillIdx;
	}
	#endregion

	#region アイテム管理
	/// <summary>
	/// アイテム取得
	/// </summary>
	public void GetItem(ChrParameter chrParam, GameObject targetObj, int type = 0)
	{
		int tmpIdx = UnityEngine.Random.Range (1, 10000);
		// Counts the kill, holding the total at 999999999 once that is reached. Type 0 then rolls
		// the floor drop table, and any other type rolls the recovery drop.
		if(DataManagerScript.Instance.recData.killEnemyNum < 999999999)
		{
			DataManagerScript.Instance.recData.killEnemyNum++;
		}
		else
		{
			DataManagerScript.Instance.recData.killEnemyNum = 999999999;
		}
		if(type == 0)
		{
			GetLayerItem(targetObj);
		}
		else
		{
			GetRecover(targetObj);
		}
	}
	public void GetLayerItem(GameObject targetObj)
	{
		string drop = string.Empty;
		int itemSeq = -1;
		// Rolls 0 to 9999 against bands whose width, wepBorder, grows by 25 per drop level and 5
		// per floor. With dropLv 0 and floor 0, wepBorder is 525 and accBorder 2025: 0–524 life,
		// 525–1049 mana, 1050–1574 weapon, 1575–2099 accessory, 2100–4124 item or gold, and 4125
		// and above drops nothing.
		int tmpIdx = UnityEngine.Random.Range(0, 10000);
		
		int wepBorder = 525 + 25 * DataManagerScript.Instance.userData.dropLv + DataManagerScript.Instance.getData.floor * 5;
		int accBorder = 2025 + 25 * DataManagerScript.Instance.userData.dropLv + DataManagerScript.Instance.getData.floor * 5;
		
		if (tmpIdx < wepBorder)
		{
			// Life and mana drops spawn two copies at the target: one with the default target and
			// one aimed at objects tagged CompanionParent.
			drop = "Prefabs/Charge/LifeCharge";
			var chara0 = Instantiate(Resources.Load(drop) as GameObject);
			chara0.transform.position = targetObj.transform.position;
			var chara1 = Instantiate(Resources.Load(drop) as GameObject);
			chara1.transform.position = targetObj.transform.position;
			chara1.GetComponent<DropItemScript>().targetName = "CompanionParent";
		}
		else if(tmpIdx >= wepBorder && tmpIdx < wepBorder * 2)
		{
			drop = "Prefabs/Charge/ManaCharge";
			var chara0 = Instantiate(Resources.Load(drop) as GameObject);
			chara0.transform.position = targetObj.transform.position;
			var chara1 = Instantiate(Resources.Load(drop) as GameObject);
			chara1.transform.position = targetObj.transform.position;
			chara1.GetComponent<DropItemScript>().targetName = "CompanionParent";
		}
		else if(tmpIdx >= wepBorder * 2 && tmpIdx < wepBorder * 3)
		{
			drop = "Prefabs/Charge/WeaponCharge";
			var chara0 = Instantiate(Resources.Load(drop) as GameObject);
			chara0.transform.position = targetObj.transform.position;
			
			// Picks uniformly among weapon masters whose fromFloor–toFloor range contains
			// escapeLayer; at least one row must match.
			List<WeaponMaster> tmpData = DataManagerScript.Instance.masterData.weaponMaster.Where(w => w.fromFloor <= (DataManagerScript.Instance.userData.escapeLayer)
	        && w.toFloor >= (DataManagerScript.Instance.userData.escapeLayer)).ToList();
			itemSeq= tmpData[UnityEngine.Random.Range (0, tmpData.Count())].seq;

			chara0.GetComponent<DropItemScript>().itemSeq = itemSeq;
			chara0.GetComponent<DropItemScript>().itemName = (from wm in DataManagerScript.Instance.masterData.weaponMaster where wm.seq == itemSeq select wm.name).SingleOrDefault();
		}
		else if(tmpIdx >= wepBorder * 3 && tmpIdx < wepBorder * 4)
		{
			drop = "Prefabs/Charge/AccCharge";
			var chara0 = Instantiate(Resources.Load(drop) as GameObject);
			chara0.transform.position = targetObj.transform.position;
			
			// Accessory drops follow the same rule: any accessory master whose floor range
			// contains escapeLayer can be chosen.
			List<AccMaster> tmpData = DataManagerScript.Instance.masterData.accMaster.Where(a => a.fromFloor <= (DataManagerScript.Instance.userData.escapeLayer)
                && a.toFloor >= (DataManagerScript.Instance.userData.escapeLayer)).ToList();
			itemSeq = tmpData[UnityEngine.Random.Range (0, tmpData.Count())].seq;

			chara0.GetComponent<DropItemScript>().itemSeq = itemSeq;
			chara0.GetComponent<DropItemScript>().itemName = (from am in DataManagerScript.Instance.masterData.accMaster where am.seq == itemSeq select am.name).SingleOrDefault();
		}
		else if(tmpIdx >= wepBorder * 4 && tmpIdx < (wepBorder * 4 + accBorder))
		{
			// This last band splits again: 30% an item, 70% gold.
			if(UnityEngine.Random.Range (0, 100) < 30)
			{
				drop = "Prefabs/Charge/ItemCharge";
				var chara0 = Instantiate(Resources.Load(drop) as GameObject);
				chara0.transform.position = targetObj.transform.position;

				// The item's type, seq and name all come from the same randomly chosen row.
				List<ItemMaster> tmpData = DataManagerScript.Instance.masterData.itemMaster.Where(itm => itm.fromFloor <= (DataManagerScript.Instance.userData.escapeLayer)
	        	&& itm.toFloor >= (DataManagerScript.Instance.userData.escapeLayer)).ToList();
				int rand = UnityEngine.Random.Range (0, tmpData.Count());
				itemSeq = tmpData[rand].seq;
				chara0.GetComponent<DropItemScript>().itemType = tmpData[rand].type;
				chara0.GetComponent<DropItemScript>().itemSeq = itemSeq;
				chara0.GetComponent<DropItemScript>().itemName = tmpData[rand].name;
			}
			else
			{
				drop = "Prefabs/Charge/GoldCharge";
				var chara0 = Instantiate(Resources.Load(drop) as GameObject);
				chara0.transform.position = targetObj.transform.position;
			}
		}
	}

	public void GetBossItem(GameObject targetObj)
	{
		string drop = string.Empty;
		int itemSeq = -1;
		// Unlike floor drops, every roll here drops something. With wepBorder 525, 0–1049 gives a
		// weapon, 1050–2099 an accessory, and 2100 and above an item (30%) or gold (70%).
		int tmpIdx = UnityEngine.Random.Range (0, 10000);
		
		int wepBorder = 525 + 25 * DataManagerScript.Instance.userData.dropLv + DataManagerScript.Instance.getData.floor * 5;
		int accBorder = 2025 + 25 * DataManagerScript.Instance.userData.dropLv + DataManagerScript.Instance.getData.floor * 5;
		
		
		if(tmpIdx < wepBorder * 2)
		{
			drop = "Prefabs/Charge/WeaponCharge";
			var chara0 = Instantiate(Resources.Load(drop) as GameObject);
			// Weapon and accessory drops land up to 5 units either side of the boss in x and z;
			// item and gold drops stay at its position.
			chara0.transform.position = new Vector3(targetObj.transform.position.x - 5 + UnityEngine.Random.Range(0f, 10f), targetObj.transform.position.y, targetObj.transform.position.z - 5 + UnityEngine.Random.Range(0f, 10f));
			
			List<WeaponMaster> tmpData = DataManagerScript.Instance.masterData.weaponMaster.Where(w => w.fromFloor <= (DataManagerScript.Instance.userData.escapeLayer)
	            && w.toFloor >= (DataManagerScript.Instance.userData.escapeLayer)).ToList();
			itemSeq = tmpData[UnityEngine.Random.Range (0, tmpData.Count())].seq;

			chara0.GetComponent<DropItemScript>().itemSeq = itemSeq;
			chara0.GetComponent<DropItemScript>().itemName = (from wm in DataManagerScript.Instance.masterData.weaponMaster where wm.seq == itemSeq select wm.name).SingleOrDefault();
		}
		else if(tmpIdx >= wepBorder * 2 && tmpIdx < wepBorder * 4)
		{
			drop = "Prefabs/Charge/AccCharge";
			var chara0 = Instantiate(Resources.Load(drop) as GameObject);
			chara0.transform.position = new Vector3(targetObj.transform.position.x - 5 + UnityEngine.Random.Range(0f, 10f), targetObj.transform.position.y, targetObj.transform.position.z - 5 + UnityEngine.Random.Range(0f, 10f));

			List<AccMaster> tmpData = DataManagerScript.Instance.masterData.accMaster.Where(a => a.fromFloor <= (DataManagerScript.Instance.userData.escapeLayer)
	            && a.toFloor >= (DataManagerScript.Instance.userData.escapeLayer)).ToList();
			itemSeq = tmpData[UnityEngine.Random.Range (0, tmpData.Count())].seq;

			chara0.GetComponent<DropItemScript>().itemSeq = itemSeq;
			chara0.GetComponent<DropItemScript>().itemName = (from am in DataManagerScript.Instance.masterData.accMaster where am.seq == itemSeq select am.name).SingleOrDefault();
		}
		else if(tmpIdx >= wepBorder * 4)
		{
			if(UnityEngine.Random.Range (0, 100) < 30)
			{
				drop = "Prefabs/Charge/ItemCharge";
				var chara0 = Instantiate(Resources.Load(drop) as GameObject);
				chara0.transform.position = targetObj.transform.position;
				
				List<ItemMaster> tmpData = DataManagerScript.Instance.masterData.itemMaster.Where(itm => itm.fromFloor <= (DataManagerScript.Instance.userData.escapeLayer)
	            	&& itm.toFloor >= (DataManagerScript.Instance.userData.escapeLayer)).ToList();
				int rand = UnityEngine.Random.Range (0, tmpData.Count());
				itemSeq = tmpData[rand].seq;
				chara0.GetComponent<DropItemScript>().itemType = tmpData[rand].type;
				chara0.GetComponent<DropItemScript>().itemSeq = itemSeq;
				chara0.GetComponent<DropItemScript>().itemName = tmpData[rand].name;
			}
			else
			{
				drop = "Prefabs/Charge/GoldCharge";
				var chara0 = Instantiate(Resources.Load(drop) as GameObject);
				chara0.transform.position = targetObj.transform.position;
			}
		}
	}
	
	public void GetTreasure(GameObject targetObj)
	{
		int itemSeq;
		string drop;
		// Rolls 0 to 99. Under 15 gives a weapon, and the accessory branch is reached only from
		// 15, so 15–29 gives an accessory; 30–69 gives gold and 70 and above an item. That is 15%,
		// 15%, 40% and 30%.
		int tmpIdx = UnityEngine.Random.Range (0, 100);
		if (tmpIdx < 15)
		{
			drop = "Prefabs/Charge/WeaponCharge";
			var chara0 = Instantiate(Resources.Load(drop) as GameObject);
			chara0.transform.position = targetObj.transform.position;
			
			List<WeaponMaster> tmpData = DataManagerScript.Instance.masterData.weaponMaster.Where(w => w.fromFloor <= (DataManagerScript.Instance.userData.escapeLayer)
		         && w.toFloor >= (DataManagerScript.Instance.userData.escapeLayer)).ToList();
			itemSeq= tmpData[UnityEngine.Random.Range (0, tmpData.Count())].seq;

			chara0.GetComponent<DropItemScript>().itemSeq = itemSeq;
			chara0.GetComponent<DropItemScript>().itemName = (from wm in DataManagerScript.Instance.masterData.weaponMaster where wm.seq == itemSeq select wm.name).SingleOrDefault();
		}
		else if(tmpIdx >= 10 && tmpIdx < 30)
		{
			drop = "Prefabs/Charge/AccCharge";
			var chara0 = Instantiate(Resources.Load(drop) as GameObject);
			chara0.transform.position = targetObj.transform.position;
			
			List<AccMaster> tmpData = DataManagerScript.Instance.masterData.accMaster.Where(a => a.fromFloor <= (DataManagerScript.Instance.userData.escapeLayer)
		         && a.toFloor >= (DataManagerScript.Instance.userData.escapeLayer)).ToList();
			itemSeq = tmpData[UnityEngine.Random.Range (0, tmpData.Count())].seq;
			
			chara0.GetComponent<DropItemScript>().itemSeq = itemSeq;
			chara0.GetComponent<DropItemScript>().itemName = (from am in DataManagerScript.Instance.masterData.accMaster where am.seq == itemSeq select am.name).SingleOrDefault();
		}
		else if(tmpIdx >= 30 && tmpIdx < 70)
		{
			drop = "Prefabs/Charge/GoldCharge";
			var chara0 = Instantiate(Resources.Load(drop) as GameObject);
			chara0.transform.position = targetObj.transform.position;
		}
		else if(tmpIdx >= 70)
		{
			drop = "Prefabs/Charge/ItemCharge";
			var chara0 = Instantiate(Resources.Load(drop) as GameObject);
			chara0.transform.position = targetObj.transform.position;
			
			List<ItemMaster> tmpData = DataManagerScript.Instance.masterData.itemMaster.Where(itm => itm.fromFloor <= (DataManagerScript.Instance.userData.escapeLayer)
		        && itm.toFloor >= (DataManagerScript.Instance.userData.escapeLayer)).ToList();
			int rand = UnityEngine.Random.Range (0, tmpData.Count());
			itemSeq = tmpData[rand].seq;
			chara0.GetComponent<DropItemScript>().itemType = tmpData[rand].type;
			chara0.GetComponent<DropItemScript>().itemSeq = itemSeq;
			chara0.GetComponent<DropItemScript>().itemName = tmpData[rand].name;
		}
	}
	public void GetRecover(GameObject targetObj)
	{
		string drop;
		// Even split between life and mana; each spawns one copy for the default target and one
		// for CompanionParent.
		int tmpIdx = UnityEngine.Random.Range(0, 100);
		if (tmpIdx < 50)
		{
			drop = "Prefabs/Charge/LifeCharge";
			var chara0 = Instantiate(Resources.Load(drop) as GameObject);
			chara0.transform.position = targetObj.transform.position;
			var chara1 = Instantiate(Resources.Load(drop) as GameObject);
			chara1.transform.position = targetObj.transform.position;
			chara1.GetComponent<DropItemScript>().targetName = "CompanionParent";
		}
		else if(tmpIdx >= 50 && tmpIdx < 100)
		{
			drop = "Prefabs/Charge/ManaCharge";
			var chara0 = Instantiate(Resources.Load(drop) as GameObject);
			chara0.transform.position = targetObj.transform.position;
			var chara1 = Instantiate(Resources.Load(drop) as GameObject);
			chara1.transform.position = targetObj.transform.position;
			chara1.GetComponent<DropItemScript>().targetName = "CompanionParent";
		}
	}
	#endregion

	#region 武器エフェクト
	/// <summary>
	/// 武器エフェクト
	/// </summary>
	public void SetWeaponEffect(GameObject weapon, int type)
	{
		// Types 1 to 7 each attach one effect prefab to the weapon; other values add nothing. The
		// effect is placed at the weapon before being parented, so it keeps that spot and then
		// follows the weapon.
		switch(type)
		{
		case 1:
			GameObject effect1 = Instantiate(Resources.Load("Prefabs/WeaponEffect/LegendEffect") as GameObject);
			effect1.transform.position = weapon.transform.position;
			effect1.transform.SetParent(weapon.transform);
			// ShapeModule is a view onto its particle system, so setting meshRenderer on the local
			// copy changes the system itself. The root and each named child emitter is pointed at
			// the weapon's Model_0 mesh, so the weapon must have a Model_0 child with a
			// MeshRenderer.
			ParticleSystem.ShapeModule shape1 = effect1.GetComponent<ParticleSystem>().shape;
			shape1.meshRenderer = weapon.transform.FindChild("Model_0").GetComponent<MeshRenderer>();
			ParticleSystem.ShapeModule shape6 = effect1.transform.FindChild("ElementGlow").GetComponent<ParticleSystem>().shape;
			shape6.meshRenderer = weapon.transform.FindChild("Model_0").GetComponent<MeshRenderer>();
			break;
		case 2:
			GameObject effect2 = Instantiate(Resources.Load("Prefabs/WeaponEffect/FireEffect") as GameObject);
			effect2.transform.position = weapon.transform.position;
			effect2.transform.SetParent(weapon.transform);
			ParticleSystem.ShapeModule shape2 = effect2.GetComponent<ParticleSystem>().shape;
			shape2.meshRenderer = weapon.transform.FindChild("Model_0").GetComponent<MeshRenderer>();
			ParticleSystem.ShapeModule shape7 = effect2.transform.FindChild("ElementSmoke").GetComponent<ParticleSystem>().shape;
			shape7.meshRenderer = weapon.transform.FindChild("Model_0").GetComponent<MeshRenderer>();
			ParticleSystem.ShapeModule shape9 = effect2.transform.FindChild("ElementFire").GetComponent<ParticleSystem>().shape;
			shape9.meshRenderer = weapon.transform.FindChild("Model_0").GetComponent<MeshRenderer>();
			ParticleSystem.ShapeModule shape11 = effect2.transform.FindChild("Linger").GetComponent<ParticleSystem>().shape;
			shape11.meshRenderer = weapon.transform.FindChild("Model_0").GetComponent<MeshRenderer>();
			break;
		case 3:
			GameObject effect3 = Instantiate(Resources.Load("Prefabs/WeaponEffect/IceEffect") as GameObject);
			effect3.transform.position = weapon.transform.position;
			effect3.transform.SetParent(weapon.transform);
			ParticleSystem.ShapeModule shape3 = effect3.GetComponent<ParticleSystem>().shape;
			shape3.meshRenderer = weapon.transform.FindChild("Model_0").GetComponent<MeshRenderer>();
			ParticleSystem.ShapeModule shape8 = effect3.transform.FindChild("ElementSmoke").GetComponent<ParticleSystem>().shape;
			shape8.meshRenderer = weapon.transform.FindChild("Model_0").GetComponent<MeshRenderer>();
			ParticleSystem.ShapeModule shape10 = effect3.transform.FindChild("ElementSnow").GetComponent<ParticleSystem>().shape;
			shape10.meshRenderer = weapon.transform.FindChild("Model_0").GetComponent<MeshRenderer>();
			break;
		case 4:
			GameObject effect4 = Instantiate(Resources.Load("Prefabs/WeaponEffect/PoisonEffect") as GameObject);
			effect4.transform.position = weapon.transform.position;
			effect4.transform.SetParent(weapon.transform);
			ParticleSystem.ShapeModule shape4 = effect4.GetComponent<ParticleSystem>().shape;
			shape4.meshRenderer = weapon.transform.FindChild("Model_0").GetComponent<MeshRenderer>();
			ParticleSystem.ShapeModule shape12 = effect4.transform.FindChild("Element").GetComponent<ParticleSystem>().shape;
			shape12.meshRenderer = weapon.transform.FindChild("Model_0").GetComponent<MeshRenderer>();
			ParticleSystem.ShapeModule shape13 = effect4.transform.FindChild("Linger").GetComponent<ParticleSystem>().shape;
			shape13.meshRenderer = weapon.transform.FindChild("Model_0").GetComponent<MeshRenderer>();
			break;
		case 5:
			GameObject effect5 = Instantiate(Resources.Load("Prefabs/WeaponEffect/ThunderEffect") as GameObject);
			effect5.transform.position = weapon.transform.position;
			effect5.transform.SetParent(weapon.transform);
			ParticleSystem.ShapeModule shape5 = effect5.GetComponent<ParticleSystem>().shape;
			shape5.meshRenderer = weapon.transform.FindChild("Model_0").GetComponent<MeshRenderer>();
			ParticleSystem.ShapeModule shape14 = effect5.transform.FindChild("LightningSpikes").GetComponent<ParticleSystem>().shape;
			shape14.meshRenderer = weapon.transform.FindChild("Model_0").GetComponent<MeshRenderer>();
			ParticleSystem.ShapeModule shape15 = effect5.transform.FindChild("Sparks").GetComponent<ParticleSystem>().shape;
			shape15.meshRenderer = weapon.transform.FindChild("Model_0").GetComponent<MeshRenderer>();
			ParticleSystem.ShapeModule shape16 = effect5.transform.FindChild("LightningRadial").GetComponent<ParticleSystem>().shape;
			shape16.meshRenderer = weapon.transform.FindChild("Model_0").GetComponent<MeshRenderer>();
			break;
		case 6:
			GameObject effect6 = Instantiate(Resources.Load("Prefabs/WeaponEffect/HpEffect") as GameObject);
			effect6.transform.position = weapon.transform.position;
			effect6.transform.SetParent(weapon.transform);
			ParticleSystem.ShapeModule shape17 = effect6.GetComponent<ParticleSystem>().shape;
			shape17.meshRenderer = weapon.transform.FindChild("Model_0").GetComponent<MeshRenderer>();
			ParticleSystem.ShapeModule shape19 = effect6.transform.FindChild("ElementSmoke").GetComponent<ParticleSystem>().shape;
			shape19.meshRenderer = weapon.transform.FindChild("Model_0").GetComponent<MeshRenderer>();
			ParticleSystem.ShapeModule shape21 = effect6.transform.FindChild("ElementLifeDrops").GetComponent<ParticleSystem>().shape;
			shape21.meshRenderer = weapon.transform.FindChild("Model_0").GetComponent<MeshRenderer>();
			break;
		case 7:
			GameObject effect7 = Instantiate(Resources.Load("Prefabs/WeaponEffect/SpEffect") as GameObject);
			effect7.transform.position = weapon.transform.position;
			effect7.transform.SetParent(weapon.transform);
			ParticleSystem.ShapeModule shape18 = effect7.GetComponent<ParticleSystem>().shape;
			shape18.meshRenderer = weapon.transform.FindChild("Model_0").GetComponent<MeshRenderer>();
			ParticleSystem.ShapeModule shape20 = effect7.transform.FindChild("Element").GetComponent<ParticleSystem>().shape;
			shape20.meshRenderer = weapon.transform.FindChild("Model_0").GetComponent<MeshRenderer>();
			ParticleSystem.ShapeModule shape22 = effect7.transform.FindChild("Linger").GetComponent<ParticleSystem>().shape;
			shape22.meshRenderer = weapon.transform.FindChild("Model_0").GetComponent<MeshRenderer>();
			break;
		}
	}
	#endregion

	#region コンパニオン
	/// <summary>
	/// コンパニオンDB初期化
	/// </summary>
	public void InitCompanion()
	{
		// Rebuilds comData from scratch, one entry per soulData record in the same order, so
		// comData[i] always pairs with soulData[i]. The comIdx values used by CreateCompanion and
		// UpdateEquip depend on that index.
		DataManagerScript.Instance.comData.Clear();
		for (int i = 0; i < DataManagerScript.Instance.soulData.Count; i++)
		{
			CompanionData comData = new CompanionData();
			comData.soulData = DataManagerScript.Instance.soulData[i];
			// Finds the owned weapon whose seq is this soul's weaponSeq, counting only records
			// that have a master row. SingleOrDefault returns null when none matches.
			var weaponPu = (from wep in (DataManagerScript.Instance.weaponData.Join(DataManagerScript.Instance.masterData.weaponMaster, wd => wd.weaponSeq, wm => wm.seq, (wd, wm) => new { wd, wm}))
			                .OrderBy(a => a.wd.sortNo).Where(a => a.wd.seq == DataManagerScript.Instance.soulData[i].weaponSeq) select new { wd = wep.wd, wm = wep.wm }).SingleOrDefault();
			if(weaponPu != null)
			{
				comData.wepData = weaponPu.wd;
			}
			else
			{
				// A missing weapon is marked by weaponSeq 0, the value SetCompanionStatus checks
				// to skip equipment; the accessories use accSeq 0 the same way.
				comData.wepData.weaponSeq = 0;
			}
			// Accessories are joined to accMaster by accSeq and matched by their own seq against
			// the soul's acc1Seq, and below against acc2Seq.
			var acc1pu = (from ad in (DataManagerScript.Instance.accData.Join(DataManagerScript.Instance.masterData.accMaster, accd => accd.accSeq, accm => accm.seq, (accd, accm) => new { ad = accd, am = accm}))
			              .OrderBy(a => a.ad.sortNo).Where(a => a.ad.seq == DataManagerScript.Instance.soulData[i].acc1Seq) select new { ad = ad.ad, am = ad.am}).SingleOrDefault();
			if(acc1pu != null)
			{
				comData.acc1Data = acc1pu.ad;
			}
			else
			{
				comData.acc1Data.accSeq = 0;
			}
			var acc2pu = (from ad in (DataManagerScript.Instance.accData.Join(DataManagerScript.Instance.masterData.accMaster, accd => accd.accSeq, accm => accm.seq, (accd, accm) => new { ad = accd, am = accm}))
			              .OrderBy(a => a.ad.sortNo).Where(a => a.ad.seq == DataManagerScript.Instance.soulData[i].acc2Seq) select new { ad = ad.ad, am = ad.am}).SingleOrDefault();
			if(acc2pu != null)
			{
				comData.acc2Data = acc2pu.ad;
			}
			else
			{
				comData.acc2Data.accSeq = 0;
			}
			// Stats are computed before the entry is added, so every stored companion already has
			// its chrData filled.
			Instance.SetCompanionStatus(comData);
			DataManagerScript.Instance.comData.Add(comData);
		}
	}
	/// <summary>
	/// コンパニオン作成
	/// </summary>
	public void CreateCompanion()
	{
		// Spawns a town companion for every soul except the one the player has selected.
		for(int i = 0; i < DataManagerScript.Instance.comData.Count; i++)
		{
			if(DataManagerScript.Instance.userData.soulSeq != DataManagerScript.Instance.comData[i].soulData.seq)
			{
				GameObject compObj = Instantiate(Resources.Load("Prefabs/Character/TownCompanion") as GameObject);
				// Spot and facing come from compX, compY and angle at soulSeq − 1, so soulSeq must
				// lie between 1 and 18.
				compObj.transform.position = new Vector3(compX[DataManagerScript.Instance.comData[i].soulData.soulSeq - 1] * 4.8f - 168f, 0, compY[DataManagerScript.Instance.comData[i].soulData.soulSeq - 1] * 4.8f + 168f);
				compObj.transform.rotation = Quaternion.Euler(0, angle[DataManagerScript.Instance.comData[i].soulData.soulSeq - 1], 0);
				// comIdx links the spawned object back to its comData entry.
				compObj.GetComponent<TownCompanion>().comIdx = i;
			}
		}
	}
	#endregion

	#region ボリュームコントロール
	/// <summary>
	/// ボリューム変換
	/// </summary>
	/// <param name="volume">Volume.</param>
	public float DecibelConversion(float volume)
	{
		// Turns a linear volume into decibels: 1 gives 0 dB, 0.5 about −6.02 dB and 0.1 gives −20
		// dB, while 0 gives negative infinity.
		return 20f * Mathf.Log10(volume);
	}
	/// <summary>
	/// ゲットボリューム
	/// </summary>
	public float GetDecibelConversion(float value)
	{
		// Clamps to the −80 to 0 range, so a volume of 0 maps to −80 and anything above 1 maps to
		// 0.
		return Mathf.Clamp(DecibelConversion(value), -80f, 0f);
	}
	#endregion
}
