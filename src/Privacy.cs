/*
 * Declares a sprite-list holder, a success/failure status enum and a one-argument event delegate.
 */
using System;

[Serializable]
public class player
{
    public System.Collections.Generic.List<UnityEngine.Sprite> s;
}

public enum CallBackStatus
{
    SUCCEED,
    FAILURE
}

//
// 摘要:
//     消息调度
//
// 参数:
//   param:
//     消息
public delegate void EventHandlerDelegate(object param);
