using UnityEngine;

/// <summary>
/// 用于动画帧事件发送消息，以提供代码（特效）执行
/// </summary>
public class FrameEventManager : MonoBehaviour
{
    public void DashAttackStart()
    {
        // Sent on to the parent: sent to this object, it would come back here.
        transform.parent.SendMessage("DashAttackStart");
    }
}
