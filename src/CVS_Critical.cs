/*
 * Shows a number at a world position, coloured and sized by _adType, then jumps it sideways,
 * halves its scale and fades it out over three seconds before returning the object to the pool
 * under "CVS_Critical". The caller sets _dragonPos, _ad and _adType before calling MakeUI.
 */
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

public class CVS_Critical : MonoBehaviour
{
	public Transform _dragonPos;
	public Text _textGold;

    public int _ad;

	public CanvasGroup _group;

    public eParticle_Type _adType;

    public void MakeUI()
	{
		float delay = 3;

		GetComponent<Canvas>().worldCamera = MN_Layer.Instance.MainCamera;
		_textGold.transform.localScale = new Vector3(-0.002f, 0.002f, 0.02f);

        Color _color = new Color(1, 1, 1, 1);

        switch (_adType)
        {
            case eParticle_Type.Blue:
                // Channels are written on a 0–255 scale and divided by 255 to give Unity's 0–1
                // range; any type not listed stays opaque white.
                _color = new Color(28, 168, 255, 255) / 255;
                break;

            case eParticle_Type.White:
                _color = new Color(255, 255, 255, 255) / 255;
                break;

            case eParticle_Type.Red:
                _color = new Color(238, 86, 133, 255) / 255;
                break;

            case eParticle_Type.Yello:
                _color = new Color(244, 255, 28, 255) / 255;
                break;


            case eParticle_Type.Green:
                _color = new Color(63, 176, 109, 255) / 255;
                break;


            case eParticle_Type.Hidden:
                _color = new Color(240, 0, 164, 255) / 255;
                break;
        };

        // Yello and Hidden use 150, Red uses 200, and every other type uses 250.
        int fontSize = 250;
        if (_adType == eParticle_Type.Yello|| _adType == eParticle_Type.Hidden)
        {
            fontSize = 150;
        }
        else if (_adType == eParticle_Type.Red)
        {
            fontSize = 200;
        }

        _textGold.color = _color;
        _group.alpha = 1.0f;
        _textGold.fontSize = fontSize;
        _textGold.text = _ad + "";
		_textGold.transform.localPosition = Vector3.zero;

		// With no target, the object goes straight back to the pool and skips both the animation
		// and the delayed return.
		if (_dragonPos == null)
		{
			MN_ObjectPool.Instance.PushToPool ("CVS_Critical", this.gameObject);
			return;
		}

		transform.position = new Vector3 (_dragonPos.position.x, 0.8f, _dragonPos.position.z);

		Sequence seq = DOTween.Sequence();
		seq.Append(_textGold.transform.DOLocalJump(new Vector3(1.2f, 0, 0), 1, 1, delay));
		// The target scale is half of the scale set at the top of MakeUI, so x goes from -0.002 to
		// -0.001 over the three seconds.
		seq.Join(_textGold.transform.DOScale(new Vector3(_textGold.transform.localScale.x * 0.5f, _textGold.transform.localScale.y * 0.5f, _textGold.transform.localScale.z * 0.5f), delay));
		DOTween.To(() => _group.alpha, alpha => _group.alpha = alpha, 0.0f, delay);

		// The pool return is timed to the same delay as the tweens, so the number is fully faded
		// before it is reused.
		Invoke ("DestroyObj", delay);
	}

	void DestroyObj()
	{
		MN_ObjectPool.Instance.PushToPool ("CVS_Critical", this.gameObject);
	}
}
