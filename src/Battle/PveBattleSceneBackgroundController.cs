using UnityEngine;

/// <summary>
/// The field's background picture, drawn with the battle's atlas material.
/// </summary>
public class PveBattleSceneBackgroundController : MonoBehaviour
{
    public MeshRenderer Background;

    public void SetBackgroundMaterial(Material material)
    {
        Background.material = material;
    }
}
