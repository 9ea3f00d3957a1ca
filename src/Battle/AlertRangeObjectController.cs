using UnityEngine;

/// <summary>
/// A skill's range mark shown while its button is held.
/// </summary>
public class AlertRangeObjectController : SkillRangeObjectController
{
}
