/*
 * Base for pooled objects with a limited lifetime. OnEnable stamps ActiveTime and, if the parent
 * also has this component, subscribes to the parent's DisableEvent. Unless Action is None, it also
 * starts Check, which after Life seconds recycles or deactivates the object. Both Recycle and the
 * Disable ending raise DisableEvent and clear its subscribers, so active children detach before
 * the parent goes. Recycle then passes the object to the sound, effect or collider manager chosen
 * by _Type.
 */
using System.Collections;
using UnityEngine;

public class RecyclableGameObject : MonoBehaviour
{
    // 实例化的预制体类型
    [System.Serializable]
    public enum Type
    {
        Sound,
        Effect,
        Collider,
    }

    // 生命结束所处理的行为
    [System.Serializable]
    public enum EndingAction
    {
        None,
        Recycle,    // 回收
        Disable,    // 禁用
    }

    [System.Serializable]
    public struct TransformData
    {
        public Vector3 Position;
        public Vector3 EulerAngel;
        public Vector3 Scale;
    }

    public Type _Type;

    public EndingAction Action = EndingAction.Recycle;

    public float Life = 1;

    public float ActiveTime { get; protected set; }

    public event Event.Void DisableEvent;

    private RecyclableGameObject ParentRG;

    protected virtual void OnEnable()
    {
        ActiveTime = Time.time;

        // Looked up on each activation because a pooled object may have a different parent on
        // every use.
        ParentRG = transform.parent == null ? null : transform.parent.GetComponent<RecyclableGameObject>();
        if (ParentRG != null)
            ParentRG.DisableEvent += OnParentDisable;

        if (Action != EndingAction.None)
            StartCoroutine(Check());
    }

    protected virtual void OnDisable()
    {
        if (ParentRG != null)
            ParentRG.DisableEvent -= OnParentDisable;
    }
    #region 父物体禁用之后的生命周期处理

    /// <summary>
    /// 处理父物体禁用事件, 当该对象激活状态时, 使其父物体脱离关系
    /// </summary>
    protected virtual void OnParentDisable()
    {
        // An active child is unparented so that it is not deactivated or recycled along with the
        // parent.
        if (gameObject.activeInHierarchy)
            transform.parent = null;
    }
    #endregion

    private IEnumerator Check()
    {
        // Life is read when the wait begins, so changing it later does not alter the running wait.
        yield return new WaitForSeconds(Life);

        if (Action == EndingAction.Recycle)
            Recycle();
        else if (Action == EndingAction.Disable)
        {
            DisableEvent?.Invoke();
            DisableEvent = null;

            gameObject.SetActive(false);
        }
    }

    public void Recycle()
    {
        DisableEvent?.Invoke();
        DisableEvent = null;

        switch (_Type)
        {
            case Type.Sound:
                SoundManager.Recycle(gameObject);
                break;
            case Type.Effect:
                EffectManager.Recycle(gameObject);
                break;
            case Type.Collider:
                ColliderManager.Recycle(gameObject);
                break;
        }
    }
}
