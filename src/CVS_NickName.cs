/*
 * Registers a typed nickname with the server and closes the panel once the server returns a user
 * number. Start runs InitializeGPGS and then LoginGPGS; OnClickConfirm checks the field and, when
 * MN_Net's _aya flag is set, posts the device id and name and starts the NickName coroutine, which
 * stores the returned number and the sent name in MN_Data.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using CodeStage.AntiCheat.ObscuredTypes;

public class CVS_NickName : MonoBehaviour 
{
    public InputField _inputField;
    public GameObject PN_Nick;

    void Start() 
    {
        MN_Google.Instance.InitializeGPGS();
        MN_Google.Instance.LoginGPGS();
    }

    /// <summary>
    /// 닉네임을 입력 받는다. 트래픽 절약차원에서 confim을 누루면 서버 통신으로 닉네임을 등록하며 uno를 리턴한다.
    /// </summary>
    public void OnClickConfirm() 
    {
        // An empty field only shows a toast; no request is sent and the panel stays open.
        if (_inputField.text.Length <= 0)
        {
            MN_Layer.Instance.ShowToast(MN_Data.Instance.GetLangText("input_nick"));
            return;
        }
        else
        {
            Dictionary<string, string> __postDic = new Dictionary<string, string>();
            __postDic.Add("did", SystemInfo.deviceUniqueIdentifier);
            __postDic.Add("nm", _inputField.text);

            if (MN_Net.Instance._aya) {
                StartCoroutine(NickName(MN_Net.Instance.POST("http://api.example/api/df/user/newname.php", __postDic), _inputField.text));
            }
            else {
                // With _aya off the panel closes without any registration, so _userNo and
                // _userNick keep their old values.
                gameObject.SetActive(false);
            }
            
        }
    }

    IEnumerator NickName(WWW www, string nick)
    {
        yield return www;

        // The response body must be a plain integer; a zero keeps the panel open for another try.
        int uno = int.Parse(www.text);

        // 이미 사용중인 닉네임이면, 돌아가라..
        if (uno == 0) {
            MN_Layer.Instance.ShowToast(MN_Data.Instance.GetLangText("input_nick2"));
        }
        else {
            MN_Data.Instance._userNo = uno;
            MN_Data.Instance._userNick = nick;
            gameObject.SetActive(false);

            // The name is the one that was sent, whatever the field holds now.
            if(MN_Net.Instance._aya) MN_Layer.Instance.ShowToast(string.Format(MN_Data.Instance.GetLangText("login_1"), nick));
        }
    }
}
