using UnityEngine;
using LitJson;

 /// <summary>
 /// Explicit 0 and 1 mark the start and end effect points.
 /// </summary>
 public enum EffectStartStyle
{
    Beging=0,//开始
    Last=1,//结束
};







//伤害类型
public enum EDamageType
{
    eNone = 0,
    eOrdinary   = 1,//普通伤害
    eHealing    = 2,//治疗
    eCriticalStrike = 3,//暴击
    eHurtByActiveSkill=4,//主动技能产生的伤害
    ePoison=5,//中毒掉血
    eBlock=6,//格挡
    eBlock_n_eCriticalStrike=7,//格挡后的暴击伤
    eDodge=8,//闪避
    /// <summary>
    /// _NUM stays last and counts the real damage types, 9 including eNone.
    /// </summary>
    _NUM,
};
