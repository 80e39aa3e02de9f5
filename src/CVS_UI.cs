/*
 * Runs the in-game HUD for one stage run. It launches enemy waves, tracks the stage counter, timer
 * and HP/mana bars, and slides the bottom panel between skills and the stats of a selected dragon.
 * Map index 2 is an endless mode: its stage is loaded from ObscuredPrefs and each wave's enemy HP
 * and gold are computed from the stage number. Other maps read each wave from enemyInfoList and
 * show a result panel once the last wave is cleared. OnEnable resets the run and sets up the mode,
 * each OnClickEnemyCreate call launches one wave and advances _stage, and UpdateBottom both
 * finishes egg or totem placement and selects dragons, with most shared state held in
 * MN_Data.Instance.
 */
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public class CVS_UI : MonoBehaviour
{
	public Text _textStage;
	/// <summary>
	/// Counts the waves already launched, so it is also the index of the next wave;
	/// OnClickEnemyCreate reads it before incrementing.
	/// </summary>
	public int _stage;
	public Image _imgHpBar;
	public Text _txtHp;
	public Image _imgManaBar;
	public Text _txtMana;

	public CanvasGroup _uiAll;
	public Transform _skill;
	public Transform _stats;
	int _bottomState;
	DragonGround _ground;

	public Text _txtSpeed;

    public BloomOptimized BloomEffect;

	public GameObject GO_Option;

	public Transform SelectArrow;

	public DragPick CS_DragPick;

	public PN_Stats PN_Stats;

	public GameObject MissionCheck;
	public GameObject PN_Mission;

	public Text TXT_Price;
	public Text TXT_Time;

	public Toggle Toggle_Auto;

	public GameObject PN_Result;

	/// <summary>
	/// Seconds counted by UpdateTime on finite maps, shown as hours, minutes and seconds.
	/// </summary>
	public int time = 0;

	/// <summary>
	/// 2 selects the endless mode; OnClickGoMain sets -1 when leaving.
	/// </summary>
	public int _mapIdx;
	public Transform PN_BtnGroup;
	public GameObject PN_Hp;

	int _bossNo;

	bool _end = false;
	/// <summary>
	/// These flags make OpenStage30 and OpenStage100 sell dragons only once per run; ResetStage
	/// clears them.
	/// </summary>
	bool open30 = false;
	bool open100 = false;

	/// <summary>
	/// Set by the ad reward; it doubles wave gold in map 2 and stops OnClickAds from reopening the
	/// ad panel.
	/// </summary>
	public bool _autoMana = false;

	public GameObject _PN_Ads;
    public GameObject _BTN_Ads;

	public string _mapDesc;
	public GameObject PN_MapDesc;
	public Text TXT_MapDesc;

	public GameObject GO_TotemDesc;
	public GameObject PN_Help;

	void SetMapDesc()
	{
		// The panel is hidden first and shown again only when _mapDesc is non-empty.
		PN_MapDesc.SetActive (false);

		if (_mapDesc.Length > 0) {
			PN_MapDesc.SetActive (true);
			TXT_MapDesc.text = _mapDesc;
		}
	}

	/// <summary>
	/// Back-button handler subscribed in OnEnable: it closes the first open panel in the order
	/// help, mission, option, ads, and opens the option panel when none of these is open.
	/// </summary>
	void OnBackBtn()
	{		
		// Back presses are ignored while the ad panel is up but its content is hidden.
		if (_PN_Ads.activeSelf == true && _PN_Ads.GetComponent<PN_Ads> ()._content.activeSelf == false) {
			return;
		}

		if (PN_Help.activeSelf == true) {
			PN_Help.SetActive (false);
		} else if (PN_Mission.activeSelf) {
			PN_Mission.SetActive (false);		
		} else if (GO_Option.activeSelf) {
			GO_Option.SetActive (false);
		} else if (_PN_Ads.activeSelf) {
			_PN_Ads.SetActive (false);
		} else if (_PN_Ads.activeSelf == false && PN_Mission.activeSelf == false && GO_Option.activeSelf == false) {
			GO_Option.SetActive (true);
		}
	}

	public void ShowRewardAds()
	{
		MN_Ads.Instance.ShowRewardAds ();
	}

	public void Reward()
	{
		_autoMana = true;

		// The bonus end time is now plus 20 minutes; AdsCheck compares against it.
		System.DateTime dateTime = System.DateTime.Now;
		dateTime = dateTime.AddMinutes (20);
		PlayerPrefs.SetString ("SaveLastTime", dateTime.ToString ());

		// Outside map 2 the gold total is overwritten with 600, not added to.
		if (_mapIdx != 2) {
			MN_Data.Instance._userGold = 600;
			MN_Data.Instance.SetGold (0);
		}
	}

	public void OnClickAds()
	{
		if (_autoMana == false) {			
			_PN_Ads.SetActive (true);
			AdsCheck ();
		}
	}

	void AdsCheck()
	{
		// With nothing saved the default is now, so the bonus counts as expired. For example, a
		// saved time 15 minutes ahead keeps the bonus on. Only map 2 updates the label and
		// _autoMana.
		string dataToday = PlayerPrefs.GetString ("SaveLastTime", System.DateTime.Now.ToString ());
		// The string was written with DateTime.ToString and is read back with DateTime.Parse, both
		// under the current culture.
		System.DateTime dateTime = System.DateTime.Parse (dataToday);
		if (System.DateTime.Now >= dateTime) {			
			if (_mapIdx == 2) {
				TXT_Time.text = string.Empty;		
				_autoMana = false;
			}
		}else {
			if (_mapIdx == 2) {
				TXT_Time.text = MN_Data.Instance.GetLangText ("ads_ing");		
				_autoMana = true;
			}
		}
	}

	void OnEnable ()
	{
		SetMapDesc ();

		// Help opens on the first four plays (counts 0 to 3), because the counter is incremented
		// afterwards.
		if (ObscuredPrefs.GetInt ("PlayCount", 0) < 4) {			
			PN_Help.SetActive (true);
		}
		ObscuredPrefs.SetInt ("PlayCount", ObscuredPrefs.GetInt ("PlayCount", 0) + 1);
		// Paired with the unsubscribe in OnDisable, so the handler is added once per activation.
		MN_Layer.Instance.OnClickBack += OnBackBtn;
		_autoMana = false;
		// ResetStage zeroes _stage before RpgMode reloads the saved stage for map 2; the reverse
		// order would lose it.
		ResetStage ();
		RpgMode ();
		UpdateBottom ();


		// Bobs the selection arrow between y 1.7 and 1.4, 0.4 s each way, forever; UpdateBottom
		// places it over a dragon.
		DG.Tweening.Sequence mySequence1 = DOTween.Sequence ();
		mySequence1.SetLoops (-1);//永遠
		mySequence1.SetEase (Ease.Linear);	
		mySequence1.Append (
			SelectArrow.transform.DOMoveY (1.7f, 0.4f)
		);
		mySequence1.Append (
			SelectArrow.transform.DOMoveY (1.4f, 0.4f)
		);


		// Pulses the mission marker between scale 1 and 0.8, 0.25 s each way, forever.
		DG.Tweening.Sequence mySequence2 = DOTween.Sequence();
		mySequence2.SetLoops (-1);//永遠
		mySequence2.Append(
			MissionCheck.transform.DOScale(Vector3.one,0.25f)
		);
		mySequence2.Append(
			MissionCheck.transform.DOScale(new Vector3(0.8f,0.8f,0.8f),0.25f)
		);
	}

	void AutoCreateMana()
	{
		DG.Tweening.Sequence createManaSeq = DOTween.Sequence();
		createManaSeq.SetLoops (-1);
		// The only callback sits at 30 s, so the sequence is 30 s long and, looping forever,
		// spawns one pooled Mana object every 30 s.
		createManaSeq.InsertCallback (30, delegate {					
			GameObject manaObj= Singleton<MN_ObjectPool>.Instance.PopFromPool("Mana");
			manaObj.GetComponent<Mana>().Init();
		});
	}


	public void RpgMode()
	{
		// For map 2 the sell thresholds are replayed without toasts. A saved stage of 120 sets
		// open30 so that only OpenStage100 runs, while 45 runs OpenStage30.
		if (_mapIdx == 2) {
			AdsCheck ();
			TXT_Time.fontSize = 35;
			_BTN_Ads.SetActive (true);
			TXT_Price.text = 100.ToString ();
			CS_DragPick._needGold = 100;
			_stage =  ObscuredPrefs.GetInt ("Stage", 0);
			MN_Data.Instance.SetRpgModeData ();

			PN_Hp.SetActive (false);
			PN_BtnGroup.localPosition = new Vector2 (PN_BtnGroup.localPosition.x, 50f);

			AutoCreateMana ();
			StageUpdate ();

			if (_stage >= 100) {
				open30 = true;
				OpenStage100 (false);
			} else if (_stage >= 30 && _stage < 100) {
				OpenStage30 (false);
			}
		} else {			
			_PN_Ads.SetActive (true);
			TXT_Time.fontSize = 55;
			_BTN_Ads.SetActive (false);
			PN_Hp.SetActive (true);
			PN_BtnGroup.localPosition = new Vector2 (PN_BtnGroup.localPosition.x, 0f);

			TXT_Time.gameObject.SetActive (true);
			TXT_Price.text = 100.ToString ();
			CS_DragPick._needGold = 100;
		}
	}

	public void ResetStage()
	{
		CS_DragPick.OffBatchTiles ();
			
		MissionCheck.SetActive (false);
		// Stopping by name matches the string-based StartCoroutine in OnClickEnemyCreate; a
		// coroutine started by name can only be stopped by name.
		StopCoroutine ("UpdateTime");
		open30 = false;
		open100 = false;
		_end = false;
		_stage = 0;
		_bossNo = 0;
		time = 0;
		TXT_Time.text = Util.GetReplaceSecondsToTime (0, eTimeRegular.CLONE_HMS);
		MN_Data.Instance.ResetData ();
		_textStage.text = 0.ToString ();
		PN_Result.SetActive (false);
		SelectArrow.gameObject.SetActive (false);
	}

	IEnumerator UpdateTime()
	{
		while (true) {
			time++;
			TXT_Time.text = Util.GetReplaceSecondsToTime (time, eTimeRegular.CLONE_HMS);
			// WaitForSeconds uses scaled time, so at this HUD's time scales of 1.5 or 2 the count
			// runs faster than real seconds.
			yield return new WaitForSeconds (1f);
		} 
	}

	/// <summary>
	/// At stage 100, removes every dragon below 4 stars and sets the picker's shown and required
	/// price to 2700.
	/// </summary>
	public void OpenStage100(bool toast = true)
	{
		if (open100 == true)
			return;
		
		open100 = true;

		if (toast) {
			MN_Layer.Instance.ShowToast (MN_Data.Instance.GetLangText ("sell_level4"));
		}
		TXT_Price.text = 2700.ToString ();
		CS_DragPick._needGold = 2700;

		// Matches are copied out first because removing from _myDragonList while indexing it would
		// skip entries.
		List<Dragon> dragons = new List<Dragon> ();

		for (int i = 0; i < MN_Data.Instance._myDragonList.Count; i++) {
			Dragon dragon = MN_Data.Instance._myDragonList [i];
			if (dragon._star < 4) {
				dragons.Add (dragon);
			}
		}

		for (int i = 0; i < dragons.Count; i++) {
			Dragon dragon = dragons [i];
			// The star is read before OnDragonDestroy. A 2-star dragon refunds 300 and a 3-star
			// refunds 900; lower stars refund nothing.
			int star = dragon._star;
			if (dragon.DragonGround != null)
				dragon.DragonGround.OffMixUi ();
			MN_Data.Instance._myDragonList.Remove (dragon);
			dragon.OnDragonDestroy ();

			if (star == 2)
				MN_Data.Instance.SetGold (300);
			else if (star == 3)
				MN_Data.Instance.SetGold (900);
		}
	}

	/// <summary>
	/// Works like OpenStage100 but at stage 30: each 1-star dragon is removed for a 100 gold
	/// refund, and the price becomes 300.
	/// </summary>
	public void OpenStage30(bool toast = true)
    {
		if (open30 == true)
            return;

		open30 = true;

		if (toast) {			
			MN_Layer.Instance.ShowToast (MN_Data.Instance.GetLangText ("sell_level1"));
		}

		TXT_Price.text = 300.ToString();
		CS_DragPick._needGold = 300;

		List<Dragon> dragons = new List<Dragon> ();

		for (int i = 0; i < MN_Data.Instance._myDragonList.Count; i++) {
			Dragon dragon = MN_Data.Instance._myDragonList [i];
			if (dragon._star == 1) {
				dragons.Add (dragon);
			}
		}

		for (int i = 0; i < dragons.Count; i++) {
			Dragon dragon = dragons [i];
			if (dragon.DragonGround != null)
				dragon.DragonGround.OffMixUi ();
			MN_Data.Instance._myDragonList.Remove (dragon);
			dragon.OnDragonDestroy ();
			MN_Data.Instance.SetGold (100);
		}
    }

	public void OnValueChangeToggle(bool autoStage)
	{
		MN_Data.Instance.AutoStage = autoStage;
	}

	/// <summary>
	/// Holds the totem waiting to be placed, or -1 when none is pending; UpdateBottom consumes it
	/// on the next tap in batch-tile mode.
	/// </summary>
	int totemBatch = -1;

	public void OnTotemTest()
	{
		PN_Mission.SetActive (false);
		// Queues totem 1 without checking its mission count.
		totemBatch = 1;
		MN_Touch.Instance.OnBatchTiles ();

		CanvasGroup cg = GO_TotemDesc.GetComponent<CanvasGroup> ();
		cg.alpha = 0;
		DOTween.To (() => cg.alpha, x => cg.alpha = x, 1f, 0.5f);
		GO_TotemDesc.SetActive(true);
		}

	public void OnClickTotem(int totemNo)
	{
		// A count of exactly 5 means the totem is earned. UpdateBottom raises it to 6 on
		// placement, so a count above 5 means already placed. Below 5 nothing happens.
		if (MN_Data.Instance._missionCountList[totemNo]==5) {
			PN_Mission.SetActive (false);
			totemBatch = totemNo;
			MN_Touch.Instance.OnBatchTiles ();
			CanvasGroup cg = GO_TotemDesc.GetComponent<CanvasGroup> ();
			cg.alpha = 0;
			DOTween.To (() => cg.alpha, x => cg.alpha = x, 1f, 0.5f);
			GO_TotemDesc.SetActive(true);
		} else if(MN_Data.Instance._missionCountList[totemNo] > 5) {
			MN_Layer.Instance.ShowToast (MN_Data.Instance.GetLangText("already"));
		}
	}

    public void OnClickCameraEffect(bool active)
    {
        BloomEffect.enabled = active;
    }

	public void OnClickOption(bool active)
	{
		GO_Option.SetActive (active);
	}

	public void ResetEnemy()
	{
		// KillAll(true) completes and removes every tween first. Regular enemies go back to the
		// pool, while bosses, which OnClickEnemyCreate creates with Instantiate, are destroyed.
		DOTween.KillAll (true);
		for (int i = 0; i < MN_Data.Instance._enemyList.Count; i++) {
			if (MN_Data.Instance._enemyList [i].GetComponent<Enemy> ().isBoss == false) {
				Singleton<MN_ObjectPool>.Instance.PushToPool ("Enemy", MN_Data.Instance._enemyList [i]);
			} else {
				Destroy (MN_Data.Instance._enemyList [i].gameObject);
			}
		}
		MN_Data.Instance._enemyList.Clear ();
		MN_Layer.Instance.CVS_BackGround.ActClouds ();
	}

	public void OnClickGoMain()
	{
		// Disabling this canvas below runs OnDisable, which unsubscribes the back handler.
		_mapIdx = -1;
		ResetEnemy();
		ResetStage();
		OnClickOption(false);
		MN_Layer.Instance.CVS_UI.gameObject.SetActive(false);
		MN_Layer.Instance.CVS_MapSelect.gameObject.SetActive(true);
		MN_Layer.Instance.CVS_MapSelect.Init();
	}

	/// <summary>
	/// Wave data for maps other than 2, indexed by _stage; its count is the number of waves.
	/// </summary>
	public List<EnemyInfo> enemyInfoList = new List<EnemyInfo> ();

	/// <summary>
	/// Returns true only on a finite map once every wave has been launched, no enemy is alive and
	/// no EnemyCreate sequence is still spawning.
	/// </summary>
	public bool EndCheck()
	{
		if (_mapIdx == 2)
			return false;

		if (MN_Data.Instance._enemyList.Count > 0)
			return false;
		
		if (_stage < enemyInfoList.Count) {			
			return false;	
		} else {			
			if (DG.Tweening.DOTween.IsTweening ("EnemyCreate", false) || MN_Data.Instance._enemyList.Count > 0) {				
				return false;
			} else {
				return true;
			}
		}		
	}

	public bool CreateCheck()
	{
		if(gameObject.activeSelf == false)
			return false;
		
		if(MN_Data.Instance._userHp <=0)
			return false;

		// A wave still spawning or alive blocks a new one; the toast is skipped in auto-stage
		// mode.
		if (DG.Tweening.DOTween.IsTweening ("EnemyCreate", false) || MN_Data.Instance._enemyList.Count > 0) {
			if (MN_Data.Instance.AutoStage == false) {				
				MN_Layer.Instance.ShowToast (MN_Data.Instance.GetLangText ("enemy_clear_desc"));
			}

			return false;
		}

		if (_mapIdx != 2 && EndCheck ()) {
			PN_Result.SetActive (true);
			return false;
		}

		return true;
	}

	public void OnClickEnemyCreate()
	{
		if (CreateCheck () == false) {
			return;
		}


		if (_mapIdx != 2) {
			if (_stage == 0) {
				// The timer starts with the first wave of a finite map.
				StartCoroutine ("UpdateTime");
			}
		}

		// Also catches the stage reaching 30 during play, this time with a toast.
		if (open30 == false) {
			if (_stage >= 30)
				OpenStage30 (true);
		}

		if (_mapIdx == 2) {
			AdsCheck ();
			// In map 2 a wave that cost HP sends the player back: stage 1 becomes 0 and other
			// stages drop by 2, e.g. 15 to 13. HP is then refilled.
			if (MN_Data.Instance._userHp != MN_Data.MAX_HP) {
				if (_stage == 1) {
					_stage--;
				}else {
					_stage -= 2;
				}
			}
			if ((_stage + 1) % 10 == 0) {
				_bossNo--;
			}
			MN_Data.Instance._userHp = MN_Data.MAX_HP;
		}

		if (_mapIdx != 2) {			
			// Finite maps get one mana drop per wave, after a random 3 to 10 s.
			DG.Tweening.Sequence createManaSeq = DOTween.Sequence();
			createManaSeq.InsertCallback (Random.Range(3f,10f), delegate {
				GameObject manaObj= Singleton<MN_ObjectPool>.Instance.PopFromPool("Mana");
				manaObj.GetComponent<Mana>().Init();
			});
		}

		int i = _stage;
		// Enemy scale grows by 0.1 per 10 stages, e.g. stage 20 gives 1.2, and is capped at 1.5
		// from stage 50.
		float scale = 1 + ((i / 10f) * 0.1f);
		if (scale > 1.5f) {
			scale = 1.5f;
		}

		bool boss = false;
		long hp = 0;
		int gold = 0;

		if (_mapIdx == 2) {
			int hpMultiple = ((i / 10) * 3);
			int hpMultiple2 = (i / 50);
			int hpMultiple3 = (i / 100) * 2;

			// Example: stage 9 gives 150*10*2 = 3000 HP, times 10 for the boss, which is 30000.
			// From 39 on it is multiplied by (i/10)*3, and from 100 by (i/50)*((i/100)*2). It is
			// capped at int.MaxValue, which the boss of stage 169 passes.
			hp = 150 * (i + 1) * ((i/5) + 1);
			if (i >= 39) {
				hp *= hpMultiple;
			}
			if (i >= 100) {
				hp *= hpMultiple2;
				hp *= hpMultiple3;
			}

			// Gold is 10 for stages 0 to 19, 20 for stages 20 to 39, and so on. A boss multiplies
			// it by 10 and the ad bonus by 2, so stage 9 with the bonus gives 200.
			gold = ((i / 20) + 1) * 10;

			// Recomputed for each map 2 wave and then incremented below, so stage 9 uses boss
			// object 1 and stage 19 uses boss object 2.
			_bossNo = ((i + 1) / 10) - 1;


			// Every tenth wave (i = 9, 19, ...) is a single boss.
			if ((i + 1) % 10 == 0) {
				boss = true;
				hp *= 10;
				gold *= 10;
			}
			if (_autoMana) {
				gold *= 2;
			}
			// This keeps the (int) casts below lossless for map 2.
			hp = System.Math.Min (hp, int.MaxValue);
		} else {			
			boss = enemyInfoList [i]._isBoss;
			hp = enemyInfoList [i]._hp;
			gold = enemyInfoList [i]._gold;
		}

		if (boss == true) {
			_bossNo++;
			GameObject enemyObj = MN_Res.Instance.GetEnemyObject (_bossNo);
			// On maps 0 and 1 the seventh boss is replaced by enemy object 99 with base scale 1,
			// which ends at 1.5.
			if (_bossNo == 7 && (_mapIdx == 0 || _mapIdx == 1)) {
				enemyObj =  MN_Res.Instance.GetEnemyObject (99);
				MN_Layer.Instance.ShowToast (MN_Data.Instance.GetLangText ("boss_desc_2"));
				scale = 1f;
			} else {
				MN_Layer.Instance.ShowToast (MN_Data.Instance.GetLangText ("boss_desc"));
			}

			GameObject enemy = Instantiate (enemyObj);
			// Bosses are 0.5 larger than the regular enemies of the same stage.
			enemy.transform.localScale = new Vector3 (scale + 0.5f, scale + 0.5f, scale + 0.5f);
			Enemy cs_enemy = enemy.GetComponent<Enemy> ();		
			cs_enemy._gold = gold;
			cs_enemy._hp = (int)hp;
			cs_enemy._hp_ = (int)hp;
			cs_enemy.isBoss = boss;
			cs_enemy.Init ();
					
			MN_Data.Instance._enemyList.Add (enemy);
		} else {			
			// Ten sequences tagged EnemyCreate fire at 0 to 9 s, one enemy per second; the tag
			// lets CreateCheck and EndCheck see that a wave is still spawning.
			for (int j = 0; j < 10; j++) {
				DG.Tweening.Sequence createMonsterSeq = DOTween.Sequence();
				createMonsterSeq.SetId ("EnemyCreate");
				createMonsterSeq.InsertCallback (j, delegate {
					// If the player leaves the HUD before a callback fires, that enemy is not
					// spawned.
					if (MN_Layer.Instance.CVS_UI.gameObject.activeSelf == false)
						return;

					GameObject enemy= Singleton<MN_ObjectPool>.Instance.PopFromPool("Enemy");
					enemy.transform.localScale = new Vector3 (scale, scale, scale);
					Enemy cs_enemy = enemy.GetComponent<Enemy>();
					cs_enemy._gold = gold;
					cs_enemy._hp = (int)hp;
					cs_enemy._hp_ = (int)hp;
					cs_enemy.Init();
					MN_Data.Instance._enemyList.Add(enemy);				
				});
			}
		}

		// Incremented after the wave is set up, so i above was this wave's index.
		_stage++;

		StageUpdate ();
	}

	public void StageUpdate()
	{
		_textStage.text = _stage.ToString ();
		// Pops the stage label to 1.5 over 0.25 s and back over 0.15 s.
		DG.Tweening.Sequence seq = DOTween.Sequence ();
		seq.Append (_textStage.transform.DOScale (new Vector3 (1.5f, 1.5f, 1.5f), 0.25f));
		seq.Append (_textStage.transform.DOScale (new Vector3 (1f, 1f, 1f), 0.15f));
	}

	public void OnClickUpgrade()
	{
		// The cost is 25 plus 3 per upgrade level of the dragon type, e.g. level 4 costs 37.
		int gold = 25 + (MN_Data.Instance.DragonUpgradeData [(int)_ground._targetDragon._type] * 3);
		if (MN_Data.Instance._userGold >= gold) {
			if (_ground != null) {
				MN_Data.Instance.DragonUpgrade (_ground._targetDragon._type);
				PN_Stats.SetInfo (_ground._targetDragon);
			} else {
				
			}
		} else {
			MN_Layer.Instance.ShowToast (MN_Data.Instance.GetLangText ("upgrade_need_star"));
		}
	}

	/// <summary>
	/// Merges the selected dragon with two others of the same _no into a random dragon one star
	/// higher on the same ground; 4-star dragons cannot merge.
	/// </summary>
	public void OnClickMix()
	{
		if (_ground == null || _ground._targetDragon._star >= 4)
			return;

		int no = _ground._targetDragon._no;
		int star = _ground._targetDragon._star;

		int count = 1;
		List<GameObject> mixList = new List<GameObject> ();

		mixList.Add (_ground._targetDragon.gameObject);

		// Scans in list order and uses the first two matches other than the target.
		foreach (Dragon dragon in MN_Data.Instance._myDragonList) {
			if (dragon._no == no && (_ground._targetDragon).Equals (dragon) == false) {
				mixList.Add (dragon.gameObject);
				count++;
			}
			if (count >= 3) {				
				foreach (GameObject obj in mixList) {
					Dragon dragon2 = obj.GetComponent<Dragon> ();
					MN_Data.Instance._myDragonList.Remove (dragon2);
					dragon2.GroundCheck ();
					dragon2.OnDragonDestroy();
				}

				GameObject dragonObj = null;
				// star is 1 to 3 here, so one of the three lists is chosen, and each pick draws
				// from entries 0 to 4.
				switch (star) {
				case 1:
					{
						dragonObj = MN_Data.Instance._dragon2List [Random.Range (0, 5)];		
						break;
					}
				case 2:
					{
						dragonObj = MN_Data.Instance._dragon3List [Random.Range (0, 5)];		
						break;
					}
				case 3:
					{
						dragonObj = MN_Data.Instance._dragon4List [Random.Range (0, 5)];		
						break;
					}
				}
				GameObject newObj = Instantiate (dragonObj);
				newObj.transform.SetParent (MN_Layer.Instance._dragons);
				FieldController fc = _ground.GetComponent<FieldController> ();
				// The height comes from the field's PosYNo in steps of 0.2.
				newObj.transform.position = new Vector3 (_ground.transform.position.x, fc.Field.PosYNo * 0.2f, _ground.transform.position.z);
				Dragon dragon3 = newObj.GetComponent<Dragon> ();
				dragon3.DragonGround = _ground;
				_ground._targetDragon = dragon3;
				MN_Data.Instance._myDragonList.Add (newObj.GetComponent<Dragon> ());	
				MN_Data.Instance.MissionDragonAdd (dragon3._no);
				MN_Data.Instance.DragonMixCheck (dragon3._no);

				// Both the new number and the consumed number are rechecked for mixing.
				MN_Data.Instance.DragonMixCheck (no);

				UpdateBottom ();
				// The break is required: _myDragonList was modified inside the foreach, and
				// advancing its enumerator would throw.
				break;
			}
		}

		if (count < 3) {
			MN_Layer.Instance.ShowToast (MN_Data.Instance.GetLangText ("mix_desc"));
		} else {

		}
	}

	void OnDisable ()
	{
		// Returns auto-stage, speed and the ad bonus to their defaults; 1.5 is the normal speed,
		// labelled x1.
		MN_Layer.Instance.OnClickBack -= OnBackBtn;
		Toggle_Auto.isOn = false;
		MN_Data.Instance.AutoStage = false;
		Time.timeScale = 1.5f;
		_txtSpeed.text = "x1";
		_autoMana = false;
	}

	public void OnClickSpeed()
	{
		// Toggles between 1.5 (x1) and 2 (x2); any other scale falls back to 1.5.
		if (Time.timeScale == 1.5f) {
			Time.timeScale = 2f;
			_txtSpeed.text = "x2";
		} else {
			Time.timeScale = 1.5f;
			_txtSpeed.text = "x1";
		}
	}

	public void ManaUpdate()
	{
		float value = MN_Data.Instance._userMana / (float)MN_Data.MAX_MANA;
		// The mana bar eases to its new fill over 0.5 s, while HpUpdate sets the HP bar at once.
		DOTween.To (() => _imgManaBar.fillAmount, value2 => _imgManaBar.fillAmount = value2, value, 0.5f);
		_txtMana.text = MN_Data.Instance._userMana.ToString()+"/"+MN_Data.MAX_MANA;
	}

	public void HpUpdate()
	{
		float value = MN_Data.Instance._userHp / (float)MN_Data.MAX_HP;
		_imgHpBar.fillAmount = value;
		_txtHp.text = MN_Data.Instance._userHp.ToString()+"/"+MN_Data.MAX_HP;
	}

	/// <summary>
	/// Handles a ground tap. In batch-tile mode it places an egg or the pending totem on an empty,
	/// batchable ground; otherwise it selects the ground and slides in either the stats panel or
	/// the skill panel.
	/// </summary>
	public void UpdateBottom(DragonGround ground = null)
	{
		if (MN_Touch.Instance.isBatchTile) {
			// The pending totem is taken and cleared up front, so a failed placement also drops
			// it.
			int _totemBatch = totemBatch;
			totemBatch = -1;
			GO_TotemDesc.SetActive(false);
			if (ground == null) {				
				CS_DragPick.OffBatchTiles ();
				return;
			}

			if (ground._targetDragon != null) {
				MN_Layer.Instance.ShowToast (MN_Data.Instance.GetLangText ("already"));				
				CS_DragPick.OffBatchTiles ();
				UpdateBottom (ground);
				return;
			}

			Field field = ground.GetComponent<FieldController> ().Field;
			if (Util.IsBatchTile (field.TileNo) == false) {				
				CS_DragPick.OffBatchTiles ();
				return;
			}

			CS_DragPick._selectGround = ground.transform;
			if (_totemBatch != -1) {
				CS_DragPick.OnTotem (field, _totemBatch);
				MN_Touch.Instance.OffBatchTiles ();
				// The count goes from 5 to 6, which OnClickTotem reads as already placed; map 2
				// also saves it.
				MN_Data.Instance._missionCountList[_totemBatch] += 1;
				if (_mapIdx == 2) {
					ObscuredPrefs.SetInt (string.Format("Mission_{0}",_totemBatch), 6);
				}
				MN_Data.Instance.MissionDragonAdd (-1);
			} else {				
				CS_DragPick.OnEgg (field);
				CS_DragPick.DragEndDragon ();
				MN_Touch.Instance.OffBatchTiles ();
				MN_Touch.Instance.OnBatchTiles ();
			}
			return;
		}

		_ground = ground;

		// With no ground or no dragon, the skill panel slides to y -15 and the stats panel to
		// -312, and the skill panel is drawn on top.
		if (ground == null || _ground._targetDragon == null) {			
			_skill.SetAsLastSibling ();
			// Completing the previous "seq" first keeps two slides from fighting over the same
			// panels.
			DG.Tweening.DOTween.Kill ("seq", true);
			DG.Tweening.Sequence seq1 = DOTween.Sequence ();
			seq1.SetId ("seq");
			seq1.Append (
				_stats.DOLocalMoveY (-312f, 0.5f)
			);
			seq1.Join (
				_skill.DOLocalMoveY (-15f, 0.5f)
			);
			_bottomState = 1;

			SelectArrow.gameObject.SetActive (false);
		} else {			
			// Dragons numbered above 50 get no stats panel; _ground is already assigned before
			// this return.
			if (_ground._targetDragon._no > 50) {
				return;
			}
			_stats.SetAsLastSibling ();
			DG.Tweening.DOTween.Kill ("seq", true);
			DG.Tweening.Sequence seq1 = DOTween.Sequence ();
			seq1.SetId ("seq");
			seq1.Append (
				_skill.DOLocalMoveY (-312f, 0.5f)
			);
			seq1.Join (
				_stats.DOLocalMoveY (-15f, 0.5f)
			);
			_bottomState = 0;
			SelectArrow.gameObject.SetActive (true);
			SelectArrow.position = _ground._targetDragon.transform.position;
			// The arrow sits over the dragon at y 1.6, inside the 1.4 to 1.7 range of its looping
			// tween.
			SelectArrow.position = new Vector3 (SelectArrow.position.x, 1.6f, SelectArrow.position.z);
			PN_Stats.SetInfo (_ground._targetDragon);
		}	
	}
}
