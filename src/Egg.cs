using UnityEngine;

/// <summary>
/// Pooled egg object.
/// </summary>
public class Egg : MonoBehaviour
{
    // 애니메이션 끝에서 호출되는 알깨지는 이벤트
    public void HatchEnd()
    {
        // Deactivated before pooling so a reused egg starts hidden.
        this.gameObject.SetActive(false);
        Singleton<MN_ObjectPool>.Instance.PushToPool("Egg", this.gameObject);
    }
}
