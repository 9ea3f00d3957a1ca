using UnityEngine;

/// <summary>
/// A victory coin; touching it ends its bounce.
/// </summary>
public class GoldCoinController : MonoBehaviour
{
    public bool BounceEnd;
}
