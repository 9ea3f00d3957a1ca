/*
 * Gathers the battle scene's fixed asset paths, child object names, tags, timings and offsets,
 * plus helpers that build prefab paths, a per-profession bit and preference key strings from their
 * inputs.
 */
using UnityEngine;
using Quaterex.ProjectM.Config;

/// <summary>
/// The client's fixed names, paths, offsets and preference keys of the battle scene.
/// </summary>
public static class ClientDefine
{
    public const string CHARACTER_ATTACHMENT_PREFAB_PATH = "Assets/ArtistAssets/Prefabs/Character/Attachment/";
    public const string CHARACTER_SHADOW_PREFAB_NAME = "Shadow.prefab";
    public const string TARGET_ARMY_PREFAB_NAME = "TargetArmy.prefab";
    public const string TARGET_ENEMY_PREFAB_NAME = "TargetEnemy.prefab";
    public const string BLOCK_EFFECT_NAME = "Assets/ArtistAssets/Prefabs/Effect/Block_body.prefab";
    public const string CHARACTER_MODEL_NAME = "Model";
    public const string MODEL_FOOT_POINT_NAME = "FootPoint";
    public const string CHARACTER_NEW_FOOT_POINT_NAME = "NewFootPoint";
    public const string CHARACTER_SHADOW_OBJECT_NAME = "Shadow";
    public const string CHARACTER_SELECTION_OBJECT_NAME = "Selection";
    public const string CHARACTER_TARGET_OBJECT_NAME = "TargetMark";
    public const string TAG_ARMY_CHARACTER = "ArmyCharacter";
    public const string TAG_ENEMY_CHARACTER = "EnemyCharacter";
    public const string TAG_ARMY_AREA = "ArmyArea";
    public const float CASTING_EFFECT_DURATION = 2.0f;
    public const float CHARACTER_BUFF_EFFECT_DURATION = 1.5f;
    public const float CHARACTER_BLOCKING_DURATION = 0.5f;
    public const int FLYOBJECT_OFFSET_X = 300;
    public const int FLYOBJECT_OFFSET_Y = 800;
    /// <summary>
    /// The army and enemy facings turn the model by opposite angles about the y axis.
    /// </summary>
    public static readonly Quaternion ARMY_FACING_ROTATION = Quaternion.Euler(0f, -90f, 0f);
    public static readonly Quaternion ENEMY_FACING_ROATION_PVP = Quaternion.Euler(0f, 90f, 0f);
    public static readonly Vector3 MODEL_POSITION = Vector3.zero;
    public static readonly Vector3 SHADOW_ROTATION = new Vector3(90f, 0f, 0f);
    /// <summary>
    /// The shadow, selection and target mark sit at rising heights of 0.01, 0.02 and 0.03, so each
    /// lies a little above the one before.
    /// </summary>
    public static readonly Vector3 SHADOW_POSITION = new Vector3(0f, 0.01f, 0f);
    public static readonly Vector3 SHADOW_SCALE = Vector3.one;
    public static readonly Vector3 SELECTION_POSITION = new Vector3(0f, 0.02f, 0f);
    public static readonly Vector3 SELECTION_SCALE = Vector3.one;
    public static readonly Vector3 TARGETMARK_POSITION = new Vector3(0f, 0.03f, 0f);
    public static readonly Vector3 TARGETMARK_SCALE = Vector3.one;

    public static string GetFontNameWithDamageType(EDamageType type)
    {
        // Substring(1) drops the first letter of the enum name: eHealing gives a path ending in
        // Damage_Healing.prefab.
        return "Assets/ArtistAssets/UI/Fonts/Damage_" + type.ToString().Substring(1) + ".prefab";
    }

    public static string GetSelectionPrefabName(ProfessionType type)
    {
        // The profession's integer value names the prefab: a value of 2 gives Selection_2.prefab
        // under the attachment path.
        return CHARACTER_ATTACHMENT_PREFAB_PATH + "Selection_" + (int)type + ".prefab";
    }

    /// <summary>
    /// One bit per profession, so balls of several kinds can be or-ed into a set.
    /// </summary>
    public static int GetSkillBallTypeWithProfessionType(ProfessionType type)
    {
        // Example: a profession with value 3 gives 1 << 2 = 4, while Neutral gives 0 and so adds
        // nothing to a set.
        return type == ProfessionType.Neutral ? 0 : 1 << ((int)type - 1);
    }

    public static string GetPvEBattleSpeedPlayerPrefKey()
    {
        return "PvEBattleSpeed";
    }

    public static string GetAutoFightPlayerPrefKey()
    {
        return "PvEAutoFight";
    }

    public static string GetStoryBoardPlayerPrefKey(int levelId, string triggerType, int waveId)
    {
        // Example: level 12, trigger Start and wave 3 give StoryBoard_12_Start_3, so each level,
        // trigger and wave has its own key.
        return "StoryBoard_" + levelId + "_" + triggerType + "_" + waveId;
    }
}
