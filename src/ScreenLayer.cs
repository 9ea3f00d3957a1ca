using UnityEngine;


/// <summary>
/// Count sits last so it equals the number of real layers and can size arrays.
/// </summary>
public enum ScreenLayerType
{
    Scene,      //< 场景层
    UI,         //< UI 层
    Count,
}

/** \brief 场景层事件回调 */
public delegate void ScreenLayerDelegate(string layerName, string eventName, string param);
