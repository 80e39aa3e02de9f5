/*
 * Runs a three-step map editor: pick tiles, lay a road path, then set up enemy waves. _step holds
 * the current step. NextStep and PrevStep change it and call UpdateStep, which swaps labels and
 * buttons and rebuilds the scroll list with a cell count for that step. OnMakeCell and OnClickCell
 * branch on the same _step. Road tiles go into RoadList in click order, and each gets a numbered
 * marker parented to its tile. At least two road tiles are needed to test an enemy or to move past
 * step 2.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

public class P_MapEditor : MonoBehaviour {
	public V_MapEditor 				View;
	public M_MapEditor 				Model;

	public Cell_Tile 				RoadCell;
	public List<CVS_RoadNumber>		RoadList = new List<CVS_RoadNumber>();

	public GameObject 				GO_Height;
	public int 						selectIdx;

	public GameObject 				GO_BtnEnemyTest;
	public GameObject 				GO_BtnPrev;
	public GameObject 				GO_InputStage;
	public GameObject 				GO_PnName;
	public GameObject 				GO_PnDesc;

	public Cell_Tile 				BeforCell;

	public List<EnemyInfo> 			enemyInfoList 	= new List<EnemyInfo>();

	public InputField 				_inputDesc 		= null;

	public int 						_step 			= 0;
	public Text 					TXT_Step 		= null;
	public Text 					TXT_Desc 		= null;
	public Text 					TXT_Next 		= null;
	public int 						_stageCnt 		= 0;

	public string 					_mapName	 	= "";
	public int 						_posY 			= 0;
	public int 						_mapId			= 0;

	public InputField 				_IF_Name 		= null;

	public Button					BTN_Close 		= null;

	/// <summary>
	/// Unhooks the back handler that OnEnable added, so a disabled editor ignores back presses.
	/// </summary>
	private void OnDisable() {
		MN_Layer.Instance.OnClickBack -= OnBackBtn;
	}

	/// <summary>
	/// On step 0, back closes the editor. Otherwise it first closes an open description panel, then
	/// an open name panel, and only then steps back.
	/// </summary>
	private void OnBackBtn() {
		if( _step == 0 ) {
			BTN_Close.onClick.Invoke();
		} else if( GO_PnDesc.activeSelf == true ) {
			GO_PnDesc.SetActive( false );
		} else if( GO_PnName.activeSelf == true ) {
			GO_PnName.SetActive( false );
		} else {
			PrevStep();
		}
	}

	public void Init() {
		// Uses the number of existing enemy entries as the stage count, which step 2 uses as its
		// cell count.
		GO_InputStage.GetComponent<InputField>().text = enemyInfoList.Count.ToString();
		_stageCnt = enemyInfoList.Count;
	}

	private void OnEnable() {
		MN_Layer.Instance.OnClickBack += OnBackBtn;

		// Resets to step 0 with both panels hidden, but RoadList and enemyInfoList keep their
		// contents.
		_IF_Name.text = string.Empty;

		GO_PnName.SetActive( false );
		GO_PnDesc.SetActive( false );

		selectIdx 			= 0;
		_step 				= 0;
		TXT_Step.text = string.Format( "{0}/3", _step + 1 );
		UpdateStep( 0 );
	}

	//cell넣을때
	public void StageCnt( string stage ) {
		// Empty input is ignored, and int.Parse throws on text that is not numeric.
		if( stage.Length == 0 ) {
			return;
		}

		int input = int.Parse( stage );
		_stageCnt = input;

		// Lowering the count rebuilds fewer cells but leaves extra entries in enemyInfoList.
		View.ScrollOpti.MakeCell( input );
	}

	public void EnemyTest() {
		// Builds the wave points from RoadList in its numbered order, reading each position from
		// the field config.
		if( RoadList.Count >= 2 ) {
			List<Road> allRoad = new List<Road>();
			for( int i = 0; i < RoadList.Count; ++i ) {
				int fieldNo 	= RoadList[i].CfgFieldNo;
				Road road 		= new Road();
				road.CfgFieldNo = fieldNo;
				road.Pos 		= MN_Cfg.Instance.GetCfgField( fieldNo ).Pos;
				// Every wave point gets the same fixed height, whatever the field's own y is.
				road.Pos.y		= 1.26f;
				allRoad.Add( road );
			}
			// The wave points are assigned before the test enemy is popped and initialised.
			MN_Data.Instance._wavePoints = allRoad;

			GameObject goEnemy = MN_ObjectPool.Instance.PopFromPool( "Enemy", null );
			goEnemy.transform.localScale = new Vector3( 1f, 1f, 1f );
			Enemy enemy = goEnemy.GetComponent<Enemy>();
			enemy.Init();
		} else {
			MN_Layer.Instance.ShowToast( MN_Data.Instance.GetLangText( "map_create_5" ) );
		}
	}

	public void PrevStep() {
		// There is no lower bound here, because on step 0 the Prev button is hidden and back
		// closes the editor instead.
		_step--;
		TXT_Step.text = string.Format( "{0}/3", _step + 1 );

		if( _step == 0 ) { //블럭 선택
			UpdateStep( _step );
		} else if( _step == 1 ) { //길 만들기
			UpdateStep( _step );
		}
	}

	public void NextStep() {
		_step++;
		if( _step == 1 ) { //길 만들기 blockCreat
			UpdateStep( _step );
		} else if( _step == 2 ) { //enemyAppear
			//길이 2보다 작으면 리턴
			if( RoadList.Count < 2 ) {
				_step--;
				MN_Layer.Instance.ShowToast( MN_Data.Instance.GetLangText( "map_create_5" ) );
				return;
			}
			UpdateStep( _step );
		} else if( _step == 3 ) { //streamSetting ssave
			// Step 3 is never kept. A first press opens the description panel, and a second press
			// swaps it for the name panel. After either press, _step drops back to 2.
			if( enemyInfoList.Count == 0 ) {
				MN_Layer.Instance.ShowToast( MN_Data.Instance.GetLangText( "map_create_6" ) );
			} else {
				if( GO_PnDesc.activeSelf == true ) {
					GO_PnName.SetActive( true );
					GO_PnDesc.SetActive( false );
				} else {
					GO_PnDesc.SetActive( true );
				}
			}
			_step--;
		}

		// The label reads "1/3" to "3/3" for steps 0 to 2.
		TXT_Step.text = string.Format( "{0}/3", _step + 1 );
	}

	public void SetName( string name ) {
		_mapName = name;
	}

	public void SaveMap() {
		MN_Xml.Instance.SaveCustomField();
		GO_PnName.SetActive( false );
		GO_PnDesc.SetActive( false );
	}

	private void UpdateStep(int i) {
		if( i == 0 ) { //블럭 선택
			TXT_Desc.text = MN_Data.Instance.GetLangText( "map_create_1" );
			GO_BtnEnemyTest.SetActive( false );
			GO_BtnPrev.SetActive( false );

			// Step 0 gets one cell per tile material, and clicking a cell puts that tile's index
			// in MN_Touch.editIdx.
			View.ScrollOpti.MakeCell( Model.TileMaterialList.Count );
			GO_Height.SetActive( true );
			GO_InputStage.SetActive( false );
			TXT_Next.text = MN_Data.Instance.GetLangText( "next" );

		} else if( i == 1 ) { //길 만들기 blockCreat
			GO_BtnPrev.SetActive( true );
			GO_BtnEnemyTest.SetActive( true );
			MN_Touch.Instance.editIdx = -1;

			TXT_Desc.text = MN_Data.Instance.GetLangText( "map_create_2" );
			// Step 1 gets a single cell, which OnMakeCell stores as RoadCell.
			View.ScrollOpti.MakeCell( 1 );
			GO_Height.SetActive( false );

			TXT_Next.text = MN_Data.Instance.GetLangText( "next" );
			GO_InputStage.SetActive( false );
		} else if( i == 2 ) { //몬스터 설정
			MN_Touch.Instance.editIdx = -2;
			TXT_Next.text = MN_Data.Instance.GetLangText( "save" );
			GO_BtnEnemyTest.SetActive( false );

			TXT_Desc.text = MN_Data.Instance.GetLangText( "map_create_3" );
			View.ScrollOpti.MakeCell( _stageCnt );
			GO_InputStage.SetActive( true );
			MN_Touch.Instance.OffOutLine();
		}
	}

	/// <summary>
	/// 선택된 타일에 숫자 없에준다.
	/// </summary>
	public bool RemoveRoadNumber( Transform selectTile ) {
		// Returns false after removing an existing marker, or true when the tile has none. After a
		// removal the rest are renumbered: markers 1, 2, 3 with 2 removed become 1, 2.
		if( selectTile.childCount > 0 ) {
			RoadList.Remove( selectTile.GetChild( 0 ).GetComponent<CVS_RoadNumber>() );
			MN_ObjectPool.Instance.PushToPool( "CVS_RoadNumber", selectTile.GetChild( 0 ).gameObject, null );
			for( int i = 0; i < RoadList.Count; ++i ) {
				RoadList[i].TXT_Number.text = (i + 1).ToString();
			}

		    // Shows the number the next added tile will get. In that example it is 3.
		    RoadCell.TXT_RoadCnt.text = ( RoadList.Count + 1 ).ToString();
			return false;
		}
		return true;
	}

	public void MakeTileList() {
		View.ScrollOpti.MakeCell( Model.TileMaterialList.Count );
	}

	public void OnMakeCell( GameObject cell, int idx ) {
		Cell_Tile _cell = cell.GetComponent<Cell_Tile>();
		if( _step == 0 ) {
				// Tiles that are not batch tiles get a small notice label.
				if( Util.IsBatchTile( idx ) == false ) {
					_cell.TXT_Desc.fontSize = 14;
					_cell.TXT_Desc.gameObject.SetActive( true );
					_cell.TXT_Desc.text = MN_Data.Instance.GetLangText( "dragon_tile_0" );
				}

			_cell.IMG_ThumTile.sprite = MN_Res.Instance.GetTileThumSprite( idx );

			if( idx == 0 ) {
				// The thumbnail for tile index 0 is drawn at 20% opacity.
				_cell.IMG_ThumTile.color = new Color( 1, 1, 1, 0.2f );
			}

		} else if( _step == 1 ) {
			RoadCell = _cell;
			_cell.IMG_ThumTile.gameObject.SetActive( false );
			_cell.TXT_Desc.gameObject.SetActive( true );
			_cell.TXT_RoadCnt.gameObject.SetActive( true );
			_cell.TXT_RoadCnt.text = (RoadList.Count + 1).ToString();

		} else if( _step == 2 ) {
			// Adds a zeroed entry when the list is too short for idx. For example, with 3 entries,
			// idx 3 adds a fourth.
			if( enemyInfoList.Count < idx + 1 ) {
				EnemyInfo enemyInfo = new EnemyInfo();
				enemyInfo._no 			= idx;
				enemyInfo._hp 			= 0;
				enemyInfo._gold 		= 0;
				enemyInfo._isBoss 		= false;
				enemyInfoList.Add( enemyInfo );
			}
			_cell.SetCell( idx, enemyInfoList[idx] );
		}
	}

	public void OnClickCell( GameObject cell, int idx ) {
		MN_Sound.Instance.PlayEffect( "DM-CGS-21" );
		if( _step == 0 ) { //타일 블럭 idx
			// Keeps a single check mark by clearing the previously checked cell.
			if( BeforCell != null ) {
				BeforCell.GO_Check.SetActive( false );
			}
			Cell_Tile _cell = cell.GetComponent<Cell_Tile>();
			BeforCell 			= _cell;
			_cell.GO_Check.SetActive( true );

			MN_Touch.Instance.editIdx = idx;

		} else if( _step == 1 ) {
			if( MN_Touch.Instance.SelectTile != null ) {
				// A tap on a tile that already has a number removes it and stops there. A tap on a
				// tile without one appends it below.
				if( RemoveRoadNumber( MN_Touch.Instance.SelectTile ) == false ) {
					return;
				}

				FieldController 	fieldController = MN_Touch.Instance.SelectTile.GetComponent<FieldController>();
				GameObject 			go = MN_ObjectPool.Instance.PopFromPool( "CVS_RoadNumber", null );
				CVS_RoadNumber 		cus_roadNumber = go.GetComponent<CVS_RoadNumber>();

				cus_roadNumber.TXT_Number.text = ( RoadList.Count + 1 ).ToString();
				go.SetActive( true );
				go.transform.SetParent( MN_Touch.Instance.SelectTile );
				go.transform.localPosition = Vector3.zero;
				cus_roadNumber.CfgFieldNo 	= fieldController.Field.CfgFieldNo;
				RoadList.Add( cus_roadNumber );

				if( RoadCell != null ) {
					// After a tile is added, the road cell reads "Remove" until a removal restores
					// the next number.
					RoadCell.TXT_RoadCnt.text = "Remove";
				}
			}
		}
	}

	public void ChangeSliderGage( int posYNo ) {
		// Maps height levels 0 to 3 onto the slider range 0 to 1. Any other value leaves the
		// slider unchanged.
		switch( posYNo ) {
			case 0:
				View.SliderHeight.value = 0;
				break;
			case 1:
				View.SliderHeight.value = 0.3333f;
				break;
			case 2:
				View.SliderHeight.value = 0.6666f;
				break;
			case 3:
				View.SliderHeight.value = 1f;
				break;
		}
	}

	public void OnValueChange() {
		float v = View.SliderHeight.value;
		int o = 0;
		// Snaps the slider to the nearest level. For example, 0.6 falls in (0.5, 0.75], so it
		// becomes level 2 and the slider is set to 0.6666. A boundary value such as 0.25 goes to
		// the lower level.
		if (v <= 0.25f ) {
			o = 0;
		} if( v > 0.25f && v <= 0.5f ) {
			o = 1;
		} if( v > 0.5f && v <= 0.75f ) {
			o = 2;
		} if( v > 0.75f && v <= 1f ) {
			o = 3;
		}

		ChangeSliderGage( o );
		_posY = o;
	}
}
