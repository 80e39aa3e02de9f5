/*
 * Passes _gold to MN_Data.SetGold and shows it as "+N" above _dragonPos. It then runs a
 * three-second jump, shrink and fade before returning the object to the pool under "CVS_Gold".
 */
using System;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

public class CVS_Gold : MonoBehaviour
{
	public Transform _dragonPos;
	public Text _textGold;

    public int _gold;

	public CanvasGroup _group;

	public void MakeUI()
	{
		float delay = 3;

		GetComponent<Canvas>().worldCamera = MN_Layer.Instance.MainCamera;
		_textGold.transform.localScale = new Vector3(-0.002f, 0.002f, 0.02f);

		_group.alpha = 1.0f;

		MN_Data.Instance.SetGold (_gold);
        _textGold.text = "+" + _gold;
		_textGold.transform.localPosition = Vector3.zero;

		// _dragonPos must be set before MakeUI, because its position is read here without a check.
		transform.position = new Vector3 (_dragonPos.position.x, 0.8f, _dragonPos.position.z);

		Sequence seq = DOTween.Sequence();
		// The jump lands at a random local x between -1 and 1, so gains shown in a row spread
		// apart.
		seq.Append(_textGold.transform.DOLocalJump(new Vector3(UnityEngine.Random.Range(-1f, 1f), 0, 0), 1, 1, delay));
		seq.Join(_textGold.transform.DOScale(new Vector3(_textGold.transform.localScale.x * 0.5f, _textGold.transform.localScale.y * 0.5f, _textGold.transform.localScale.z * 0.5f), delay));
		DOTween.To(() => _group.alpha, alpha => _group.alpha = alpha, 0.0f, delay);

		Invoke ("DestroyObj", delay);
	}

	void DestroyObj()
	{
		MN_ObjectPool.Instance.PushToPool ("CVS_Gold", this.gameObject);
	}
}
